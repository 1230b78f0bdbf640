/*
 * Draws a centred trial panel with an image, two text lines, a resume banner and, where purchasing
 * is possible, an unlock banner. Level_QuestMap calls Update until it returns true and calls Draw
 * from its overlay in the meantime.
 */
using System;
using System.Text;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Shuggy
{
    /// <summary>
    /// Congratulations for winning the game as a trial user!
    /// </summary>
    class TrialAchievement
    {
        /// <summary>
        /// Panel width in pixels, also used as the line-break width for the text.
        /// </summary>
        const float HORSPACE = 480;
        const float SCALE = 0.7f;

        SpriteBatch batch;
        BackingBox box;

        /// <summary>
        /// Congratulations for winning the game as a trial user!
        /// </summary>
        public TrialAchievement()
        {
            batch = new SpriteBatch(Global.graphics.GraphicsDevice);

            Vector2 boxsize = new Vector2(HORSPACE, 384);
            box = new BackingBox(Global.CentreScreen(), boxsize, true);
        }

        public void Draw()
        {
            batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            box.Draw(batch);

            Vector2 pos = new Vector2(Global.screenWidth / 2f, 248);
            ShugTex tex = GfxMain.timeachievement[0];
            tex.Draw(batch, pos, Color.White, 0, tex.Centre, SCALE,
                                SpriteEffects.None, 0);

            pos = new Vector2(Global.screenWidth / 2f, 160);
            String text = TextMan.GetString("TRIAL_ACHIEVEMENT0");
            TextMan.DrawCentreText(batch, pos, text, Color.Black, SCALE);

            pos = new Vector2(Global.screenWidth / 2f, 432);
            String text2 = TextMan.GetString("TRIAL_ACHIEVEMENT1");
            // Text is drawn at SCALE, so it breaks at 480 / 0.7 ≈ 686 unscaled units to fit the
            // 480-wide box.
            text2 = TextMan.LineBreak(text2, HORSPACE / SCALE);
            TextMan.DrawCentreText(batch, pos, text2, Color.Black, SCALE);

            batch.End();
            
            // The banners are drawn after batch.End, and the unlock banner appears only when
            // purchasing is possible.
            if (ProfileSignInCheck.CanPurchaseContent())
            {
                text = TextMan.GetString("TRIAL_UNLOCK");
                pos = Global.CentreScreen() + new Vector2(-250, 256);
                DemoScene.DrawIconOnBanner(2, text, pos);
            }
            
            text = TextMan.GetString("TRIAL_RESUME");
            pos = Global.CentreScreen() + new Vector2(250, 256);
            DemoScene.DrawIconOnBanner(1, text, pos);
        }

        public bool Update()
        {
            // The panel closes on a Back release, or at once if the game is no longer a trial.
            if (Input.GameKeyUp(0, Input.GameKey.Back))
            {
            	return true;
            }
            
            if (!Global.Trial)
            {
            	return true;
            }

            return false;
        }

    }
}
