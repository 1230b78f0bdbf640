using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace Shuggy
{
    /// <summary>
    /// Shown after the title screen until the loader thread is done. Then it makes the start-up
    /// calls nothing else makes and replaces itself with the main menu.
    /// </summary>
    class LoadingScreen : GameScene
    {
        static bool started;
        SpriteBatch batch;
        GameScene menu;

        public LoadingScreen()
        {
            batch = new SpriteBatch(Global.graphics.GraphicsDevice);
        }

        /// <summary>
        /// The title and trial art nothing else loads. It runs on the loader thread before
        /// GfxMain, so it uses plain textures and nothing cut from GfxMain.sheet.
        /// </summary>
        public static void LoadGraphicsContent(ContentManager content)
        {
            GfxMain.titlescreen = content.Load<Texture2D>("gfx/titlescreen");
            GfxMain.upsellback = content.Load<Texture2D>("gfx/upsell/back");
            GfxMain.upsellfore = content.Load<Texture2D>("gfx/upsell/fore");
            // Each of UpsellScreen's three panels cycles three images side by side in one texture.
            GfxMain.upsellframes = new SpriteSheetStrip[3];
            for (int i = 0; i < GfxMain.upsellframes.Length; i++)
                GfxMain.upsellframes[i] = new SpriteSheetStrip(content, "gfx/upsell/frames" + i, 3, 1);

            // One video per offer, and three captions for each: upselloverlay[caption][offer].
            for (int i = 0; i < GfxMain.Videos.upsell.Length; i++)
                GfxMain.Videos.upsell[i] = content.Load<Video>("video/upsell" + i.ToString("00"));
            for (int i = 0; i < GfxMain.Videos.upselloverlay.Length; i++)
            {
                GfxMain.Videos.upselloverlay[i] = new SpriteSheetStrip[GfxMain.Videos.upsell.Length];
                for (int j = 0; j < GfxMain.Videos.upsell.Length; j++)
                    GfxMain.Videos.upselloverlay[i][j] = new SpriteSheetStrip(content, "gfx/upsell/overlay" + i + j);
            }
            GfxMain.Videos.upsellfullversion = new SpriteSheetStrip(content, "gfx/upsell/fullversion");
        }

        public override Result Update()
        {
            // Progress reaches exactly 1 only after the loader's last step, once the levels are in.
            if (GfxLoad.Progress < 1f)
                return null;

            // A later pass through the title screen only hands over again.
            if (!started)
            {
                started = true;
                Level_QuestMap.StoreLevelList();
                Level_CoOpMap.StoreLevelList();
                Level_Regular.LoadContent();
                ProfileSignInCheck.AddSignInOutEvents();
                MultiplayerService.AddInviteAcceptEvent();
            }
            // Built once, as SceneManager also runs this Update when the scene is pushed.
            if (menu == null)
                menu = new MainMenu();
            return new Result(menu, Result.Transition.CircleOut, false);
        }

        public override bool Draw(out Texture2D target)
        {
            RenderTarget2D tex = RenderTargetMan.GetTarget(RenderTargetMan.Type.Other);
            Global.graphics.GraphicsDevice.SetRenderTarget(tex);

            batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            batch.Draw(GfxMain.titlescreen, Vector2.Zero, Color.White);

            // A stretched line breaker as the track, its highlight filling it from the left.
            Vector2 pos = new Vector2(640, 570);
            ShugTex bar = GfxMenu.linebreaker[0];
            bar.Draw(batch, pos, Color.White, 0, bar.Centre, new Vector2(21, 1), SpriteEffects.None);
            bar = GfxMenu.linebreaker[1];
            pos.X -= bar.Width * 21 / 2;
            bar.Draw(batch, pos, Color.White, 0, new Vector2(0, bar.Height / 2), new Vector2(21 * GfxLoad.Progress, 1), SpriteEffects.None);

            string str = (int)(100 * GfxLoad.Progress) + "%";
            TextMan.DrawText(batch, new Vector2(640, 520), str, Color.White, 1, 0, TextMan.DrawFlags.HorCentre, true);
            batch.End();

            Global.graphics.GraphicsDevice.SetRenderTarget(null);
            target = tex;
            return true;
        }
    }
}
