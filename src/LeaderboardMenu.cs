/*
 * Shows a ten-row online leaderboard, either the overall tables or one level's board in
 * single-player or co-op. Players can page through results, switch views and upload their own best
 * level times. The constructor sets LeaderboardService.whichTable from the menu type and level and
 * starts the first read. Each Update polls the service through UpdateEntries, which refills the
 * entries grid and the error status that both input and drawing depend on. While an upload runs,
 * newtimebox acts as a modal dialog: it blocks other input and replaces the normal drawing in
 * DrawOver.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Shuggy
{
    class LeaderboardMenu : DemoScene
    {
        public enum Type
        {
            Totals,
            SinglePlayer,
            CoopPlayer,
        }

        Type type;
        int level;
        string levelname;
        BackingBox box;
        BackingBox newtimebox;
        string newtimestring;
        /// <summary>
        /// Ten rows of three text columns, overwritten by LeaderboardService.ShowResults and drawn
        /// at x 408, 528 and 816.
        /// </summary>
        string[,] entries = new string[10, 3];
        int selected;
        /// <summary>
        /// Status of the last read; scrolling and the row highlight only work while it is ReadOK.
        /// </summary>
        LeaderboardService.ResultError error;
        /// <summary>
        /// Consecutive frames MenuUp (uptime) or MenuDown (downtime) has been held, used for key
        /// repeat.
        /// </summary>
        int uptime;
        int downtime;
        bool uploadedtime;
        bool uploadedtimesuccess;
        bool disconnected;
        /// <summary>
        /// Frame counter that animates the dots after the sending message.
        /// </summary>
        int dottick;

        //---------------------------------------------------------------------
        public LeaderboardMenu(Type type, int level, string levelname = null)
        {
            this.type = type;
            this.level = level;
            this.levelname = levelname;
            disconnected = false;
            selected = 0;
            uploadedtimesuccess = false;
            dottick = 0;

            // whichTable is shared static state in LeaderboardService, so it must be set before
            // StartANewRead below. Level boards add the level number to a different base for each
            // mode.
            if (type == Type.SinglePlayer)
            {
                LeaderboardService.whichTable = 60 + level;
            }
            else if (type == Type.CoopPlayer)
            {
                LeaderboardService.whichTable = 5 + level;
            }
            else
            {
                LeaderboardService.whichTable = 0;
            }

            box = new BackingBox(Global.CentreScreen(), new Vector2(576, 320), true);

            xstr = TextMan.GetString("STATS_SWITCH_FILTER");
            
            if (type == Type.Totals)
                ystr = TextMan.GetString("STATS_SWITCH_BOARD");
            else
                ystr = TextMan.GetString("UPLOAD_TIME");

            LeaderboardService.StartANewRead();
            UpdateEntries();

            // Level boards pause the demo behind the menu; YoureDone undoes this for the same
            // types.
            if (type != Type.Totals)
                demopause = true;
        }

        //---------------------------------------------------------------------
        public override GameScene.Result Update()
        {
            bool uploaded = false;
            bool backed = false;

            // While the upload dialog is open, only its dismiss button and the write status are
            // handled. Returning null skips base.Update and all list input for that frame.
            if (newtimebox != null)
            {
                if (Global.Trial)
                {
                    if (Input.GameKeyUp(player, Input.GameKey.MenuSelect))
                    {
                        uploadedtime = true;
                        newtimebox = null;
                    }
                }
                else
                {
                    // Before the write finishes, Back is the only way to close the dialog; after
                    // success, MenuSelect closes it.
                    if (uploadedtimesuccess)
                    {
                        if (Input.GameKeyUp(player, Input.GameKey.MenuSelect))
                        {
                            uploadedtime = true;
                            newtimebox = null;
                        }
                    }
                    else
                    {
                        if (Input.GameKeyUp(player, Input.GameKey.Back))
                        {
                            uploadedtime = true;
                            newtimebox = null;
                        }
                    }
                    // This is checked every frame the dialog is open. As soon as no writes are
                    // pending, the dialog closes itself and the board is read again from the top
                    // with the cursor reset.
                    if (LeaderboardService.WritesPending == false)
                    {
                        uploadedtimesuccess = true;
                        uploadedtime = true;
                        newtimebox = null;
                        LeaderboardService.StartANewRead();
                        selected = 0;
                    }
                }

                return null;
            }
            

            if (Input.GameKeyUp(player, Input.GameKey.Back))
                backed = true;

            // Back returns to the previous menu for the overall board and quits for a level board.
            // The reader is disposed first in both cases.
            if (backed || disconnected)
            {
                LeaderboardService.DisposeReader();
                if (type == Type.Totals)
                    return new GameScene.Result(GameScene.Result.Value.Back, GameScene.Result.Transition.None);
                else
                    return new GameScene.Result(GameScene.Result.Value.Quit, GameScene.Result.Transition.None);
            }

            if (Input.GameKeyUp(player, Input.GameKey.YButton))
            {
                if (type == Type.Totals)
                {
                    // Swaps table 0 and table 2, which DrawTabs labels as the single-player and
                    // co-op boards. The read restarts because the table changed.
                    LeaderboardService.whichTable = 2 - LeaderboardService.whichTable;
                    LeaderboardService.StartANewRead();
                    selected = 0;
                }
                else if (type == Type.SinglePlayer)
                {
                    TimeSpan besttime = GetBestTime(0);

                    // Only times below SaveGame.defaulttime are uploaded. In co-op each player's
                    // save is checked and uploaded on its own, and either upload opens the dialog.
                    if (besttime < SaveGame.defaulttime)
                    {
                        GameScene.savegame0.UpdateLeaderboard(0, true, level);
                        uploaded = true;
                    }
                }
                else if (type == Type.CoopPlayer)
                {
                    TimeSpan besttime = GetBestTime(0);

                    if (besttime < SaveGame.defaulttime)
                    {
                        GameScene.savegame0.UpdateLeaderboard(0, false, level);
                        uploaded = true;
                    }
                    besttime = GetBestTime(1);

                    if (besttime < SaveGame.defaulttime)
                    {
                        GameScene.savegame1.UpdateLeaderboard(1, false, level);
                        uploaded = true;
                    }
                }
            }
                
            if (uploaded)
            {
                uploadedtimesuccess = false;
                if (Global.Trial)
                    newtimestring = TextMan.GetString("UPLOAD_TIME_TRIAL");
                else
                    newtimestring = TextMan.GetString("STATS_SENDING");
                // With the dialog set, the following frames take the modal branch at the top of
                // Update.
                newtimebox = new BackingBox(Global.CentreScreen(), new Vector2(320, 128), true);
                return base.Update();
            }

            if (Input.GameKeyUp(player, Input.GameKey.XButton))
            {
                // Cycles the view 0, 1, 2, 0, matching the three labels in DrawTabs.
                LeaderboardService.whichView++;
                if (LeaderboardService.whichView > 2)
                    LeaderboardService.whichView = 0;

                LeaderboardService.StartANewRead();
                selected = 0;
            }

            if (error == LeaderboardService.ResultError.ReadOK)
            {
                if (Input.GameKeyDown(player, Input.GameKey.MenuUp))
                    uptime++;
                else
                    uptime = 0;

                if (Input.GameKeyDown(player, Input.GameKey.MenuDown))
                    downtime++;
                else
                    downtime = 0;

                // No scrolling happens on the frame MenuSelect is released.
                if (!Input.GameKeyUp(player, Input.GameKey.MenuSelect))
                {
                    // Key repeat: a move fires on the first held frame, then after 30 frames on
                    // every fourth frame (32, 36, 40 ...).
                    if (uptime == 1 || (uptime > 30 && (uptime&3) == 0))
                    {
                        // At the top row the cursor stays put and a new read starts with argument
                        // -1. uptime drops to 2, so a held key waits out the 30-frame delay again:
                        // held at 40, it falls to 2 and next fires at 32.
                        if (selected == 0)
                        {
                            LeaderboardService.StartANewRead(-1);
                            selected = 0;
                            uptime = 2;
                        }
                        else
                            selected--;
                    }
                    else if (downtime == 1 || (downtime > 30 && (downtime&3) == 0))
                    {
                        // Same as the top case: at the last row a read starts with argument 1 and
                        // the cursor stays on the last row.
                        if (selected == entries.GetLength(0) - 1)
                        {
                            LeaderboardService.StartANewRead(1);
                            selected = entries.GetLength(0) - 1;
                            downtime = 2;
                        }
                        else
                            selected++;
                    }
                }
            }

            UpdateEntries();
            return base.Update();
        }

        //---------------------------------------------------------------------
        void UpdateEntries()
        {
            int highlight;
            // ShowResults fills entries and reports a row to highlight. Any non-negative highlight
            // overrides the user's cursor on every frame it is reported.
            error = LeaderboardService.ShowResults(ref entries, out highlight);
            if (highlight >= 0)
                selected = highlight;
        }

        //---------------------------------------------------------------------
        GameScene.Result Disconnect(bool ethernetDisconnect)
        {
            // Marks the menu disconnected so Update also leaves on its next call. It returns an
            // error menu carrying the same Back or Quit result a normal exit would give.
            disconnected = true;
            LeaderboardService.DisposeReader();
            if (type == Type.Totals)
                return new GameScene.Result(new LeaderboardErrorMenu(GameScene.Result.Value.Back, ethernetDisconnect), GameScene.Result.Transition.None, false);
            else
                return new GameScene.Result(new LeaderboardErrorMenu(GameScene.Result.Value.Quit, ethernetDisconnect), GameScene.Result.Transition.None, false);
        }

        //---------------------------------------------------------------------
        public override void DrawOver()
        {
            if (newtimebox != null)
            {
                batch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
                newtimebox.Draw(batch);

                // The message is rebuilt every frame, so it follows the Trial flag and the upload
                // success set by Update.
                if (Global.Trial)
                    newtimestring = TextMan.GetString("UPLOAD_TIME_TRIAL");
                else if (uploadedtimesuccess)
                    newtimestring = TextMan.GetString("UPLOAD_TIME_SUCCESS");
                else
                {
                    newtimestring = TextMan.GetString("STATS_SENDING_GENERAL");

                    dottick++;
                    // Bits 3 and 4 of the tick give 0 to 3 dots, changing every eight frames;
                    // dottick 20 gives (20 >> 3) & 3 = 2 dots.
                    for (int x = (dottick >> 3) & 3; x > 0; x--)
                        newtimestring += ".";
                }

                string s = TextMan.LineBreak(newtimestring, 400.0f);
                TextMan.DrawCentreText(batch, Global.CentreScreen(), s, Color.Black);

                batch.End();

                if (Global.Trial)
                    DrawIconOnBanner(0, TextMan.GetString("CONTINUE"), Global.CentreScreen() + new Vector2(0, 128.0f));
                else if (uploadedtimesuccess)
                    DrawIconOnBanner(0, TextMan.GetString("CONTINUE"), Global.CentreScreen() + new Vector2(0, 128.0f));
                else
                    DrawIconOnBanner(1, TextMan.GetString("CANCEL"), Global.CentreScreen() + new Vector2(0, 128.0f));

                return;
            }

            batch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);

            box.Draw(batch);

            ShugTex tex = GfxMenu.topper_leaderboard[0];
            Vector2 pos = new Vector2(Global.screenWidth / 2, 144.0f);
            tex.Draw(batch, pos, Color.White, 0.0f, tex.Centre, 1.0f, SpriteEffects.None, 0.0f);

            DrawTabs();
            pos = new Vector2(0.0f, 216.0f);

            // Rows start at y 216 and step 32, so the ten rows span 216 to 504, between the
            // dividers drawn at y 200 and 528.
            for (int i = 0; i < 10; i++)
            {
                Color col = Color.Black;
                ShugTex? barTex = null;

                // Even rows get a plain bar. While results are valid, the selected row gets the
                // highlight bar and white text instead.
                if ((i&1) == 0)
                    barTex = GfxMenu.linebreaker[0];

                if (i == selected && error == LeaderboardService.ResultError.ReadOK)
                {
                    col = Color.White;
                    barTex = GfxMenu.linebreaker[1];
                }

                if (barTex != null)
                {
                    pos.X = Global.screenWidth / 2;
                    // The bar is stretched 21 times horizontally about the screen centre.
                    barTex.Value.Draw(batch, pos, Color.White, 0.0f, barTex.Value.Centre, new Vector2(21.0f, 1.0f), SpriteEffects.None, 0.0f);
                }

                pos.X = 408.0f;
                TextMan.DrawText(batch, pos, entries[i, 0], col, 0.7f, 0.0f, TextMan.DrawFlags.Left | TextMan.DrawFlags.VerCentre);

                pos.X = 528.0f;
                TextMan.DrawText(batch, pos, entries[i, 1], col, 0.7f, 0.0f, TextMan.DrawFlags.Right | TextMan.DrawFlags.VerCentre);

                pos.X = 816.0f;
                TextMan.DrawText(batch, pos, entries[i, 2], col, 0.7f, 0.0f, TextMan.DrawFlags.Right | TextMan.DrawFlags.VerCentre);

                pos.Y += 32.0f;
            }

            ShugTex htex = GfxMenu.menudivider[0];
            Vector2 origin = new Vector2(htex.Width / 2, 0.0f);
            Vector2 origin2 = new Vector2(htex.Width / 2, htex.Height);
            htex.Draw(batch, new Vector2(416, 200), Color.White, 0.0f, origin, 1.0f, SpriteEffects.None, 0.0f);
            htex.Draw(batch, new Vector2(416, 528), Color.White, 0.0f, origin2, 1.0f, SpriteEffects.None, 0.0f);
            htex.Draw(batch, new Vector2(Global.screenWidth / 2, 200), Color.White, 0.0f, origin, 1.0f, SpriteEffects.None, 0.0f);
            htex.Draw(batch, new Vector2(Global.screenWidth / 2, 528), Color.White, 0.0f, origin2, 1.0f, SpriteEffects.None, 0.0f);

            DrawError();

            batch.End();

            // These tests mirror the Y handling in Update, so the Y prompt shows only when
            // pressing Y would act. Without it, the Back prompt moves into Y's place on the right.
            bool YButtonAvailable = false;

            if (type == Type.Totals)
                YButtonAvailable = true;
            else if (type == Type.SinglePlayer && GetBestTime(0) < SaveGame.defaulttime)
                YButtonAvailable = true;
            else if (type == Type.CoopPlayer)
            {
                if (GetBestTime(0) < SaveGame.defaulttime || GetBestTime(1) < SaveGame.defaulttime)
                    YButtonAvailable = true;
            }

            if (YButtonAvailable)
            {
                DrawNewButton(ButtonFlags.XBut, new Vector2(-280, 208), false, BannerType.Large);
                DrawNewButton(ButtonFlags.YBut, new Vector2(280, 208), true, BannerType.Large);
                DrawNewButton(ButtonFlags.BBut, new Vector2(0, 260), true, BannerType.Normal);
            }
            else
            {
                DrawNewButton(ButtonFlags.XBut, new Vector2(-280, 208), false, BannerType.Large);
                DrawNewButton(ButtonFlags.BBut, new Vector2(280, 208), true, BannerType.Normal);
            }
        }

        //---------------------------------------------------------------------
        TimeSpan GetBestTime(int player)
        {
            SaveGame savegame;
            if (player == 0)
                savegame = GameScene.savegame0;
            else
                savegame = GameScene.savegame1;

            // The overall boards have no level time, so a zero TimeSpan is returned.
            if (type == Type.SinglePlayer)
                return savegame.LevelTime(true, level);
            else if (type == Type.CoopPlayer)
                return savegame.LevelTime(false, level);

            return new TimeSpan();
        }

        //---------------------------------------------------------------------
        void DrawError()
        {
            ShugTex tex = GfxMenu.cantfind_banner[0];
            Vector2 pos = Global.CentreScreen();
            string display = "";

            // Nothing is drawn after a successful read. Otherwise the banner appears with a status
            // line, which stays empty for any status not listed below.
            if (error == LeaderboardService.ResultError.ReadOK)
                return;

            tex.Draw(batch, pos, Color.White, 0.0f, tex.Centre, 1.0f, SpriteEffects.None, 0.0f);

            pos.Y += 20.0f;

            // The retrieving and no-rankings messages are drawn 16 units lower than the other two.
            if (error == LeaderboardService.ResultError.Retrieving)
            {
                display = TextMan.GetString("STATS_GETTING");
                pos.Y += 16;
            }

            if (error == LeaderboardService.ResultError.NoRankings)
            {
                display = TextMan.GetString("STATS_ERROR_1");
                pos.Y += 16;
            }

            if (error == LeaderboardService.ResultError.YouNotRanked)
                display = TextMan.GetString("STATS_ERROR_2");

            if (error == LeaderboardService.ResultError.FriendsNotRanked)
                display = TextMan.GetString("STATS_ERROR_3");

            TextMan.DrawText(batch, pos, display, Color.Black, 0.6f, 0.0f, TextMan.DrawFlags.HorCentre);
        }

        //---------------------------------------------------------------------
        void DrawTabs()
        {
            ShugTex leftend = GfxMenu.menutab[0];
            ShugTex rightend = GfxMenu.menutab[2];

            // The two tabs are centred on the screen 448 units apart: the left names the table or
            // level, the right the view.
            Vector2 pos = new Vector2((Global.screenWidth / 2) - (448 / 2), 176.0f);
            string s;
            if (type == Type.Totals)
            {
                switch (LeaderboardService.whichTable)
                {
                    case 0: s = TextMan.GetString("MAINMENU_SINGLE_PLAYER"); break;
                    case 1: s = TextMan.GetString("STATS_SP_MONTHLY"); break;
                    case 2: s = TextMan.GetString("LOCALMENU_COOP"); break;
                    case 3: s = TextMan.GetString("STATS_COOP_MONTHLY"); break;
                    case 250: s = TextMan.GetString("RANKED_MATCH"); break;
                    // Tables without a label show their raw index.
                    default: s = "LB_" + LeaderboardService.whichTable.ToString(); break;
                }
            }
            else
                s = levelname;
            DemoScene.DrawTab(s, pos, true);

            pos = new Vector2((Global.screenWidth / 2) + (448 / 2), 176.0f);
            
            if (LeaderboardService.whichView == 0)
                s = TextMan.GetString("STATS_MY_SCORE");
            else if (LeaderboardService.whichView == 1)
                s = TextMan.GetString("STATS_FRIENDS");
            else
                s = TextMan.GetString("STATS_OVERALL");
            DemoScene.DrawTab(s, pos, true);
        }

        //---------------------------------------------------------------------
        public override void YoureDone()
        {
            // Matches the pause set in the constructor.
            if (type != Type.Totals)
                demopause = false;

            base.YoureDone();
        }
    }
}
