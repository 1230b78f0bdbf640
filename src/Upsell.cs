/*
 * Shows a full-screen offer with a looping video, a cycling caption under it and a continue
 * banner, all drawn into a shared render target that Draw hands back as its image. The constructor
 * starts the video at once. Update advances a tick count, and Draw turns that count into which
 * caption to show. YoureDone releases the player when the scene is left.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace Shuggy
{
    /// <summary>
    /// The trial's offer, 0 or 1: its video loops while its three captions take turns below it,
    /// then the full version stamp. Select or Back returns to the scene it came from.
    /// </summary>
    class Upsell : GameScene
    {
        /// <summary>
        /// Each caption shows for 150 ticks, then the stamp, so one round is 600 ticks.
        /// </summary>
        const int CAPTION_TIME = 150;

        int which;
        int ticker;
        SpriteBatch batch;
        VideoPlayer player;

        public Upsell(int which)
        {
            batch = new SpriteBatch(Global.graphics.GraphicsDevice);
            this.which = which;
            player = new VideoPlayer();
            player.IsLooped = true;
            player.Play(GfxMain.Videos.upsell[which]);
        }

        public override Result Update()
        {
            // When UpdateBase returns true, the update ends with no result before the tick count
            // moves, so the captions hold still until it returns false.
            if (UpdateBase()) return null;

            ticker++;
            // Only player 0's keys are read.
            if (Input.GameKeyUp(0, Input.GameKey.MenuSelect, true) || Input.GameKeyUp(0, Input.GameKey.Back, true))
            {
                return new Result(Result.Value.Back, Result.Transition.CircleOut);
            }
            return base.Update();
        }

        public override bool Draw(out Texture2D target)
        {
            RenderTarget2D prepare = RenderTargetMan.GetTarget(RenderTargetMan.Type.Other);

            Global.graphics.GraphicsDevice.SetRenderTarget(prepare);
            Global.graphics.GraphicsDevice.Clear(ClearOptions.Target, Color.Black, 0, 0);

            batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            batch.Draw(GfxMain.upsellback, Vector2.Zero, Color.White);

            Texture2D video = player.GetTexture();
            Vector2 pos = Global.CentreScreen() - new Vector2(0, 60);
            batch.Draw(video, pos - new Vector2(video.Width, video.Height) / 2, Color.White);

            // The stage cycles through every overlay caption and then one extra slot for the
            // stamp; for example, ticker 320 gives 320 / 150 = 2, which is the third caption.
            int stage = (ticker / CAPTION_TIME) % (GfxMain.Videos.upselloverlay.Length + 1);
            ShugTex caption;
            if (stage < GfxMain.Videos.upselloverlay.Length)
                caption = GfxMain.Videos.upselloverlay[stage][which][0];
            else
                caption = GfxMain.Videos.upsellfullversion[0];
            // pos started 60 pixels above the screen centre, so adding half the video height plus
            // 60 places the caption's centre 60 pixels below the video's bottom edge.
            pos.Y += video.Height / 2 + 60;
            caption.Draw(batch, pos, Color.White, 0, caption.Centre);
            batch.End();

            // This is drawn after batch.End but before the target is reset, so the banner lands on
            // the same prepared image.
            DemoScene.DrawIconOnBanner(0, TextMan.GetString("CONTINUE"), Global.CentreScreen() + new Vector2(0, 304), true);
            DrawBase();

            // The back buffer is restored before prepare is returned for the caller to draw.
            Global.graphics.GraphicsDevice.SetRenderTarget(null);
            target = prepare;
            return true;
        }

        public override void YoureDone()
        {
            // Releases the player, so the looped video does not outlive the scene.
            player.Dispose();
        }
    }
}
