/*
 * Loads the graphics for map set 0 from its own sprite sheet, gfx/set0sheet, into static fields,
 * alongside the shared graphics in GfxMain. GfxSet0.LoadGraphicsContent reports progress, assigns
 * GfxSet0.sheet, then calls Map.LoadGraphicsContent, which cuts every strip from that sheet.
 * Because of this, the sheet must be assigned before the Map loader runs.
 */
using SpriteSheetRuntime;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Shuggy
{
    class GfxSet0
    {
		public static SpriteSheet sheet;

		public class Map
		{
			public static SpriteSheetStrip plattex;
			public static SpriteSheetStrip background;
			public static SpriteSheetStrip tendril;

			public static SpriteSheetStrip borders;
			public static SpriteSheetStrip walllight;

			public static Texture2D lightshaft;

			public static SpriteSheetStrip[] decor;
			public static SpriteSheetStrip pipes;
			public static SpriteSheetStrip vents;
			public static SpriteSheetStrip chain;

			public static void LoadGraphicsContent(ContentManager content)
			{
				plattex = new SpriteSheetStrip(content, GfxSet0.sheet, "platformtex");
				background = new SpriteSheetStrip(content, GfxSet0.sheet, "brickdark");
				tendril = new SpriteSheetStrip(content, GfxSet0.sheet, "tendril");

				borders = new SpriteSheetStrip(content, GfxSet0.sheet, "dungeon", 2, 1);
				walllight = new SpriteSheetStrip(content, GfxSet0.sheet, "walllight");
				lightshaft = content.Load<Texture2D>("gfx/map/set0/lightshaft");

				decor = new SpriteSheetStrip[1];
				// The list includes two null entries; adding, removing or reordering any entry
				// shifts the position of every later name in what the strip receives.
				string[] sheetnames = { "spiderweb", "boards", "crackbig", "cracksmall", null, 
					"beam", "beamsupport", null, "bgornament00", "fgornament00", "gap00", "gap01", 
					"gap02", "grunge00", "grunge01", "grunge02", "grunge03", "grunge04", "grunge05", "window",
					"venttentacle00", "venttentacle01", "venttentacle02", "venttentacle03", "venttentacle04", "venttentacle05",
					"gaptentacle00", "gaptentacle01" };
				decor[0] = new SpriteSheetStrip(content, GfxSet0.sheet, sheetnames);
				pipes = new SpriteSheetStrip(content, GfxSet0.sheet, "pipes", 2, 2);
				vents = new SpriteSheetStrip(content, GfxSet0.sheet, "vents", 2, 1);
				chain = new SpriteSheetStrip(content, GfxSet0.sheet, "chain", 2, 1);
			}
		}

		/// <summary>
		/// Progress is reported once, before anything is loaded, unlike GfxMain, which reports
		/// after each batch.
		/// </summary>
		public static void LoadGraphicsContent(ContentManager content)
		{
			GfxLoad.UpdateProgress();
			GfxSet0.sheet = content.Load<SpriteSheet>("gfx/set0sheet");
			GfxSet0.Map.LoadGraphicsContent(content);
		}
    }
}
