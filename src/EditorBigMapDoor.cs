/*
 * Editor-side big map door that stores an area and a star count and shows the area's first door
 * frame. After the base editor data it writes area and then stars, the order BigMapDoor's level
 * constructor reads them.
 */
using System.Collections.Generic;
using System.IO;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Shuggy
{
    class EditorBigMapDoor : EditorObject
    {
        int area;
        public int stars;

        public int Area
        {
            get { return area; }
            // Swaps the preview texture to bigdoors[value * 4], so the editor shows the new door
            // at once.
            set
            {
                shugtex = GfxMain.HexMap.bigdoors[value * 4];
                area = value;
            }
        }

        public EditorBigMapDoor(BinaryReader reader)
            : base(reader)
        {
            // A null reader makes a fresh door with area 0 and 0 stars.
            if (reader != null)
            {
                area = reader.ReadInt32();
                stars = reader.ReadInt32();
            }

            shugtex = GfxMain.HexMap.bigdoors[area * 4];
            origin = new Vector2(shugtex.Width / 2f, 158);
            renderOffset = new Vector2(1, 2);
            size = new Vector2(2);
        }

        public override void Save(BinaryWriter writer, List<EditorObject> objects)
        {
            base.Save(writer, objects);

            writer.Write(area);
            writer.Write(stars);
        }
    }
}
