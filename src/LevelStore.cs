using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Shuggy
{
    static class LevelStore
    {
        // raw data of levels to be preloaded keyed by basename
        private static Hashtable levels = new Hashtable();

        /// <summary>
        /// load all coop and quest levels into memory
        /// </summary>
        public static void LoadLevels()
        {
            List<string> levellist = GetLevelList();

            // load all levels into memory
            for (int i = 0; i < levellist.Count; i++)
            {
                // The file is opened read-only with FileShare.Read, so other readers of the same
                // map can still open it.
                FileStream fileread = new FileStream(levellist[i].Replace('\\', System.IO.Path.DirectorySeparatorChar), FileMode.Open, FileAccess.Read, FileShare.Read);
                BinaryReader binread = new BinaryReader(fileread);

                // The whole file is copied into memory, so later reads never touch the disk.
                long length = fileread.Length;
                byte[] buffer = new byte[length];
                binread.Read(buffer, 0, (int)length);

                binread.Close();
                fileread.Close();

                MemoryStream memstream = new MemoryStream(buffer);

                // key the level by filename
                levels.Add(levellist[i], memstream);

                // update loading progress
                GfxLoad.Smooth = (float)i / (float)levellist.Count;
            }
        }

        /// <summary>
        /// Coop paths come first, then main paths, and each set starts with its named maps.
        /// </summary>
        private static List<string> GetLevelList()
        {
            // all the filenames
            List<string> res = new List<string>();

            // gather coop levels
            res.AddRange(GetLevelSetList("maps\\coop\\", Global.COOP_LEVEL_COUNT, true));

            // gather quest levels 
            res.AddRange(GetLevelSetList("maps\\main\\", Global.QUEST_LEVEL_COUNT, true));

            return res;
        }

        /// <summary>
        /// Named maps come first, then the numbered maps from 0000 to count-1, padded to four
        /// digits.
        /// </summary>
        private static List<string> GetLevelSetList(string basename, int count, bool levelselect)
        {
            List<string> res = new List<string>();

            // non-linear levels added here
            if (levelselect)
            {
                res.Add(basename + "dungeon.map");
                res.Add(basename + "boilerroom.map");
                res.Add(basename + "gallery.map");
                res.Add(basename + "graveyard.map");
                res.Add(basename + "clocktower.map");
            }

            // linear levels
            for (int i = 0; i < count; i++)
                res.Add(basename + i.ToString("0000") + ".map");

            return res;
        }

        public static LevelReader GetLevel(string str)
        {
            // The lookup uses the same path string that LoadLevels stored as the key.
            return new LevelReader((MemoryStream)levels[str]);    
        }
    }
}
