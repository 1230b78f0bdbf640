/*
 * Plays a closing co-op scene: two characters rise from below the screen toward its centre as
 * mirror images, their hands close in, and sparkles burst out. Update advances the motion and
 * sparkles once per call, and returns Back when MenuSelect is pressed. Draw reads the same fields
 * to build one render target from the background, the characters, the sparkles and a Continue
 * banner.
 */
using System;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Shuggy
{
    class CoOpWon : GameScene
    {
        // gfx
        SpriteBatch batch;

        // anim
        float handoffset = 40;
        /// <summary>
        /// X is each character's distance from the screen centre, and Y is their shared height.
        /// Both start 263 across and 50 below the bottom edge.
        /// </summary>
        Vector2 playpos;
        /// <summary>
        /// Added to playpos.Y each update. Negative means rising, and GRAVITY pulls it toward zero.
        /// </summary>
        float jumpspeed;
        const float HAND_DIST = 40f;
        const float GRAVITY = .02f;

        // sparkles
        int nextsparkle = 0;
        /// <summary>
        /// Ring buffer of sparkles. Once it is full, each new sparkle overwrites the oldest, and
        /// empty slots are skipped.
        /// </summary>
        Sparkle[] sparkles = new Sparkle[128];
        /// <summary>
        /// The post-decrement test spawns a sparkle on every second update.
        /// </summary>
        int sparklecount = 0;

        public CoOpWon()
        {
            batch = new SpriteBatch(Global.graphics.GraphicsDevice);
            
            playpos = new Vector2(263f, Global.screenHeight + 50);
            jumpspeed = -3.5f;
        }

        public override Result Update()
        {
            if (Input.GameKeyDown(0, Input.GameKey.MenuSelect, true))
                return new Result(Result.Value.Back, Result.Transition.None);

            // players
            if (FltCmp.NE(jumpspeed, 0))
            {
                // Starting at -3.5 and gaining 0.02 per update, this turns true after about 125
                // updates. From then on the hands close in by 0.8 per update.
                if (jumpspeed > -1)
                    handoffset -= 40f * 0.02f;

                playpos.X -= 1;
                playpos.Y += jumpspeed;

                jumpspeed += GRAVITY;
            }

            // sparkles
            if (jumpspeed > -.5f)
            {
                // add more when needed
                if (sparklecount-- == 0)
                {
                    sparklecount = 1;

                    sparkles[nextsparkle++] = new Sparkle();
                    if (nextsparkle == sparkles.Length)
                        nextsparkle = 0;
                }

                // anim sparkles
                for (int i = 0; i < sparkles.Length; i++)
                    if (sparkles[i] != null)
                        sparkles[i].Update();
            }
               
            return base.Update();
        }

        public override bool Draw(out Texture2D target)
        {
            // where we draw all  this
            RenderTarget2D der = RenderTargetMan.GetTarget(RenderTargetMan.Type.Other);

            Global.graphics.GraphicsDevice.SetRenderTarget(der);

            // gfx
            ShugTex backtex = GfxMain.CoOp.end_back[0];

            batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            backtex.Draw(batch, Vector2.Zero, Color.White);

            // left side dude
            Vector2 pos = new Vector2(Global.screenWidth / 2 - playpos.X, playpos.Y);
            // The hand sits 80 - handoffset toward the centre and 60 up, so it reaches further
            // inward as handoffset falls from 40.
            Vector2 offset = pos + new Vector2(80 - handoffset, -60);
            ShugTex left_dude = GfxMain.CoOp.end_chars[Global.playchars[0]];
            ShugTex left_hand = GfxMain.CoOp.end_hands[Global.playchars[0]];
            left_hand.Draw(batch, offset, Color.White, 0f, left_hand.Centre, 1f, SpriteEffects.None, 0);
            left_dude.Draw(batch, pos, Color.White, 0f, left_dude.Centre, 1f,  SpriteEffects.None, 0);

            // right side dude
            pos = new Vector2(Global.screenWidth / 2 + playpos.X, playpos.Y);
            // Mirrors the left side: same distance right of centre, the hand offset negated and
            // both sprites flipped horizontally.
            offset = pos + new Vector2(-80 + handoffset, -60);
            ShugTex right_dude = GfxMain.CoOp.end_chars[Global.playchars[1]];
            ShugTex right_hand = GfxMain.CoOp.end_hands[Global.playchars[1]];
            right_hand.Draw(batch, offset, Color.White, 0f, right_hand.Centre, 1f, SpriteEffects.FlipHorizontally, 0);
            right_dude.Draw(batch, pos, Color.White, 0f, right_dude.Centre, 1f, SpriteEffects.FlipHorizontally, 0);

            batch.End();

            // sparkles
            batch.Begin(SpriteSortMode.Deferred, BlendState.Additive);

            // A second batch with additive blending makes overlapping sparkles brighten.
            for (int i = 0; i < sparkles.Length; i++)
                if (sparkles[i] != null)
                    sparkles[i].Render(batch);

            batch.End();

            // BUTTONS
            Vector2 bannerpos = Global.CentreScreen() + new Vector2(0, 280);
            DemoScene.DrawIconOnBanner(0, TextMan.GetString("CONTINUE"), bannerpos, true, DemoScene.BannerType.Normal);

            // Restores the back buffer before the filled target is handed out.
            Global.graphics.GraphicsDevice.SetRenderTarget(null);

            target = der;

            return true;
        }

        private class Sparkle
        {
            // rotation
            float angle;
            float anglediff;

            // scale
            float scale;
            float scalediff;
            float maxscale;

            // movement
            float moveangle;
            float movedist;
            float moveaccel;

            public Sparkle()
            {
                scale = .2f;
                // Growing at 1.03 per update, a sparkle reaches scale 1 from 0.2 after about 55
                // updates.
                scalediff = 1.03f + GRAVITY * Global.RndFloat();
                // Growth stops once scale passes this cap, so it can overshoot by one step.
                maxscale = 1f + Global.RndFloat();

                moveangle = Global.RndFloat()*6.2831855f;

                angle = Global.RndFloat() * 6.2831855f;
                anglediff = GRAVITY + .04f * Global.RndFloat();
                if (Global.rnd.Next(2) == 0)
                    anglediff = -anglediff;
            }

            public void Update()
            {
                angle += anglediff;
                if (scale < maxscale)
                    scale *= scalediff;
                // moveaccel rises by 0.1 each update, so the distance grows quadratically: 0, 0.1,
                // 0.3, 0.6, 1.0.
                movedist += moveaccel;
                moveaccel += .1f;
            }

            public void Render(SpriteBatch batch)
            {
                ShugTex spark = GfxMain.CoOp.end_flash[0];
                Color color = new Color(.2f, .2f, .2f);
                Vector2 pos = Global.CentreScreen();
                pos.Y += HAND_DIST;
                pos += Global.AngleDistToVector(moveangle, movedist);
                spark.Draw(batch, pos, color, angle, spark.Centre, scale, SpriteEffects.None, 0);
            }
        }
    }
}
