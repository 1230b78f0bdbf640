using Microsoft.Xna.Framework.Content;

namespace Shuggy
{
    // SKELETON: declarations only, to be written for real.
    class LoadingScreen : GameScene
    {
        public static void LoadGraphicsContent(ContentManager content) { }
    }

    class Upsell : GameScene
    {
        public Upsell(int which) { }
    }

    class HexMap : GameScene
    {
        public const int LEVELS_NEEDED = 9;

        public class PlayInfo
        {
            public int lives = 1;
            public int time;
        }

        public HexMap(int gridsize, PlayInfo[] info, bool recapture) { }
    }

    class NetworkErrorMenu : DemoScene
    {
        public NetworkErrorMenu(MultiplayerService.MP_NetworkError error) { }
    }

    class LeaderboardErrorMenu : DemoScene
    {
        public LeaderboardErrorMenu(GameScene.Result.Value onexit, bool ethernetDisconnect) { }
    }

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

        public static int whichTable;
        public static int whichView;
        public static bool WritesPending { get { return false; } }
        public static void StartANewRead() { }
        public static void StartANewRead(int pagedirection) { }
        public static void DisposeReader() { }
        public static ResultError ShowResults(ref string[,] entries, out int highlight) { highlight = -1; return ResultError.NoRankings; }
        public static void SendMyScore(int player, int wins, int losses) { }
        public static void SendMyScore(int player, System.TimeSpan total, int start, System.TimeSpan leveltime, int leveltable) { }
    }
}
