using System.IO;
using Microsoft.Xna.Framework;

namespace Shuggy
{
    /// <summary>
    /// A rectangle in map units, stored as top-left and bottom-right.
    /// </summary>
    struct Rectf
    {
        Vector2 tl;
        Vector2 br;

        public Rectf(Vector2 tl, Vector2 br)
        {
            this.tl = tl;
            this.br = br;
        }

        /// <summary>
        /// Reads the four floats in the order Save writes them: tl.X, tl.Y, br.X, br.Y.
        /// </summary>
        public Rectf(LevelReader reader)
        {
            tl = new Vector2(reader.ReadSingle(), reader.ReadSingle());
            br = new Vector2(reader.ReadSingle(), reader.ReadSingle());
        }

        public void Save(BinaryWriter writer)
        {
            writer.Write(tl.X);
            writer.Write(tl.Y);
            writer.Write(br.X);
            writer.Write(br.Y);
        }

        /// <summary>
        /// True if the two rectangles overlap.
        /// </summary>
        public bool IsIn(Rectf other)
        {
            // Strict comparisons, so rectangles that only share an edge do not count as
            // overlapping.
            return other.tl.X < br.X && other.br.X > tl.X && other.tl.Y < br.Y && other.br.Y > tl.Y;
        }

        public bool IsIn(Vector2 point)
        {
            // Half-open: a point on the top or left edge is inside, one on the bottom or right
            // edge is not.
            return point.X >= tl.X && point.X < br.X && point.Y >= tl.Y && point.Y < br.Y;
        }
    }
}
