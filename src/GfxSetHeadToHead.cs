/*
 * Loads art from gfx/headtoheadsheet into static fields. The outer LoadGraphicsContent fills the
 * shared sheet, has Map build its strips from it, and then loads the four winner and electrocute
 * strips. Map reads sheet, so it depends on that first step.
 */
using SpriteSheetRuntime;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Shuggy {
    class GfxSetHeadToHead {
        /// <summary>
        /// Null until the outer LoadGraphicsContent runs; Map's loader depends on it.
        /// </summary>
        public static SpriteSheet sheet;

        public class Map {
		    public static SpriteSheetStrip plattex;
		    public static SpriteSheetStrip background;
		    public static SpriteSheetStrip tendril;
		    public static SpriteSheetStrip borders;
		    public static SpriteSheetStrip[] decor;
		    public static SpriteSheetStrip vents;

            /// <summary>
            /// Reads sheet for every strip, so it must run after the outer loader assigns it.
            /// </summary>
            public static void LoadGraphicsContent(ContentManager content) {

			    plattex = new SpriteSheetStrip(content, sheet, "platformtex");

                GfxLoad.UpdateProgress();

			    background = new SpriteSheetStrip(content, sheet, "background");
			    tendril = new SpriteSheetStrip(content, sheet, "tendril");
			    borders = new SpriteSheetStrip(content, sheet, "headtohead", 2, 1);


			    // decorative textures
			    decor = new SpriteSheetStrip[1];
                // outlet02 and outlet03 are in the decor list, while outlet00 and outlet01 build
                // vents below.
                string[] strips = { 
                    "banner00", "banner01", "outlet02", "outlet03", 
                    "rip00", "rip01", "rip02", "splat00", "splat01", "splat02"
                };  
			    decor[0] = new SpriteSheetStrip(content, sheet, strips);

			    // vent thingys
                string[] ventStrips = { "outlet00", "outlet01" };  
			    vents = new SpriteSheetStrip(content, sheet, ventStrips);
	        }
        }
        public static SpriteSheetStrip winner_back;
        public static SpriteSheetStrip winner_num;
        public static SpriteSheetStrip winner_head;
        public static SpriteSheetStrip electrocute;

        public static void LoadGraphicsContent(ContentManager content) {
            GfxLoad.UpdateProgress();

            // This is assigned before Map.LoadGraphicsContent, which reads it.
            sheet = content.Load<SpriteSheet>("gfx/headtoheadsheet");
	
		    GfxSetHeadToHead.Map.LoadGraphicsContent(content);

            // head to head
		    winner_back = new SpriteSheetStrip(content, sheet, "winner_back", 2, 3);
		    winner_num = new SpriteSheetStrip(content,  sheet, "winner_num", 1, 2);
		    winner_head = new SpriteSheetStrip(content,  sheet, "winner_head", 2, 3);
		    electrocute = new SpriteSheetStrip(content,  sheet, "electrocute", 3, 3);

        }
    }
}
