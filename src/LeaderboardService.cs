using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Board = System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, long>>;

namespace Shuggy
{
    /// <summary>
    /// The leaderboards, kept in a local file instead of online. Tables: 0 quest total, 2 co-op
    /// total, 5 + level co-op level, 60 + level quest level (times, lowest first) and 250 ranked
    /// wins (highest first). Each player keeps one entry, his best.
    /// </summary>
    static class LeaderboardService
    {
        public enum ResultError
        {
            ReadOK,
            Retrieving,
            NoRankings,
            YouNotRanked,
            FriendsNotRanked
        }

        const int RANKED_TABLE = 250;
        const string CONTAINER = "Leaderboards";
        const string FILE = "boards.dat";

        public static int whichTable;
        /// <summary>
        /// 0 my score (the page holding player 1), 1 friends, 2 overall. Everyone on a local board
        /// is a friend, so 1 lists the same as 2 once anyone else is on it.
        /// </summary>
        public static int whichView;

        static Board board;
        static int top;
        static bool fresh;

        // Scores are written straight to the file.
        public static bool WritesPending { get { return false; } }

        public static void StartANewRead()
        {
            StartANewRead(0);
        }

        /// <summary>
        /// Reads the current table; a page direction of -1 or +1 moves one page of ten from the
        /// last read instead.
        /// </summary>
        public static void StartANewRead(int pagedirection)
        {
            Dictionary<int, Board> boards = ReadBoards();
            if (!boards.TryGetValue(whichTable, out board))
                board = new Board();
            if (pagedirection == 0)
            {
                top = whichView == 0 ? Math.Max(0, Mine()) / 10 * 10 : 0;
                fresh = true;
            }
            else
                top = Math.Max(0, Math.Min(top + 10 * pagedirection, (board.Count - 1) / 10 * 10));
        }

        public static void DisposeReader()
        {
            board = null;
        }

        /// <summary>
        /// Fills rank, name and score per row. highlight is player 1's row on the first call after
        /// a my-score read, else -1.
        /// </summary>
        public static ResultError ShowResults(ref string[,] entries, out int highlight)
        {
            highlight = -1;
            if (board == null)
                return ResultError.Retrieving;
            for (int i = 0; i < entries.GetLength(0); i++)
            {
                bool used = top + i < board.Count;
                entries[i, 0] = used ? (top + i + 1).ToString() : "";
                entries[i, 1] = used ? board[top + i].Key : "";
                entries[i, 2] = used ? Score(board[top + i].Value) : "";
            }

            int mine = Mine();
            if (board.Count == 0)
                return ResultError.NoRankings;
            if (whichView == 0 && mine < 0)
                return ResultError.YouNotRanked;
            if (whichView == 1 && board.Count == (mine < 0 ? 0 : 1))
                return ResultError.FriendsNotRanked;
            if (fresh && whichView == 0)
                highlight = mine - top;
            fresh = false;
            return ResultError.ReadOK;
        }

        /// <summary>
        /// Ranked match results of a player (1 or 2); the wins rank.
        /// </summary>
        public static void SendMyScore(int player, int wins, int losses)
        {
            Post(player, new int[] { RANKED_TABLE }, new long[] { wins });
        }

        /// <summary>
        /// A player's (1 or 2) total time on table start and level time on table leveltable.
        /// </summary>
        public static void SendMyScore(int player, TimeSpan total, int start, TimeSpan leveltime, int leveltable)
        {
            Post(player, new int[] { start, leveltable }, new long[] { total.Ticks, leveltime.Ticks });
        }

        static string Name(int player)
        {
            return "Player " + player;
        }

        static int Mine()
        {
            return board.FindIndex(e => e.Key == Name(1));
        }

        static string Score(long score)
        {
            if (whichTable == RANKED_TABLE)
                return score.ToString();
            TimeSpan t = new TimeSpan(score);
            return ((int)t.TotalMinutes).ToString("00") + ":" + t.Seconds.ToString("00") + "." + (t.Milliseconds / 10).ToString("00");
        }

        /// <summary>
        /// Trial games post nothing, as on the console.
        /// </summary>
        static void Post(int player, int[] tables, long[] scores)
        {
            if (Global.Trial)
                return;
            Dictionary<int, Board> boards = ReadBoards();
            for (int i = 0; i < tables.Length; i++)
            {
                Board list;
                if (!boards.TryGetValue(tables[i], out list))
                    boards[tables[i]] = list = new Board();
                int sign = tables[i] == RANKED_TABLE ? -1 : 1;
                int old = list.FindIndex(e => e.Key == Name(player));
                if (old >= 0 && sign * list[old].Value <= sign * scores[i])
                    continue;
                if (old >= 0)
                    list.RemoveAt(old);
                list.Add(new KeyValuePair<string, long>(Name(player), scores[i]));
                list.Sort((a, b) => (sign * a.Value).CompareTo(sign * b.Value));
            }

            // Layout: Int32 table count, then per table Int32 id, Int32 entries, entries x (String name, Int64 score).
            using (StorageContainer container = OpenStore())
            using (BinaryWriter writer = new BinaryWriter(container.CreateFile(FILE)))
            {
                writer.Write(boards.Count);
                foreach (KeyValuePair<int, Board> table in boards)
                {
                    writer.Write(table.Key);
                    writer.Write(table.Value.Count);
                    foreach (KeyValuePair<string, long> entry in table.Value)
                    {
                        writer.Write(entry.Key);
                        writer.Write(entry.Value);
                    }
                }
            }
        }

        static Dictionary<int, Board> ReadBoards()
        {
            Dictionary<int, Board> boards = new Dictionary<int, Board>();
            using (StorageContainer container = OpenStore())
            {
                if (!container.FileExists(FILE))
                    return boards;
                using (BinaryReader reader = new BinaryReader(container.OpenFile(FILE, FileMode.Open, FileAccess.Read, FileShare.Read)))
                {
                    for (int t = reader.ReadInt32(); t > 0; t--)
                    {
                        Board list = new Board();
                        boards[reader.ReadInt32()] = list;
                        for (int n = reader.ReadInt32(); n > 0; n--)
                            list.Add(new KeyValuePair<string, long>(reader.ReadString(), reader.ReadInt64()));
                    }
                }
            }
            return boards;
        }

        /// <summary>
        /// The boards sit beside the saves, on the one local device the selector gives at once.
        /// </summary>
        static StorageContainer OpenStore()
        {
            StorageDevice device = StorageDevice.EndShowSelector(StorageDevice.BeginShowSelector(PlayerIndex.One, null, null));
            return GameScene.OpenContainer(device, CONTAINER);
        }
    }
}
