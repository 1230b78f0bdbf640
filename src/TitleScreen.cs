using System;
using System.Text;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;


namespace Shuggy
{
    /// <summary>
    /// Title screen: waits for a Start or MenuSelect press, makes sure player 1 is signed in with a
    /// storage device and a loaded save, then moves on to loading or to Live join.
    /// </summary>
    class TitleScreen : GameScene
    {
        IAsyncResult storageResult;
        SpriteBatch batch;
        ErrorBox errorbox;
        bool start;
        bool signinshown;
        int alphacycle;
        
        public TitleScreen()
        {
            batch = new SpriteBatch(Global.graphics.GraphicsDevice);

            // Starts as if pad 0 had pressed Start, so sign-in and storage checks run on the first
            // update.
            ProfileSignInCheck.SetGamerID(1, 0, true);
            start = true;
        }

        public override GameScene.Result Update()
        {
            if (!Global.Trial)
            {
                // game invite auto-join at the start menu (nothing in progress)
                if (MultiplayerService.inviteJoinAcceptedSeq == 2)
                {
                    // player must be signed in
                    if (ProfileSignInCheck.XBLAGamer1 >= 0)
                    {
                        // sequence this join event to avoid autojoin loop
                        MultiplayerService.inviteJoinAcceptedSeq = 3;
                        start = true;
                        GameScene.device0 = null; // force the select guide at start progress
                    }
                }
            }

            // update title text fade
            if ((alphacycle += 4) == 512)
                alphacycle = 0;

            // storage wait?
            if (storageResult != null)
            {
                // While the storage selector is open, Update returns null and skips the rest.
                if (!storageResult.IsCompleted)
                    return null;

                TitleScreen.device0 = Microsoft.Xna.Framework.Storage.StorageDevice.EndShowSelector(storageResult);
                storageResult = null;

                // selected for game storage?
                if (TitleScreen.device0 != null)
                {
                    SaveGame.LoadError error = Load(0);
                    // NotConnected clears the device so the selector is shown again on a later
                    // start.
                    if (error == SaveGame.LoadError.NotConnected)
                        TitleScreen.device0 = null; // try again
                    else if (error != SaveGame.LoadError.OK)
                        savegame0 = new SaveGame(); // start fresh (do not reuse the one loaded)
                }
                else
                {
                    // must select save space! try again..
                    errorbox = new ErrorBox(TextMan.GetString("MEMORY_UNIT_NEEDED"), 1, true, null);
                    errorbox.AButton = TextMan.GetString("RETRY");
                    errorbox.BButton = TextMan.GetString("CANCEL");

                    // avoid looping - terminate session
                    MultiplayerService.inviteJoinAcceptedSeq = 0;
                    MultiplayerService.inviteJoinTrigger = false;
                }
            }

            // error box?
            if (errorbox != null)
            {
                // With a device chosen, the error box comes from a load problem: Retry deletes
                // container 0 and Cancel drops the device and stops the start sequence.
                if (TitleScreen.device0 != null)
                {
                    if (Input.GameKeyUp(0, Input.GameKey.MenuSelect))
                    {
                        errorbox = null; // dismiss
                        DeleteContainer(0);
                    }
                    else if (Input.GameKeyUp(0, Input.GameKey.Back))
                    {
                        errorbox = null; // dismiss
                        ProfileSignInCheck.SetStorageDevice(ProfileSignInCheck.XBLAGamer1, null);
                        GameScene.device0 = null;
                        start = false; // give up..
                    }
                }
                else
                {
                    if (Input.GameKeyUp(0, Input.GameKey.MenuSelect))
                    {
                        errorbox = null; // dismiss
                    }
                    else if (Input.GameKeyUp(0, Input.GameKey.Back))
                    {
                        errorbox = null; // dismiss
                        start = false; // next time around, call guide instead
                    }
                }
                // While the error box is up, all other title input is ignored.
                return null;
            }

            // check for a signin start press
            for (int id = 0; id < 4; id++)
            {
                // check one-time only start press for each player..
                if (Input.GameKeyUp(id, Input.GameKey.Start, true, true) || Input.GameKeyUp(id, Input.GameKey.MenuSelect, true, true))
                {
                    ProfileSignInCheck.SetGamerID(1, id, true);
                    start = true;
                    GameScene.device0 = null;
                }
            }

            if (ProfileSignInCheck.firstTimeTryAgain)
            {
                ProfileSignInCheck.firstTimeTryAgain = false;
                start = true;
            }

            // only do the start on start press
            if (start == true)
            {
                // (re)set to showing signin screen
                if (ProfileSignInCheck.ValidProfileSignedIn(ProfileSignInCheck.XBLAGamer1))
                    signinshown = false;

                // has to be player 1 signed in
                if (ProfileSignInCheck.ValidProfileSignedIn(ProfileSignInCheck.XBLAGamer1))
                {
                    // if live guide box is already there, ignore this requirement
                    if (TitleScreen.device0 == null && !Global.Trial)
                    {
                        // see if this gamer has a storage device saved (but only once)
                        StorageDevice device = ProfileSignInCheck.GetStorageDevice(ProfileSignInCheck.XBLAGamer1);

                        // check if its connected - we dont accept disconnected storage devices
                        if (device != null)
                        {
                            if (device.IsConnected)
                                TitleScreen.device0 = device;
                            else
                            {
                                device = null;
                                TitleScreen.device0 = null;
                            }
                        }

                        // if no device selected (ever)
                        if (device == null && Global.GuideVisible==false)
                        {
                            // next: select storage save game file
                            storageResult = Microsoft.Xna.Framework.Storage.StorageDevice.BeginShowSelector((PlayerIndex)ProfileSignInCheck.XBLAGamer1, null, null);
                        }
                    }
                    else // done - leave the title screen
                    {
                        // post score to the leaderboard
                        SaveGame.MatchInfo myscore = TitleScreen.savegame0.GetMatchInfo(true);
                        if (myscore != null)
                            LeaderboardService.SendMyScore(1, myscore.wins, myscore.losses);

                        ProfileSignInCheck.isFirstTime = false;
                        ProfileSignInCheck.SetGamertag(1);

                        // bypass loading screen if live join is pressed
                        if (MultiplayerService.inviteJoinAcceptedSeq == 3)
                        {
                            // sequence this invite event to avoid auto-join loop
                            MultiplayerService.inviteJoinAcceptedSeq = 5;
                            MultiplayerService.inviteJoinTrigger = true; // auto invite join on entry to Live Join

                            return new GameScene.Result(new LiveJoinMatchMenu(), GameScene.Result.Transition.None, true);
                        }

                        return new GameScene.Result(new LoadingScreen(), GameScene.Result.Transition.None, true);
                    }
                }
            }
            return base.Update();
        }

