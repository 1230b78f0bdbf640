/*
 * Holds an indexed array of ShugTex frames. The frames come from a whole texture, a grid split of
 * a texture or sprite-sheet region, numbered sheet entries, or a list of sheet entry names. Frames
 * are read by index, and Tex returns frame 0's texture.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;
using Microsoft.Xna.Framework.Content;

namespace Shuggy
{
	class SpriteSheetStrip
	{
		public Texture2D Tex { get { return list[0].Tex; } }

		public SpriteSheetStrip(Texture2D tex)
		{
			list = new ShugTex[1];
			list[0] = new ShugTex(tex);
		}

		public SpriteSheetStrip(ContentManager content, string name)
		{
			Texture2D tex = content.Load<Texture2D>(name);
			list = new ShugTex[1];
			list[0] = new ShugTex(tex);
		}

		public SpriteSheetStrip(ContentManager content, string name, int gridx, int gridy)
		{
			Texture2D tex = content.Load<Texture2D>(name);
			this.SplitGrid(tex, gridx, gridy, new Rectangle(0, 0, tex.Width, tex.Height));
		}

		public SpriteSheetStrip(ContentManager content, SpriteSheet sheet, string name)
		{
			list = new ShugTex[1];
			Rectangle rect = sheet.SourceRectangle(name);
			list[0] = new ShugTex(sheet.Texture, rect);
		}

		public SpriteSheetStrip(ContentManager content, SpriteSheet sheet, string name, int gridx, int gridy)
		{
			Rectangle rect = sheet.SourceRectangle(name);
			this.SplitGrid(sheet.Texture, gridx, gridy, rect);
		}

		/// <summary>
		/// Each name is file plus the frame number formatted with framestr: "run" with "00" gives
		/// "run03" for frame 3.
		/// </summary>
		public SpriteSheetStrip(ContentManager content, SpriteSheet sheet, string file, string framestr, int maxframes)
		{
			list = new ShugTex[maxframes];

			for(int f=0; f<maxframes; ++f)
			{
				string name = file+f.ToString(framestr);
				Rectangle rect = sheet.SourceRectangle(name);
				list[f] = new ShugTex(sheet.Texture, rect);
			}
		}

		public SpriteSheetStrip(ContentManager content, SpriteSheet sheet, params string [] files)
		{
			int sz = files.Length;
			list = new ShugTex[sz];

			for(int f=0; f<sz; ++f)
			{
				// A null name leaves a default ShugTex with no texture at that index, so later
				// frames keep their positions.
				if(files[f] == null) continue;
				Rectangle rect = sheet.SourceRectangle(files[f]);
				list[f] = new ShugTex(sheet.Texture, rect);
			}
		}

		public ShugTex this[int frame] { get { return list[frame]; } }

		// gridx, gridy refers to the number of segments in the animation
		// new way allows any subset of texture to be designated; negative grid sizes trim a pixel from each side of every frame
		private void SplitGrid(Texture2D tex, int gridx, int gridy, Rectangle sheetrect)
		{
			bool pad = false;
			// Only gridx's sign selects padding; gridy is negated with it, so it is expected to
			// share gridx's sign.
			if(gridx < 0) { gridx = -gridx; gridy = -gridy; pad = true; }

			list = new ShugTex[gridx*gridy];

			// Integer division drops leftover pixels: a width of 100 split 3 ways gives 33-pixel
			// frames, and the last column of pixels is unused.
			int w = sheetrect.Width/gridx;
			int h = sheetrect.Height/gridy;

			for(int y=0; y<gridy; ++y)
			for(int x=0; x<gridx; ++x)
			{
				int left = sheetrect.X + x*w;
				int top = sheetrect.Y + y*h;
				Rectangle srcrect = new Rectangle(left, top, w, h);
				// A 32-pixel frame becomes 30 pixels starting one pixel in.
				if(pad)
				{
					++srcrect.X;
					++srcrect.Y;
					srcrect.Width -= 2;
					srcrect.Height -= 2;
				}

				// Frames are stored row by row, left to right.
				list[y*gridx+x] = new ShugTex(tex, srcrect);
			}
		}

		private ShugTex [] list;
	}
}
