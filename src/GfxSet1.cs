/*
 * Loads this set's art into static fields that the rest of the game reads. The outer
 * LoadGraphicsContent first loads the set's sprite sheet into the shared sheet field. It then has
 * Map build each of its strips from that sheet, and finally loads fourteen edge and brick textures
 * into minibrick. Map reads sheet, so the outer method has to run first. The MiniBrick enum lists
 * fourteen entries in the same order as those textures, so a value cast to int indexes minibrick.
 */
using SpriteSheetRuntime;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Shuggy {
    class GfxSet1 {
	    public enum MiniBrick {
		    TL,
		    T,
		    TR,
		    BL,
		    B,
		    BR,
		    STEPL0,
		    STEPL1,
		    STEPL2,
		    STEPR0,
		    STEPR1,
		    STEPR2,
		    BRICK,
		    SPACE,
	    };
        /// <summary>
        /// Holds what content.Load returned for gfx/set1sheet; it is null until the outer
        /// LoadGraphicsContent assigns it, and Map's loader reads it for every strip.
        /// </summary>
        public static SpriteSheet sheet;

        public class Map {
		    public static SpriteSheetStrip plattex;
		    public static SpriteSheetStrip background;
		    public static SpriteSheetStrip tendril;
		    public static SpriteSheetStrip borders;
		    public static SpriteSheetStrip bgcog;
            public static SpriteSheetStrip[] decor;
            public static SpriteSheetStrip vents;
            public static SpriteSheetStrip pipes;

            // chuck's level
            public static SpriteSheetStrip bighand;
            public static SpriteSheetStrip bighandflash;
            public static SpriteSheetStrip smallhand;
            public static SpriteSheetStrip smallhandflash;

            public static SpriteSheetStrip bomb;
            public static SpriteSheetStrip robot;
            public static SpriteSheetStrip chuck;

            public static SpriteSheetStrip chuckbits;
            public static SpriteSheetStrip chuckcogs;

            /// <summary>
            /// Builds every Map strip from the shared sheet, so it must run after sheet is
            /// assigned; calling it again assigns new strip objects to the same fields.
            /// </summary>
            public static void LoadGraphicsContent(ContentManager content) {
			    plattex = new SpriteSheetStrip(content, sheet, "platformtex");
			    background = new SpriteSheetStrip(content, sheet, "brickdark");
			    tendril = new SpriteSheetStrip(content, sheet, "tendril");
			    borders = new SpriteSheetStrip(content, sheet, "clocktower", 2, 1);
			    bgcog = new SpriteSheetStrip(content, sheet, "bgcog");


			    // decorative textures
			    decor = new SpriteSheetStrip[6];
                // The run of nulls keeps "hangwire" at index 30 of this array, after "cage" at
                // index 14.
                string[] strips = {
				    "clockface",
				    "bar",
				    "wiremast",
				    "wire",
				    "grunge00",
				    "grunge01",
				    "raven00",
				    "raven01",
				    "fence",
				    "crack00",
				    "crack01",
				    "crack02",
				    "cog00",
				    "cog01",
				    "cage",
				    null, null, null, null, null, null, null, null, null, null, null, null, null, null, null,
				    "hangwire",
			    };  
			    decor[0] = new SpriteSheetStrip(content, sheet, strips);		// misc
			    decor[1] = new SpriteSheetStrip(content, sheet, "hooks", 3, 1);
			    decor[2] = new SpriteSheetStrip(content, sheet, "signs", 2, 2);
			    decor[3] = new SpriteSheetStrip(content, sheet, "brackets", 2, 2);
			    decor[4] = new SpriteSheetStrip(content, sheet, "bigboards", 2, 1);
			    decor[5] = new SpriteSheetStrip(content, sheet, "smallboards", 2, 2);

			    // vent thingys
                string[] ventStrips = { "vent00", "vent01" };
			    vents = new SpriteSheetStrip(content, sheet, ventStrips);

			    // pipes
                string[] pipeStrips = { "pipe00", "pipe01", "pipe02" };
			    pipes = new SpriteSheetStrip(content, sheet, pipeStrips);

			    bighand = new SpriteSheetStrip(content, sheet, "bighand");
			    smallhand = new SpriteSheetStrip(content, sheet, "smallhand");
			    bighandflash = new SpriteSheetStrip(content, sheet, "bighandflash");
			    smallhandflash = new SpriteSheetStrip(content, sheet, "smallhandflash");

			    bomb = new SpriteSheetStrip(content, sheet, "bomb", 2, 2);
			    robot = new SpriteSheetStrip(content, sheet, "robot", 5, 5);
			    chuck = new SpriteSheetStrip(content, sheet, "chuck", 4, 6);

			    chuckbits = new SpriteSheetStrip(content, sheet, "chuckbits", 4, 4);
			    string[] chuckCogStrips = { "chuckcog0", "chuckcog1" };
			    chuckcogs = new SpriteSheetStrip(content, sheet, chuckCogStrips);

	        }
        }
        public static Texture2D[] minibrick;

        public static void LoadGraphicsContent(ContentManager content) {
            GfxLoad.UpdateProgress();

            // This must come before Map.LoadGraphicsContent, which reads sheet for each strip it
            // builds.
            sheet = content.Load<SpriteSheet>("gfx/set1sheet");

		    GfxSet1.Map.LoadGraphicsContent(content);

            // staircase edges (contains space at end)
            string[] textures = {
							    "gfx/map/set1/edgetl",
							    "gfx/map/set1/edget",
							    "gfx/map/set1/edgetr",
							    "gfx/map/set1/edgebl",
							    "gfx/map/set1/edgeb",
							    "gfx/map/set1/edgebr",
							    "gfx/map/set1/edgelstep0",
							    "gfx/map/set1/edgelstep1",
							    "gfx/map/set1/edgelstep2",
							    "gfx/map/set1/edgerstep0",
							    "gfx/map/set1/edgerstep1",
							    "gfx/map/set1/edgerstep2",
							    "gfx/map/set0/minibrick",
							    "gfx/map/set0/minispace",};
            // The array is sized from the list, so each path fills the slot of the same index; a
            // path added here also needs a MiniBrick entry in the same position to keep the
            // indexes aligned.
            minibrick = new Texture2D[textures.Length];
		    for (int i = 0; i < minibrick.Length; ++i)
			    minibrick[i] = content.Load<Texture2D>(textures[i]);

        }
    }
}