        public override bool Draw(out Texture2D target)
        {
            RenderTarget2D tex = RenderTargetMan.GetTarget(RenderTargetMan.Type.Other);

            Global.graphics.GraphicsDevice.SetRenderTarget(tex);

            batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            // titlescreen
            batch.Draw(GfxMain.titlescreen, Vector2.Zero, Color.White);

            // text flasher
            Color colour;
            // Triangle wave: alpha rises 0 to 255 and falls back over 128 updates. For example,
            // 300 gives 211.
            if (alphacycle < 256)           // values of 0 to 255
                colour = new Color(255, 255, 255, (int)(byte)alphacycle);
            else                            // values of alphacycle 256 to 511, turned into 255 to 0
                colour = new Color(255, 255, 255, (int)(byte)(511 - alphacycle));

            // draw start text
            if (errorbox == null)
            {
                string str = TextMan.GetString("PRESS_START");
                Vector2 pos = new Vector2(640, 570);
                TextMan.DrawText(batch, pos, str, colour, 1, 0, TextMan.DrawFlags.HorCentre);
            }

            batch.End();

            // The error box is drawn after batch.End, on the same render target.
            if (errorbox != null)
                errorbox.Draw();

            Global.graphics.GraphicsDevice.SetRenderTarget(null);
            target = tex;
            return true;
        }

        public override GameScene.Result BackToYou()
        {
            // return to title screen (which is in limbo until player loads a game or makes a new game)
            Global.soundman.PlayMusic("title_screen_loop"); 
            // Clearing start keeps the screen idle until a new Start press, so it does not leave
            // again on its own.
            start = false;
            return base.BackToYou();
        }
    }
}
