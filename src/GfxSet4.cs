/*
 * Loads this set's art into static fields. The outer LoadGraphicsContent fills the shared sheet
 * from gfx/set4sheet, then Map and Boss build their strips from it, and then eight edge and brick
 * textures are loaded into minibrick. The nested loaders read sheet, so they depend on that first
 * step. The edge paths are the set2 ones, and MiniBrick's eight values follow their order, so a
 * value cast to int indexes minibrick.
 */
using SpriteSheetRuntime;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Shuggy {
    class GfxSet4 {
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
        /// Shared by the nested loaders; it is null until the outer LoadGraphicsContent runs.
        /// </summary>
        public static SpriteSheet sheet;

        public class Map {
		    public static SpriteSheetStrip plattex;
		    public static SpriteSheetStrip background;
		    public static SpriteSheetStrip tendril;
		    public static SpriteSheetStrip borders;
		    public static SpriteSheetStrip[] decor;
		    public static SpriteSheetStrip pipes;
		    public static SpriteSheetStrip vents;

            public static void LoadGraphicsContent(ContentManager content) {

			    plattex = new SpriteSheetStrip(content, sheet, "platformtex");
			    background = new SpriteSheetStrip(content, sheet, "background");
			    tendril = new SpriteSheetStrip(content, sheet, "tendril");
			    borders = new SpriteSheetStrip(content, sheet, "boilerroom", 2, 1);


			    // decorative textures
			    decor = new SpriteSheetStrip[2];

			    decor[0] = new SpriteSheetStrip(content, sheet, "pipes", 5, 5);

			    // The leading null keeps "door" at index 1 and "vent01" at index 15 of this array.
			    string[] decorstrips = {
				    null,
				    "door",
				    "fan00",
				    "fan01",
				    "gap00",
				    "gap01",
				    "gap02",
				    "gap03",
				    "shelf00",
				    "shelf01",
				    "shelf02",
				    "shelf03",
				    "sign00",
				    "sign01",
				    "vent00",
				    "vent01",
			    };  
			    decor[1] = new SpriteSheetStrip(content, sheet, decorstrips);		// misc


			    // pipes 

    			pipes = new SpriteSheetStrip(content, sheet, "pipe", "00", 3);

			    // vent thingys
			    vents = new SpriteSheetStrip(content, sheet, "vent02");
	        }
        }
        public class Boss {
		    public static SpriteSheetStrip furnace;
		    public static SpriteSheetStrip furnace_dial;
		    public static SpriteSheetStrip furnace_hand;
		    public static SpriteSheetStrip spark;
		    public static SpriteSheetStrip flameblob;
		    public static SpriteSheetStrip fire;
		    public static SpriteSheetStrip firehead;
		    public static SpriteSheetStrip valve;

		    /// <summary>
		    /// Reads sheet for every strip, so it must run after the outer loader assigns it.
		    /// </summary>
		    public static void LoadGraphicsContent(ContentManager content) {
			    furnace = new SpriteSheetStrip(content, sheet, "furnace", "00", 13);

                GfxLoad.UpdateProgress();

			    furnace_dial = new SpriteSheetStrip(content, sheet, "dial");
			    furnace_hand = new SpriteSheetStrip(content, sheet, "hand");
			    spark = new SpriteSheetStrip(content, sheet, "spark", 4, 3);
			    flameblob = new SpriteSheetStrip(content, sheet, "flameblob");
			    fire = new SpriteSheetStrip(content, sheet, "fire", 2, 2);
			    firehead = new SpriteSheetStrip(content, sheet, "firehead", 3, 2);
			    valve = new SpriteSheetStrip(content, sheet, "valve", 3, 3);
            }
        }
        public static Texture2D[] minibrick;

        public static void LoadGraphicsContent(ContentManager content) {
            GfxLoad.UpdateProgress();

            // This is assigned before the nested loaders that read it.
            sheet = content.Load<SpriteSheet>("gfx/set4sheet");
	
		    GfxSet4.Map.LoadGraphicsContent(content);
		    GfxSet4.Boss.LoadGraphicsContent(content);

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
            // Sized from the list, so each path fills the slot with the same index.
            minibrick = new Texture2D[textures.Length];
            for (int i = 0; i < minibrick.Length; ++i)
                minibrick[i] = content.Load<Texture2D>(textures[i]);
        }

    }
}
