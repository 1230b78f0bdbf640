/*
 * Two menu scenes built on DemoScene. HelpMenu pages through five fixed help screens: Update moves
 * a page index with left and right menu input or returns a Back result, and DrawOver draws the
 * backing box, then the current page, then the button prompts. OtherGames shows a background with
 * a looping demo video that exists only while the application is active, and opens a web page when
 * select is pressed. Both hand any frame they don't finish themselves to DemoScene.Update.
 */
using System;
using System.Text;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

namespace Shuggy
{
    class HelpMenu : DemoScene
    {
        /// <summary>
        /// Width of the help area, used for the backing box size and to place page headings 448
        /// (half this width) left of screen centre.
        /// </summary>
        const float HORSPACE = 896;
        /// <summary>
        /// Text scale for headings and labels on pages 0 to 2 and for action descriptions; the
        /// heading wrap width of 1120 times this scale is 896, equal to HORSPACE.
        /// </summary>
        const float SCALE = 0.8f;

        BackingBox box;
        int page;

        public HelpMenu()
        {
            batch = new SpriteBatch(Global.graphics.GraphicsDevice);
            Vector2 size = new Vector2(HORSPACE, 600);
            box = new BackingBox(Global.CentreScreen(), size, false);
            leftthumbstr = TextMan.GetString("HELPMENU_LEFTSTICK");
        }

        public override GameScene.Result Update()
        {
            // Back is checked before paging, so a back press leaves on the same frame without
            // changing the page.
            if (Input.GameKeyUp(player, Input.GameKey.Back))
                return new Result(Result.Value.Back);

            // check for page switch
            Direction direction = Input.MenuDirn(false, player);
            // Paging clamps instead of wrapping: Left on page 0 and Right on page 4 do nothing.
            // The upper bound 4 must match the last DrawPage case in DrawOver.
            if (direction == Direction.Left)
            {
                if (page > 0)
                    page--;
            }
            if (direction == Direction.Right)
            {
                if (page < 4)
                    page++;
            }

            return base.Update();
        }

        public override void DrawOver()
        {
            batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            box.Draw(batch);

            // draw text for the current page
            if (page == 0)
                DrawPage0();
            if (page == 1)
                DrawPage1();
            if (page == 2)
                DrawPage2();
            if (page == 3)
                DrawPage3();
            if (page == 4)
                DrawPage4();

            batch.End();

            // draw gamepad controls
            DrawNewButton(ButtonFlags.LeftThumb, new Vector2(-280, 300), false, BannerType.Large);
            DrawNewButton(ButtonFlags.BBut, new Vector2(280, 300), true, BannerType.Large);
        }

        private void DrawPage0()
        {
            // page 0 is the introduction

            // page heading
            Vector2 pos = new Vector2((Global.screenWidth - HORSPACE) / 2, 72);
            string str = TextMan.GetString("HELPMENU_GAMEPLAY");
            str = TextMan.LineBreak(str, 1120, false);
            TextMan.DrawText(batch, pos, str, Color.Black, SCALE, 0.5f);

            // body gfx and text
            ShugTex box = GfxMenu.Tutorial.gameplay[0];
            // The local box is the tutorial texture and hides the BackingBox field; it is centred
            // 80 below screen centre.
            pos = Global.CentreScreen();
            pos.Y += 80;
            Vector2 centre = box.Centre;
            box.Draw(batch, pos, Color.White, 0, centre, 1, SpriteEffects.None, 0.5f);

            // Each label offset adds to the previous position, so moving one label moves every
            // later one. Relative to screen centre: nasties right-aligned at (-220, 100), gems at
            // (220, 100), Shuggy at (220, 200).
            pos = pos + new Vector2(-220,20);
            TextMan.DrawText(batch, pos, TextMan.GetString("HELPMENU_GAMEPLAY_NASTIES"), Color.Black, SCALE, 0.5f, TextMan.DrawFlags.VerCentre | TextMan.DrawFlags.HorRight);
            pos = pos + new Vector2(440, 0);
            TextMan.DrawText(batch, pos, TextMan.GetString("HELPMENU_GAMEPLAY_GEMS"), Color.Black, SCALE, 0.5f, TextMan.DrawFlags.VerBottom);
            pos = pos + new Vector2(0, 100);
            TextMan.DrawText(batch, pos, TextMan.GetString("HELPMENU_GAMEPLAY_SHUGGY"), Color.Black, SCALE, 0.5f, TextMan.DrawFlags.VerCentre);
        }

