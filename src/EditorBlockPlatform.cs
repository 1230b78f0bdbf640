/*
 * Editor block platform that loads through the base reader, takes the same 4x4 size as the game's
 * BlockPlatform, and saves only the base object data.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.IO;

namespace Shuggy
{
    class EditorBlockPlatform : EditorObject
    {
        public EditorBlockPlatform(BinaryReader reader)
            : base(reader)
        {
            size.X = 4.0f;
            size.Y = 4.0f;

            this.shugtex = GfxMain.Objects.blockplatform[0];
        }

        public override void Save(System.IO.BinaryWriter writer, List<EditorObject> objects)
        {
            base.Save(writer, objects);
        }
    }
}
