// Working replacement for the XNA SpriteSheet sample runtime: a texture and a name-to-rectangle table.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SpriteSheetRuntime
{
    public class SpriteSheet
    {
        Texture2D texture;
        Dictionary<string, Rectangle> rects;

        internal SpriteSheet(Texture2D texture, Dictionary<string, Rectangle> rects)
        {
            this.texture = texture;
            this.rects = rects;
        }

        public Texture2D Texture
        {
            get { return texture; }
        }

        // An unknown name throws KeyNotFoundException.
        public Rectangle SourceRectangle(string name)
        {
            return rects[name];
        }
    }

    // Payload: nested Texture2D object, Int32 count, count x (String name, Int32 x, y, width, height).
    public class SpriteSheetReader : ContentTypeReader<SpriteSheet>
    {
        protected override SpriteSheet Read(ContentReader input, SpriteSheet existingInstance)
        {
            Texture2D texture = input.ReadObject<Texture2D>();
            int count = input.ReadInt32();
            Dictionary<string, Rectangle> rects = new Dictionary<string, Rectangle>(count);
            for (int i = 0; i < count; i++)
            {
                string name = input.ReadString();
                rects[name] = new Rectangle(input.ReadInt32(), input.ReadInt32(), input.ReadInt32(), input.ReadInt32());
            }
            return new SpriteSheet(texture, rects);
        }
    }
}
