/*
 * Pairs a texture with an optional source rectangle, where no rectangle means the whole texture;
 * the size, texture-coordinate, pixel-read and draw members each branch on that. As a struct it is
 * copied by value, but copies refer to the same Texture2D.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Shuggy
{
    // all drawing is done by calling ShugTex.Draw (Texture is already an XNA class)
    // the class holds a normal texture and a rectangle to cut it down

    struct ShugTex
    {
        public ShugTex(Texture2D texture) { tex = texture; srcrect = null; }
        public ShugTex(Texture2D texture, Rectangle srcrect) { tex = texture; this.srcrect = srcrect; }

        public Texture2D Tex { get { return tex; } }
		public Rectangle? Rect { get { return srcrect; } }
        /// <summary>
        /// Normalises by the full texture size: a rectangle left edge of 32 on a 128-wide texture
        /// gives 0.25.
        /// </summary>
        public Vector2 TexCoordTL { get { if(!srcrect.HasValue) return Vector2.Zero; return new Vector2((float) srcrect.Value.Left/tex.Width, (float) srcrect.Value.Top/tex.Height); } }
        public Vector2 TexCoordBR { get { if(!srcrect.HasValue) return Vector2.One; return new Vector2((float) srcrect.Value.Right/tex.Width, (float) srcrect.Value.Bottom/tex.Height); } }
        /// <summary>
        /// data must hold at least Width*Height elements; for a rectangle (8,4,16,16) on a 64-wide
        /// texture, element y*16+x comes from texdata[(4+y)*64+8+x].
        /// </summary>
        public void GetData(ref Color [] data)
		{
			// get the specified rectangle of the data and returns it
			if(!srcrect.HasValue)
			{
				tex.GetData(data);
				return;
			}
			
			Color [] texdata = new Color[tex.Width*tex.Height];
			tex.GetData(texdata);

			for(int y=0; y<srcrect.Value.Height; ++y)
			for(int x=0; x<srcrect.Value.Width; ++x)
			{
				Color c = texdata[(srcrect.Value.Top+y)*tex.Width+srcrect.Value.Left+x];
				data[y*srcrect.Value.Width+x] = c;
			}
		}

        public int Width { get { if(srcrect.HasValue) return srcrect.Value.Width; return tex.Width; } }
        public int Height { get { if(srcrect.HasValue) return srcrect.Value.Height; return tex.Height; } }
		public Vector2 Size { get { return new Vector2(Width, Height); } }
		/// <summary>
		/// Integer division rounds odd sizes down: width 5 gives 2.
		/// </summary>
		public Vector2 Centre { get { return new Vector2(Width/2, Height/2); } }

        public void Draw(SpriteBatch batch, Vector2 pos, Color color)
        {
            // A null source rectangle makes SpriteBatch draw the whole texture.
            batch.Draw(tex, pos, this.srcrect, color);
        }

        public void Draw(SpriteBatch batch, Vector2 pos, Color color, float angle, Vector2 origin, float scale = 1, SpriteEffects effect = SpriteEffects.None, float depth = 0)
        {
            batch.Draw(tex, pos, this.srcrect, color, angle, origin, scale, effect, depth);
        }

        public void Draw(SpriteBatch batch, Vector2 pos, Color color, float angle, Vector2 origin, Vector2 scale, SpriteEffects effect, float depth = 0)
        {
            batch.Draw(tex, pos, this.srcrect, color, angle, origin, scale, effect, depth);
        }

        private Texture2D tex;
        private Rectangle? srcrect;
    }
}
