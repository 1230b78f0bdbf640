/*
 * Loads this set's art into static fields. The outer LoadGraphicsContent fills the shared sheet
 * from gfx/set2sheet, then Map and Boss build their strips from it, and then eight edge and brick
 * textures are loaded into minibrick. Map and Boss both read sheet, so they depend on that first
 * step. MiniBrick's eight values follow the textures' order, so a value cast to int indexes
 * minibrick.
 */
using SpriteSheetRuntime;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Shuggy {
    class GfxSet2 {
	    public enum MiniBrick
	    {
		    TL,
		    T,
		    TR,
		    BL,
		    B,
		    BR,
		    BRICK,
		    SPACE,
	    };

        /// <summary>
        /// Set by the outer LoadGraphicsContent and read by both nested loaders; it is null before
        /// that.
        /// </summary>
        public static SpriteSheet sheet;

        public class Map {
		    public static SpriteSheetStrip plattex;
		    public static SpriteSheetStrip background;
		    public static SpriteSheetStrip tendril;
		    public static SpriteSheetStrip borders;
		    public static SpriteSheetStrip[] decor;

            public static void LoadGraphicsContent(ContentManager content) {
			    plattex = new SpriteSheetStrip(content, sheet, "platformtex");
			    background = new SpriteSheetStrip(content, sheet, "background");
			    tendril = new SpriteSheetStrip(content, sheet, "tendril");
			    borders = new SpriteSheetStrip(content, sheet, "gallery", 2, 1);


			    // decorative textures
			    decor = new SpriteSheetStrip[1];
                string[] strips = {
				    "bust00",
				    "bust01",
				    "bust02",
				    "bust03",
				    "crack00",
				    "crack01",
				    "frame00",
				    "frame01",
				    "frame02",
				    "frame03",
				    "frame04",
				    "frame05",
				    "shelf00",
				    "shelf01",
				    "shelf02",
				    "spiderweb00",
				    "spiderweb01",
				    "spiderweb02",
				    "spiderweb03",
				    "frameblack0",
				    "frameblack1",
				    "frameblack2",
				    "framewhite0",
				    "framewhite1",
				    "rope00",
				    "rope01",
				    "rope02",
				    "rope03",
				    "rope04",
				    "rope05",
			    };  
			    decor[0] = new SpriteSheetStrip(content, sheet, strips);		// misc
	        }
        }
        public class Boss {
		    public static SpriteSheetStrip paintings;
		    public static SpriteSheetStrip zapps;

		    public static SpriteSheetStrip ghost_rush;
		    public static SpriteSheetStrip ghost_peekup;
		    public static SpriteSheetStrip ghost_peekdown;
		    public static SpriteSheetStrip ghost_zapped;
		    public static SpriteSheetStrip ghost_fall;

            /// <summary>
            /// Builds the boss strips from sheet, so it must run after the outer loader assigns it;
            /// the two numbers in each call are passed straight to SpriteSheetStrip.
            /// </summary>
            public static void LoadGraphicsContent(ContentManager content) {
                paintings = new SpriteSheetStrip(content, sheet, "paintings", 3, 4);
                zapps = new SpriteSheetStrip(content, sheet, "zapps", 1, 3);
                ghost_rush = new SpriteSheetStrip(content, sheet, "rush", 3, 4);
                ghost_peekup = new SpriteSheetStrip(content, sheet, "peekup", 3, 3);
                ghost_peekdown = new SpriteSheetStrip(content, sheet, "peekdown", 3, 3);
                ghost_zapped = new SpriteSheetStrip(content, sheet, "zapped", 3, 3);
                ghost_fall = new SpriteSheetStrip(content, sheet, "fall", 3, 2);
            }
        }
        public static Texture2D[] minibrick;

        public static void LoadGraphicsContent(ContentManager content) {
            GfxLoad.UpdateProgress();

            // This is assigned before the Map and Boss loaders, which both read it.
            sheet = content.Load<SpriteSheet>("gfx/set2sheet");
	
		    GfxSet2.Map.LoadGraphicsContent(content);
		    GfxSet2.Boss.LoadGraphicsContent(content);

            // staircase edges (contains space at end)
            string[] textures = {
							    "gfx/map/set2/edgetl",
							    "gfx/map/set2/edget",
							    "gfx/map/set2/edgetr",
							    "gfx/map/set2/edgebl",
							    "gfx/map/set2/edgeb",
							    "gfx/map/set2/edgebr",
							    "gfx/map/set0/minibrick",
							    "gfx/map/set0/minispace",
						    };
            // Sized from the list, so each path loads into the slot with the same index.
            minibrick = new Texture2D[textures.Length];
            for (int i = 0; i < minibrick.Length; ++i)
                minibrick[i] = content.Load<Texture2D>(textures[i]);
        }
    }
}