        private void DrawPage1()
        {
            // page heading
            Vector2 pos = new Vector2((Global.screenWidth - HORSPACE) / 2, 72);
            string str = TextMan.GetString("HELPMENU_LEVSEL");
            str = TextMan.LineBreak(str, 1120, false);
            TextMan.DrawText(batch, pos, str, Color.Black, SCALE, 0.5f);

            // body gfx and text
            ShugTex box = GfxMenu.Tutorial.levelselect[0];
            pos = Global.CentreScreen();
            pos.Y += 90;
            Vector2 centre = box.Centre;
            box.Draw(batch, pos, Color.White, 0, centre, 1, SpriteEffects.None, 0.5f);

            // Chained offsets place the labels, relative to screen centre, at: locked (50, 70),
            // unlocked (150, 2), complete (50, 170), big door (-140, 178), key count (-165, 0).
            pos = pos + new Vector2(50, -20);
            TextMan.DrawText(batch, pos, TextMan.GetString("HELPMENU_LEVSEL_LOCKED"), Global.shuggygreen, SCALE, 0.5f, TextMan.DrawFlags.HorCentre);
            pos = pos + new Vector2(100, -68);
            TextMan.DrawText(batch, pos, TextMan.GetString("HELPMENU_LEVSEL_UNLOCKED"), Global.shuggygreen, SCALE, 0.5f, TextMan.DrawFlags.VerBottom | TextMan.DrawFlags.HorRight);
            pos = pos + new Vector2(-100, 168);
            TextMan.DrawText(batch, pos, TextMan.GetString("HELPMENU_LEVSEL_COMPLETE"), Global.shuggygreen, SCALE, 0.5f, TextMan.DrawFlags.VerBottom | TextMan.DrawFlags.HorRight);
            pos = pos + new Vector2(-190, 8);
            TextMan.DrawText(batch, pos, TextMan.GetString("HELPMENU_LEVSEL_BIGDOOR"), Global.shuggygreen, SCALE, 0.5f, TextMan.DrawFlags.HorCentre);
            pos = pos + new Vector2(-25, -178);
            TextMan.DrawText(batch, pos, TextMan.GetString("HELPMENU_LEVSEL_KEYCOUNT"), Global.shuggygreen, SCALE, 0.5f, TextMan.DrawFlags.VerBottom | TextMan.DrawFlags.HorRight);
        }

        private void DrawPage2()
        {
            // page heading
            Vector2 pos = new Vector2((Global.screenWidth - HORSPACE) / 2, 72);
            string str = TextMan.GetString("HELPMENU_INFOPLATE");
            str = TextMan.LineBreak(str, 1120, false);
            TextMan.DrawText(batch, pos, str, Color.Black, SCALE, 0.5f);

            // body gfx and text
            ShugTex box = GfxMenu.Tutorial.startplate[0];
            pos = Global.CentreScreen();
            pos.Y += 80;
            Vector2 centre = box.Centre;
            box.Draw(batch, pos, Color.White, 0, centre, 1, SpriteEffects.None, 0.5f);

            // Chained offsets place title at (-42, -30), action at (220, -25), time at (-15, 200)
            // and type at (-210, 170) relative to screen centre.
            pos = pos + new Vector2(-42, -110);
            TextMan.DrawText(batch, pos, TextMan.GetString("HELPMENU_INFOTITLE"), Color.Black, SCALE, 0.5f, TextMan.DrawFlags.VerBottom | TextMan.DrawFlags.HorRight);
            pos = pos + new Vector2(262, 5);
            TextMan.DrawText(batch, pos, TextMan.GetString("HELPMENU_INFOACTION"), Color.Black, SCALE, 0.5f, TextMan.DrawFlags.VerBottom | TextMan.DrawFlags.HorRight);
            pos = pos + new Vector2(-235, 225);
            TextMan.DrawText(batch, pos, TextMan.GetString("HELPMENU_INFOTIME"), Color.Black, SCALE, 0.5f, TextMan.DrawFlags.HorCentre);
            pos = pos + new Vector2(-195, -30);
            TextMan.DrawText(batch, pos, TextMan.GetString("HELPMENU_INFOTYPE"), Color.Black, SCALE, 0.5f, TextMan.DrawFlags.HorCentre);
        }

        private void DrawPage3()
        {
            // page heading
            Vector2 pos = new Vector2(Global.screenWidth / 2, 72);
            TextMan.DrawText(batch, pos, TextMan.GetString("HELPMENU_ACTIONICONS"), Color.Black, 1, 0.5f, TextMan.DrawFlags.HorCentre);

            // draw 3 actions
            DrawActions(0, 3, 150);
        }

