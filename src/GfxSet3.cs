/*
 * Loads this set's art into static fields. The outer LoadGraphicsContent fills the shared sheet
 * from gfx/set3sheet, then Map and Boss build their strips from it, and then it loads the moon,
 * three zombie strips and spawnsoil. It loads no minibrick textures. Two boss strips come from
 * their own content paths instead of the sheet.
 */
using SpriteSheetRuntime;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Shuggy {
    class GfxSet3 {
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

        public static SpriteSheet sheet;

        public class Map {
		    public static SpriteSheetStrip plattex;
		    public static SpriteSheetStrip background;
		    public static SpriteSheetStrip tendril;
		    public static SpriteSheetStrip borders;
		    public static SpriteSheetStrip[] decor;
		    public static SpriteSheetStrip torch;

            public static void LoadGraphicsContent(ContentManager content) {
			    plattex = new SpriteSheetStrip(content, sheet, "platformtex");
			    background = new SpriteSheetStrip(content, sheet, "background");
			    tendril = new SpriteSheetStrip(content, sheet, "tendril");
			    borders = new SpriteSheetStrip(content, sheet, "graveyard", 2, 1);


			    // decorative textures
			    decor = new SpriteSheetStrip[1];
                // Thirty names for the single misc decor strip, kept in list order.
                string[] strips = {
				    "tree00",
				    "bones00",
				    "hand",
				    "grass0",
				    "grass1",
				    "grass2",
				    "grass3",
				    "bones01",
				    "bones02",
				    "bones03",
				    "tree01",
				    "box00",
				    "box01",
				    "box02",
				    "fog00",
				    "fog01",
				    "fog02",
				    "fog03",
				    "fog04",
				    "fog05",
				    "roots00",
				    "roots01",
				    "roots02",
				    "roots03",
				    "roots04",
				    "roots05",
				    "stone00",
				    "stone01",
				    "stone02",
				    "stone03",
			    };  
			    decor[0] = new SpriteSheetStrip(content, sheet, strips);		// misc

			    torch = new SpriteSheetStrip(content, sheet, "torch", "00", 5);
	        }
        }
        public class Boss {
		    public static SpriteSheetStrip digger;
		    public static SpriteSheetStrip cross;
		    public static SpriteSheetStrip crossglow;
		    public static SpriteSheetStrip ghostparticles;

            /// <summary>
            /// Reads the shared sheet for digger and cross, so it has to run after the outer loader
            /// assigns it.
            /// </summary>
            public static void LoadGraphicsContent(ContentManager content) {
                digger = new SpriteSheetStrip(content, sheet, "digger", 6, 6);

                GfxLoad.UpdateProgress();

                cross = new SpriteSheetStrip(content, sheet, "cross", 2, 1);
			    // These two take a content path and no sheet, so they load apart from set3sheet.
			    crossglow = new SpriteSheetStrip(content, "gfx/bosses/graveyard/crossglow", 2, 2);
			    ghostparticles = new SpriteSheetStrip(content, "gfx/bosses/graveyard/ghostparticles", 3, 2);

            }
        }
        public static SpriteSheetStrip moon;
        /// <summary>
        /// The array is created with three slots when declared, so the loader only fills them;
        /// indexes 0 to 2 hold zombie1 to zombie3.
        /// </summary>
        public static SpriteSheetStrip[] zombies = new SpriteSheetStrip[3];
        public static SpriteSheetStrip spawnsoil;


        public static void LoadGraphicsContent(ContentManager content) {
            GfxLoad.UpdateProgress();

			// This must come before the Map and Boss loaders, which read sheet.
			sheet = content.Load<SpriteSheet>("gfx/set3sheet");
	
			GfxSet3.Map.LoadGraphicsContent(content);
			GfxSet3.Boss.LoadGraphicsContent(content);

			moon = new SpriteSheetStrip(content, sheet, "moon");
			zombies[0] = new SpriteSheetStrip(content, sheet, "zombie1", 6, 5);

            GfxLoad.UpdateProgress();

			zombies[1] = new SpriteSheetStrip(content, sheet, "zombie2", 6, 5);
			zombies[2] = new SpriteSheetStrip(content, sheet, "zombie3", 6, 5);

			spawnsoil = new SpriteSheetStrip(content, sheet, "spawnsoil");
        }
    }
}
