using System.IO;

namespace Shuggy
{
    /// <summary>
    /// Reads a level file. LevelStore hands out the same stored stream for every read, so each
    /// reader works on its own copy: every read starts at the file's start, and closing the
    /// reader leaves the stored copy intact.
    /// </summary>
    class LevelReader : BinaryReader
    {
        public LevelReader(MemoryStream stream)
            : base(new MemoryStream(stream.ToArray()))
        {
        }

        /// <summary>
        /// Shares the editor's stream, so its position moves on with what is read here.
        /// </summary>
        public LevelReader(BinaryReader reader)
            : base(reader.BaseStream)
        {
        }
    }

    /// <summary>
    /// State shared by every object of one level.
    /// </summary>
    class LevelData
    {
        // Frame within the current time-slip loop; Level sets -1 before the first update.
        public int gameFrame;
        public bool timeslipping;
    }
}