        private void DrawPage4()
        {
            // page heading
            Vector2 pos = new Vector2(Global.screenWidth / 2, 72);
            TextMan.DrawText(batch, pos, TextMan.GetString("HELPMENU_ACTIONICONS"), Color.Black, 1, 0.5f, TextMan.DrawFlags.HorCentre);

            // draw 3 actions
            DrawActions(3, 3, 150);
        }

        /// <summary>
        /// Draws count rows starting at action index start, the first at height y and each next row
        /// 160 lower, so three rows from 150 sit at 150, 310 and 470. Pages 3 and 4 pass starts 0
        /// and 3, covering action indexes 0 to 5 between them.
        /// </summary>
        private void DrawActions(int start, int count, float y)
        {
            // Maps an action index to its GfxMain.actionimgs entry, so action 3 draws image 5;
            // start + count must not exceed these six entries.
            int[] imglookup = { 1, 2, 3, 5, 6, 7 };
            Vector2 pos = new Vector2(Global.screenWidth / 2 - 440, y);
            ShugTex tex;
            for (int i = 0; i < count; i++)
            {
                int index = start + i;

                // draw action-holder tex
                tex = GfxMain.actionholdertex[0];
                tex.Draw(batch, pos, Color.White);

                // draw action image
                tex = GfxMain.actionimgs[imglookup[index]];
                tex.Draw(batch, pos + new Vector2(25, 25), Color.White);

                // description text
                string str = TextMan.GetString("HELPMENU_ACTION" + index);
                str = TextMan.LineBreak(str, 932.5f, false);
                Vector2 textpos = pos;
                // Description starts 30 past the holder's right edge, vertically centred on the
                // holder's mid-height, and wraps at 932.5 before scaling.
                textpos.X += GfxMain.actionholdertex[0].Width + 30;
                textpos.Y += GfxMain.actionholdertex[0].Height / 2f;
                TextMan.DrawText(batch, textpos, str, Color.Black, SCALE, 0.5f, TextMan.DrawFlags.VerCentre);

                pos.Y += 160;
            }
        }
    }

    class OtherGames : DemoScene
    {
        /// <summary>
        /// Null while the application is inactive and before the first Update; DrawOver draws a
        /// frame only when it is set.
        /// </summary>
        Microsoft.Xna.Framework.Media.VideoPlayer video;

        public OtherGames()
        {
            batch = new SpriteBatch(Global.graphics.GraphicsDevice);
            astr = TextMan.GetString("MENU_VISIT_WEB_SITE");
        }

        public override GameScene.Result Update()
        {
            // Select opens the browser without leaving the scene, so the back and video checks
            // still run this frame.
            if (Input.GameKeyUp(player, Input.GameKey.MenuSelect))
                LaunchBrowser();

            // back button
            if (Input.GameKeyUp(player, Input.GameKey.Back))
                return new Result(Result.Value.Back);

            // demo video
            if (!Global.appactive)
            {
                // Losing focus stops and disposes the player; when focus returns a new one is
                // created, so the video restarts from its beginning.
                if (video != null)
                {
                    video.Stop();
                    video.Dispose();
                    video = null;
                }
            }
            else if (video == null)
            {
                video = new Microsoft.Xna.Framework.Media.VideoPlayer();
                video.Play(GfxMain.Gateways.video);
                video.IsLooped = true;
            }

            return base.Update();
        }

        public void LaunchBrowser()
        {
            try
            {
                // UseShellExecute lets the operating system open the address with its default
                // handler. Any exception is swallowed, so a failed launch leaves the scene
                // unchanged and shows no message.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("http://www.evlatec.com/gateways.htm") { UseShellExecute = true });
            }
            catch (System.Exception) {}
        }
        public override void DrawOver()
        {
            batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            batch.Draw(GfxMain.Gateways.background, Vector2.Zero, Color.White);
            if (video != null)
            {
                Texture2D tex = video.GetTexture();
                const float scale = 1;

                // Video frame drawn at (650, 180), rotated 0.1 radians about its top-left corner,
                // at full scale.
                batch.Draw(tex, new Vector2(650,180), null, Color.White, 0.1f, Vector2.Zero, scale, SpriteEffects.None, 0);
            }
            batch.End();

            DrawNewButton(ButtonFlags.ABut, new Vector2(-320, 300), true, BannerType.Normal);
            DrawNewButton(ButtonFlags.BBut, new Vector2(320, 300), true, BannerType.Normal);
        }
    }
}
