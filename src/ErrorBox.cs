using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Shuggy
{
    /// <summary>
    /// A message box to display information to the user.
    /// </summary>
    class ErrorBox
    {

        SpriteBatch batch;
        BackingBox backing;
        string text;
        string astr;
        string bstr;
        float scale;
        Vector2 pos;
        Vector2 size;

        public ErrorBox(string text, float scale,bool frame,Vector2? pos)
        {
            // Each box owns its own SpriteBatch, so Draw can begin and end a batch without
            // touching any other batch that is open.
            batch = new SpriteBatch(Global.graphics.GraphicsDevice);
            if (pos.HasValue)
                this.pos = pos.Value;
            else
                this.pos = Global.CentreScreen();

            size = TextMan.MeasureText(text);

            // Adds a 32-pixel margin on every side before scaling. For example, text measuring
            // 200x40 at scale 0.5 gives a box of 132x52.
            size += new Vector2(64, 64);
            size *= scale;
            backing = new BackingBox(this.pos, size, frame);

            this.text = text;

            this.scale = scale;
        }

        /// <summary>
        /// Maps the A button to a small button on the pop up window.
        /// </summary>
        public string AButton
        {
            set
            {
                astr = value;
            }
        }

        /// <summary>
        /// Maps the B button to a small button on the pop up window.
        /// </summary>
        public string BButton
        {
            set
            {
                bstr = value;
            }
        }

        /// <summary>
        /// Draws the error box.
        /// </summary>
        public void Draw()
        {
            batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            backing.Draw(batch, null);
            TextMan.DrawCentreText(batch, pos, text, Color.Black, scale, 0);
            batch.End();
            // Button prompts sit 32 pixels above the bottom edge of the backing box. They are
            // drawn after batch.End because DrawIconOnBanner is handed no batch.
            Vector2 APos = pos;
            APos.Y += ((backing.Height / 2f) - 32f);
            // With both prompts set, A sits 256 pixels right of screen centre and B 256 pixels
            // left. A single prompt is centred on the screen width, not on pos.
            if (astr != null)
            {
                if (bstr != null)
                    APos.X = Global.screenWidth / 2 + 256;
                else
                    APos.X = Global.screenWidth / 2;
                DemoScene.DrawIconOnBanner(0, astr, APos,false,DemoScene.BannerType.Normal);
            }
            if (bstr != null)
            {
                if (astr != null)
                    APos.X = Global.screenWidth / 2 - 256;
                else
                    APos.X = Global.screenWidth / 2;
                DemoScene.DrawIconOnBanner(1, bstr, APos, false,DemoScene.BannerType.Normal);
            }
  
        }
    }
}
