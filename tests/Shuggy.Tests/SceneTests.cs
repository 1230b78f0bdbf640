/*
 * Checks how SceneManager moves scenes on and off its stack, the save round trip, the upsell
 * screen and the leaderboard store. ScriptScene returns whatever result a test sets, once, and
 * counts the calls the manager makes on it, so each test can assert both the stack order and which
 * hand-over calls each scene received. The stack is the manager's non-public LinkedList, read by
 * reflection with its first element as the top. Save and leaderboard files land under the
 * fixture's temporary SaveDir, and every test that changes a global puts it back in a finally
 * block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Xunit;

namespace Shuggy.Tests
{
    /// <summary>
    /// A scene that returns the result it is given once and counts the hand-over calls.
    /// </summary>
    class ScriptScene : GameScene
    {
        /// <summary>
        /// Set by a test before an update; Update returns it once and clears it, so later updates
        /// return null and the scene stays where it is.
        /// </summary>
        public Result next;
        /// <summary>
        /// Counts of InitScene, OverToYou, BackToYou and YoureDone calls respectively.
        /// </summary>
        public int inits, overs, backs, dones;

        public override Result Update() { Result r = next; next = null; return r; }
        public override void InitScene() { inits++; }
        public override Result OverToYou() { overs++; return null; }
        public override Result BackToYou() { backs++; return null; }
        public override void YoureDone() { dones++; }

        /// <summary>
        /// Static wrappers let tests call GameScene's Save, Load and DeleteContainer for a player
        /// slot directly.
        /// </summary>
        public static void SaveNow(int player) { Save(player); }
        public static SaveGame.LoadError LoadNow(int player) { return Load(player); }
        public static void DeleteNow(int player) { DeleteContainer(player); }
    }

    [Collection("Game")]
    public class SceneTests
    {
        readonly GameFixture fixture;

        public SceneTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        internal static GameScene[] Stack(SceneManager manager)
        {
            // Top first: index 0 is the scene the manager updates.
            return GameFixture.Field<LinkedList<GameScene>>(manager, "scenes").ToArray();
        }

        static void Step(SceneManager manager, ScriptScene top, GameScene.Result result)
        {
            // Runs one manager update in which top returns this result.
            top.next = result;
            manager.Update();
        }

        [Fact]
        public void SceneStackFollowsResults()
        {
            ScriptScene a = new ScriptScene(), b = new ScriptScene(), c = new ScriptScene(), d = new ScriptScene(), e = new ScriptScene();
            SceneManager manager = new SceneManager(a, false);
            GameScene.Result.Transition none = GameScene.Result.Transition.None;

            // With true, a stays beneath b; b gets InitScene and OverToYou once each.
            Step(manager, a, new GameScene.Result(b, none, true));
            Assert.Equal(new GameScene[] { b, a }, Stack(manager));
            Assert.Equal(1, b.inits);
            Assert.Equal(1, b.overs);

            // With false, c replaces b, which gets YoureDone, while a stays at the bottom.
            Step(manager, b, new GameScene.Result(c, none, false));
            Assert.Equal(new GameScene[] { c, a }, Stack(manager));
            Assert.Equal(1, b.dones);

            Step(manager, c, new GameScene.Result(d));
            Step(manager, d, new GameScene.Result(e));
            // d and e went on top of c by the default result, so Back with a count of 2 pops e and
            // d and c gets BackToYou.
            Step(manager, e, new GameScene.Result(GameScene.Result.Value.Back, none, 2));
            Assert.Equal(new GameScene[] { c, a }, Stack(manager));
            Assert.Equal(1, c.backs);

            Step(manager, c, new GameScene.Result(d));
            Step(manager, d, new GameScene.Result(e));
            // MainMenu unwinds the same two scenes to c, the one just above the bottom, and c's
            // backs reaches 2.
            Step(manager, e, new GameScene.Result(GameScene.Result.Value.MainMenu));
            Assert.Equal(new GameScene[] { c, a }, Stack(manager));
            Assert.Equal(2, c.backs);

            c.next = new GameScene.Result(GameScene.Result.Value.Quit);
            // Quit empties the stack, Update returns false and the bottom scene a gets YoureDone.
            Assert.False(manager.Update());
            Assert.Empty(Stack(manager));
            Assert.Equal(1, a.dones);
        }

        [Fact]
        public void SaveThenLoadRoundTrips()
        {
            SaveGame old = GameScene.savegame0;
            try
            {
                // The saves below need a storage device; the finally block clears it.
                GameScene.device0 = StorageDevice.EndShowSelector(StorageDevice.BeginShowSelector(PlayerIndex.One, null, null));
                SaveGame save = new SaveGame();
                // Stored as ticks; the load must give back exactly 42 seconds.
                save.MarkLevelDone(true, 8, TimeSpan.FromSeconds(42).Ticks);
                save.MarkTutDone(SaveGame.Tutorial.Zombie);
                GameScene.savegame0 = save;
                ScriptScene.SaveNow(0);
                string file = System.IO.Path.Combine(fixture.SaveDir, "Save0", "savegame.dat");
                Assert.True(File.Exists(file));

                // A fresh global save, so a successful load shows up as a different object holding
                // the old data.
                GameScene.savegame0 = new SaveGame();
                Assert.Equal(SaveGame.LoadError.OK, ScriptScene.LoadNow(0));
                Assert.NotSame(save, GameScene.savegame0);
                Assert.True(GameScene.savegame0.LevelDone(true, 8));
                Assert.Equal(TimeSpan.FromSeconds(42), GameScene.savegame0.LevelTime(true, 8));
                Assert.True(GameScene.savegame0.TutDone(SaveGame.Tutorial.Zombie));

                ScriptScene.DeleteNow(0);
                // Once slot 0 is deleted, a load reports Failed rather than OK.
                Assert.Equal(SaveGame.LoadError.Failed, ScriptScene.LoadNow(0));

                // A save that can't be written (a folder stands in its file's place) fails aloud.
                Directory.CreateDirectory(file);
                Assert.ThrowsAny<Exception>(() => ScriptScene.SaveNow(0));
                // Clears slot 0 again after the failed write.
                ScriptScene.DeleteNow(0);
            }
            finally
            {
                GameScene.device0 = null;
                GameScene.savegame0 = old;
            }
        }

        [Fact]
        public void UpsellReturnsWhereItCameFrom()
        {
            ScriptScene origin = new ScriptScene();
            SceneManager manager = new SceneManager(origin, false);
            // Pushed with true, so origin stays beneath the upsell screen.
            Step(manager, origin, new GameScene.Result(new Upsell(1), GameScene.Result.Transition.None, true));
            Assert.IsType<Upsell>(Stack(manager)[0]);

            // One Escape tap, two updates, closes the upsell and hands back to origin with one
            // BackToYou.
            GameFixture.Tap(Keys.Escape, () => manager.Update());
            Assert.Equal(new GameScene[] { origin }, Stack(manager));
            Assert.Equal(1, origin.backs);
        }

        [Fact]
        public void LeaderboardWriteReadsBack()
        {
            try
            {
                // Trial mode is turned off for this test and set back to true in the finally
                // block.
                Guide.SimulateTrialMode = false;
                // Level 150's quest table; the slower second time leaves the best in place.
                LeaderboardService.SendMyScore(1, TimeSpan.FromMinutes(5), 0, TimeSpan.FromSeconds(12.5), 60 + 150);
                // The 20-second run comes after the 12.5-second one for the same table.
                LeaderboardService.SendMyScore(1, TimeSpan.FromMinutes(6), 0, TimeSpan.FromSeconds(20), 60 + 150);

                LeaderboardService.whichTable = 60 + 150;
                LeaderboardService.whichView = 0;
                LeaderboardService.StartANewRead();
                // Ten rows of rank, name and time.
                string[,] entries = new string[10, 3];
                int highlight;
                Assert.Equal(LeaderboardService.ResultError.ReadOK, LeaderboardService.ShowResults(ref entries, out highlight));
                // Highlight 0: the player's own row is the first one.
                Assert.Equal(0, highlight);
                // 12.5 seconds is shown as minutes, seconds and hundredths, "00:12.50".
                Assert.Equal(new string[] { "1", "Player 1", "00:12.50" }, new string[] { entries[0, 0], entries[0, 1], entries[0, 2] });
                // An empty second name shows that two sends left a single entry.
                Assert.Equal("", entries[1, 1]);
                Assert.True(File.Exists(System.IO.Path.Combine(fixture.SaveDir, "Leaderboards", "boards.dat")));
            }
            finally
            {
                Guide.SimulateTrialMode = true;
                // Releases the reader opened by StartANewRead.
                LeaderboardService.DisposeReader();
            }
        }
    }
}
