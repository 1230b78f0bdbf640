/*
 * Holds a digpoint texture field; its LoadGraphicsContent loads nothing, so calling it sets no
 * field.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Shuggy {
    class GfxSetEditor {
        public static Texture2D digpoint;

        public static void LoadGraphicsContent(ContentManager content) {
        }
    }
}
