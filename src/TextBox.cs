/*
 * Draws framed boxes behind on-screen text, plus two kinds of text shown on them. BackingBox lays
 * a 3-by-3 tile strip out as a grid sized in whole tiles around a centre point, and can put a
 * stretched backing image and a highlight row under the frame. TextBox sizes one box to a single
 * measured line, optionally with animated trailing dots. ComicTextBox wraps a caption into lines,
 * places its box above or below an anchor, reveals the text one character per Update and draws a
 * continue prompt beside the box.
 */
using System;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace Shuggy
{
    class BackingBox
    {
        /// <summary>
        /// Centre of the box; TopLeft derives the corner by subtracting half the tile-rounded size.
        /// </summary>
        private Vector2 pos;
        private int width;      // in tiles
        private int height;     // in tiles
        /// <summary>
        /// When false, only the tutorial border is drawn, at 80% opacity, with no backing,
        /// highlight or foreground.
        /// </summary>
        private bool frame;     // draw textbackfore?

        private bool altbacking;    // draw the alternative backing?
        public bool AltBacking { set { altbacking = value; } }

        /// <summary>
        /// Size of one tile, taken from the first tile of the strip chosen in the constructor;
        /// every tile-count conversion goes through it.
        /// </summary>
        private Vector2 imgsize;    // zelf gedefinieerde imagesize een beetje kleiner dan de echt imagesize om marges er soort van vanaf te halen

        // private property
        private Vector2 TopLeft
        {
            get
            {
                Vector2 pos = this.pos;
                pos.X -= imgsize.X * width / 2f;
                pos.Y -= imgsize.Y * height / 2f;

                return pos;
            }
        }

        public Vector2 Pos
        {
            get { return pos; }
            set { this.pos = value; }
        }

        /// <summary>
        /// Getters return whole tiles times tile size, so they can differ from the value that was
        /// set.
        /// </summary>
        public float Width
        {
            get { return (float)width * imgsize.X; }
            set
            {
                // Adds two and a half tiles and truncates to a tile count. With 32-pixel tiles,
                // 300 becomes (300 + 80) / 32 = 11 tiles, which reads back as 352.
                width = (int)((value + imgsize.X * 2.5f) / imgsize.X);
            }
        }
        public float Height
        {
            get { return (float)height * imgsize.Y; }
            // Adds two tiles: with 32-pixel tiles, 100 becomes 5 tiles, which reads back as 160.
            set { height = (int)((value + imgsize.Y * 2) / imgsize.Y); }
        }

        public BackingBox(Vector2 pos, Vector2 size, bool frame)
        {
            this.frame = frame;
            SpriteSheetStrip strip;
            if (frame)
                strip = GfxMenu.textborder_back;
            else
                strip = GfxMenu.Tutorial.bordertex;
            // Must be set before Width and Height below, since their setters divide by the tile
            // size.
            imgsize = new Vector2(strip[0].Width, strip[0].Height);

            // Framed boxes use the stretched alternative backing unless AltBacking is set to
            // false.
            this.altbacking = true;

            Pos = pos;
            Width = size.X;
            Height = size.Y;
        }

        public void Draw(SpriteBatch batch, float? highlight = null)
        {
            if (!frame)
            {
                DrawPass(batch, GfxMenu.Tutorial.bordertex, new Color(1.0f, 1.0f, 1.0f, .8f));
                return;
            }
            // The alternative backing is one image, cropped around its own centre to the box size
            // less 128 each way and drawn with its centre on pos. For a 512-wide source and a
            // 352-wide box, w is 224, so 144 pixels are cut from each side.
            if (altbacking)
            {
                int w = (int)Width - 128;
                int h = (int)Height - 128;

                ShugTex tshugTex = GfxMenu.textborder_back_alt[0];
                Texture2D ttexture = tshugTex.Tex;
                Rectangle temp = tshugTex.Rect.Value;

                int kk = temp.Width - w;
                int kh = temp.Height - h;

                temp.X += kk / 2;
                temp.Y += kh / 2;
                temp.Width -= kk;
                temp.Height -= kh;
                Vector2 downvec = new Vector2(w / 2f, h / 2f);

                batch.Draw(ttexture, this.pos, temp, Color.White, 0.0f, downvec, 1.0f, SpriteEffects.None, 0);
            }
            else
                DrawPass(batch, GfxMenu.textborder_back, Color.White);

            // A highlight value is a screen y. A row of width minus one selection tiles is drawn
            // there, starting one tile in from the left edge.
            if (highlight.HasValue)
            {
                ShugTex shugTex = GfxMenu.menu_selected[0];
                Vector2 ttopleft = TopLeft;
                ttopleft.X += shugTex.Width;
                ttopleft.Y = highlight.Value + 0;

                for (int i = 0; i < width - 1; i++)
                {
                    shugTex.Draw(batch, ttopleft, Color.White, 0, shugTex.Centre, 1, SpriteEffects.None, 1);

                    ttopleft.X += shugTex.Width;
                }
            }

            // The frame pass goes last so it covers the backing and the highlight.
            DrawPass(batch, GfxMenu.textborder_fore, Color.White);
        }

        private void DrawPass(SpriteBatch batch, SpriteSheetStrip strip, Color color)
        {
            // chars stuff
            ShugTex tchar = strip[0];
            Vector2 tsize = new Vector2(tchar.Width, strip[0].Height);

            Vector2 posi = Vector2.Zero;
            Vector2 topleft = TopLeft;

            for (int i = 0; i < height; i++)
            {
                for (int j = 0; j < width; j++)
                {
                    int n = 4;	// midden
                    // The tile index comes from a 3-by-3 strip laid out row by row. The row gives
                    // 1, 4 or 7 for top, middle and bottom, and the column shifts it by -1 or +1
                    // at the left and right edges, so the top-left corner is tile 0 and the
                    // bottom-right is tile 8.
                    if (i == 0)
                    {
                        n = 1;
                    }
                    else if (i == height - 1)
                    {
                        n = 7;
                    }
                    if (j == 0)
                    {
                        n--;
                    }
                    else if (j == width - 1)
                    {
                        n++;
                    }
                    // Tiles are placed at grid index times tile size from the top-left corner.
                    posi.X = topleft.X + j * strip[n].Width;
                    posi.Y = topleft.Y + i * strip[n].Height;

                    strip[n].Draw(batch, posi, color);
                }
            }
        }
    }

    /// <summary>
    /// Single-line text centred on pos over a framed box.
    /// </summary>
    class TextBox
    {
        BackingBox box;
        Vector2 pos;
        Vector2 textsize;
        Vector2 size;
        string text;
        Color color;
        float scale;
        bool dotticker;        // ..., pls?
        int dottick;

        private static Vector2 PADDING = new Vector2(64, 32);

        public TextBox(Vector2 pos, string text, Color color, float scale)
        {
            this.pos = pos;
            this.text = text;
            this.color = color;
            this.scale = scale;

            textsize = scale * TextMan.MeasureText(text);
            // Box size is the scaled text size plus PADDING, also scaled.
            size = textsize + scale * PADDING;


            box = new BackingBox(pos, size, true);
        }

        public Vector2 Pos
        {
            set
            {
                box.Pos = value;
                this.pos = value;
            }
        }
        public float Width
        {
            get { return size.X; }
            set { box.Width = value; }
        }
        public float Height
        {
            get { return size.Y; }
            set { box.Height = value; }
        }

        /// <summary>
        /// Widens the text and box by the width of "..." so the animated dots fit inside the frame.
        /// </summary>
        public bool DotTicker
        {
            set
            {
                dotticker = value;

                Vector2 dotsize = TextMan.MeasureText("...");

                textsize.X += dotsize.X * scale;
                size.X += dotsize.X * scale;
                box.Width = size.X;
            }
        }

        public void Update()
        {
            dottick++;
        }

        public void Draw(SpriteBatch batch)
        {
            String displaytext = text;

            box.Draw(batch, null);

            if (dotticker)
            {
                // Adds 0 to 3 dots, holding each count for 8 Update calls; dottick 20 gives 20 / 8
                // = 2, so two dots.
                for (int i = (dottick / 8) & 3; i > 0; i--)
                    displaytext += ".";
            }

            // VerCentre centres the text vertically on pos.Y.
            TextMan.DrawFlags flags = TextMan.DrawFlags.VerCentre;
            Vector2 textpos = pos;
            textpos.X -= textsize.X / 2;     // pos is where THE CENTRE of the box goes, the text needs to start at the left
            TextMan.DrawText(batch, textpos, displaytext, color, scale, 0.0f, flags, false);
        }
    }

    class ComicTextBox
    {
        private const float BORDER = 32;

        /// <summary>
        /// Shared by every instance. Draw begins and ends it itself, so Draw must not be called
        /// while this batch is already begun.
        /// </summary>
        private static SpriteBatch batch = new SpriteBatch(Global.graphics.GraphicsDevice);
        BackingBox box;
        Vector2 pos;
        Vector2 size;
        private string[] lines;
        /// <summary>
        /// Total characters over all lines, newlines excluded; index counts how many of them are
        /// shown.
        /// </summary>
        private int textlength;
        private int index;
        private bool above;

        public ComicTextBox(Vector2 pos, String text, float maxwidth, bool above)
        {
            this.pos = pos;
            this.above = above;

            // Wraps 64 pixels narrower than maxwidth, matching the 64 added to the box size below.
            text = TextMan.LineBreak(text, maxwidth - 64, true);
            size = Global.gamefont.MeasureString(text);
            
            lines = TextMan.NewLinesToArray(text);
            for (int i = 0; i < lines.Length; i++)
                textlength += lines[i].Length;
            
            SpriteSheetStrip strip = GfxMenu.textborder_back;

            ShugTex tchar = strip[0];
            Vector2 tsize = new Vector2(tchar.Width, strip[0].Height);
            Vector2 boxsize = new Vector2(size.X + 64, size.Y + 64);

            // The field pos becomes the top of the text, and the parameter, a separate copy since
            // Vector2 is a struct, becomes the box centre half the text height below that top.
            // Growing upward from anchor y 656 with text 100 high gives a text top of 524 and a
            // box centre of 574.
            if (above)
            {
                this.pos.Y -= size.Y + BORDER;

                pos.Y -= size.Y / 2 + BORDER;
            }
            else
            {
                this.pos.Y += BORDER;

                pos.Y += size.Y / 2 + BORDER;
            }
            
            box = new BackingBox(pos, boxsize, true);
        }

        public void Update()
        {
            if (index < textlength)
                index++;
        }

        /// <summary>
        /// Returns true only once everything is shown. Otherwise it reveals everything and returns
        /// false, so the first call completes the typing and a second call reports done.
        /// </summary>
        public bool Finish()
        {
            if (index == textlength)
                return true;
            else
            {
                index = textlength;
                return false;
            }
        }

        public void Draw()
        {
            int ind = index;
            float y = pos.Y;

            batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            box.Draw(batch, null);

            // Lines are centred on pos.X and stacked by their measured height. ind spends each
            // line's length, so a partial line is shown where it runs out: for "Hello" and "world"
            // with index 7, the first line shows whole and the second shows "wo".
            for (int i = 0; i < lines.Length && ind > 0; i++)
            {
                Vector2 posi = Global.gamefont.MeasureString(lines[i]);
                Vector2 origin = new Vector2(pos.X - posi.X / 2, y);
                y += posi.Y;

                int len = lines[i].Length;

                string tline;

                if (ind < len)
                    tline = lines[i].Substring(0, ind);
                else
                    tline = lines[i];

                ind -= len;
                batch.DrawString(Global.gamefont, tline, origin, Color.Black);
            }

            batch.End();

            // The continue prompt is drawn after the batch ends. It goes on the top side for boxes
            // that grow upward (64 pixels inside the half height) and on the bottom side otherwise
            // (48 inside).
            Vector2 where = box.Pos;
            if (above)
                where.Y -= (box.Height / 2) - 64;
            else
                where.Y += (box.Height / 2) - 48;
            DemoScene.DrawIconOnBanner(0, TextMan.GetString("CONTINUE"), where, true, DemoScene.BannerType.Normal);
        }
    }
}
