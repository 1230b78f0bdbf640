/*
 * Builds a square grid of randomly chosen challenge levels and tracks, for each cell, which player
 * captured it and with what time. Level numbers are drawn without replacement, so no level appears
 * twice in a grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Shuggy
{
    static class MapStore
    {

        /// <summary>
        /// Needs at least size*size challenge levels, otherwise returns null. Size 3 takes 9
        /// distinct levels, each picked at random from those still left.
        /// </summary>
        public static Map CreateRandomMap(SaveGame savegame, int size, LevelInfo[] infos)
        {
            List<int> available = Level_Map.GetChallengeLevels();

            int[,] levels = new int[size, size];

            if (available.Count < size * size)
                return null;

            for (int y = 0; y < size; y++)
                for (int x = 0; x < size; x++)
                {
                    int index = Global.rnd.Next(available.Count);

                    levels[y, x] = available[index];

                    available.RemoveAt(index);
                }

            return new Map(levels);
        }

        /// <summary>
        /// Every grid is indexed [y, x], and captured and besttimes share grid's dimensions.
        /// </summary>
        public class Map
        {
            int[,] grid;
            public int[,] captured;
            public TimeSpan?[,] besttimes;

            

            public int[,] Grid
            {
                get { return grid; }
            }

            /// <summary>
            /// Returns -1 for coordinates outside the grid, so callers can probe neighbours without
            /// their own bounds checks.
            /// </summary>
            public int GetLevel(int x, int y)
            {
                if (x < 0 || y < 0 || x >= grid.GetLength(1) || y >= grid.GetLength(0))
                    return -1;
                else
                    return grid[y, x];
            }

            public Map(int[,] grid)
            {
                this.grid = grid;

                this.captured = new int[grid.GetLength(0), grid.GetLength(1)];
                this.besttimes = new TimeSpan?[grid.GetLength(0), grid.GetLength(1)];

                for (int x = 0; x < grid.GetLength(1); x++)
                    for (int y = 0; y < grid.GetLength(0); y++)
                    {
                        // -1 marks a cell that no player has captured yet.
                        captured[y, x] = -1;
                    }
            }

            /// <summary>
            /// Marks every cell holding levelnum, overwriting any earlier capture and time; a level
            /// that is not in the grid changes nothing.
            /// </summary>
            public void Completed(int levelnum, int player, TimeSpan time)
            {
                for (int x = 0; x < grid.GetLength(1); x++)
                    for (int y = 0; y < grid.GetLength(0); y++)
                    {
                        if (grid[y, x] == levelnum)
                        {
                            captured[y, x] = player;
                            besttimes[y, x] = time;
                        }
                    }
            }
        }
    }
}
