/*
 * Runs two-player co-op with the game bought, driving whole game frames from a scene each test
 * picks. The constructor saves the trial flag's replacement state, both saves, the play characters
 * and Game1's scene manager, then swaps in fresh saves; Dispose puts them all back after releasing
 * every key. Start plants a new SceneManager in Game1's static field, so fixture.Frames advances
 * that scene stack. Until and Tap advance the game by frames, so they only work after Start or
 * while the game's own manager runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Shuggy.Tests
{
    /// <summary>
    /// Co-op with the game bought (set here, put back to trial afterwards), run in whole game
    /// frames from a scene of the test's choosing.
    /// </summary>
    [Collection("Game")]
    public class CoopTests : IDisposable
    {
        /// <summary>
        /// Game1's private static scene manager, which every game frame updates; Start replaces it
        /// and Dispose restores the one read at construction.
        /// </summary>
        static readonly FieldInfo scenesField = typeof(Game1).GetField("scenesnew", BindingFlags.NonPublic | BindingFlags.Static);
        readonly GameFixture fixture;
        readonly object oldscenes;
        /// <summary>
        /// Read by field initialisers before the constructor body replaces both saves, so Dispose
        /// can restore the earlier ones.
        /// </summary>
        readonly SaveGame old0 = GameScene.savegame0, old1 = GameScene.savegame1;
        readonly int[] oldchars = Global.playchars;
        SceneManager manager;

        public CoopTests(GameFixture fixture)
        {
            this.fixture = fixture;
            // The loading screen stores the co-op level list.
            Until(() => Level_CoOpMap.LevelList != null);
            oldscenes = scenesField.GetValue(null);
            // Dispose always sets trial mode back to true, whatever it was before the test.
            Guide.SimulateTrialMode = false;
            GameScene.savegame0 = new SaveGame();
            // Only player 1's save gets the co-op opening tutorial marked, so its card does not
            // stop play.
            GameScene.savegame0.MarkTutDone(SaveGame.Tutorial.CoOpInitial);
            GameScene.savegame1 = new SaveGame();
        }

        public void Dispose()
        {
            // Keys are released first so none stays held into the next test.
            GameFixture.Hold();
            Guide.SimulateTrialMode = true;
            Global.twoplayer = false;
            GameScene.savegame0 = old0;
            GameScene.savegame1 = old1;
            Global.playchars = oldchars;
            scenesField.SetValue(null, oldscenes);
        }

        void Start(GameScene scene)
        {
            manager = new SceneManager(scene, false);
            // From here fixture.Frames updates this manager instead of the game's own.
            scenesField.SetValue(null, manager);
        }

        GameScene Top { get { return GameFixture.Top(manager); } }

        /// <summary>
        /// Checks done before each frame, so a condition already true costs no frames; if it is
        /// still false after the limit (600 by default), the assert fails the test.
        /// </summary>
        void Until(Func<bool> done, int frames = 600)
        {
            for (int i = 0; i < frames && !done(); i++)
                fixture.Frames(1);
            Assert.True(done());
        }

        /// <summary>
        /// Three frames down, then three up, so the game sees both the press and the release.
        /// </summary>
        void Tap(Keys key)
        {
            GameFixture.Hold(key);
            fixture.Frames(3);
            GameFixture.Hold();
            fixture.Frames(3);
        }

        [Fact]
        public void BothPlayersPickCharactersAndWinAHubDoorsLevel()
        {
            Global.playchars = new int[] { 0, 1 };
            Start(new MainMenu());
            // Down then Enter on the main menu leads to character select, as the next line
            // asserts.
            Tap(Keys.Down);
            Tap(Keys.Enter);
            Assert.IsType<CharacterSelect>(Top);
            // Player 1 takes character 1; player 2, preset to 0, steps over it to 2.
            Tap(Keys.Right);
            Tap(Keys.Enter);
            Tap(Keys.Right);
            Tap(Keys.Enter);
            Assert.Equal(new int[] { 1, 2 }, Global.playchars);

            Until(() => Top is Level_CoOpMap);
            Level hub = (Level)Top;
            Player walker = GameFixture.Field<List<Player>>(hub, "players")[0];
            List<MapDoor> doors = GameFixture.Field<List<GameObject>>(hub, "objects").OfType<MapDoor>().ToList();
            MapDoor first = doors.Single(d => d.Level == 0), next = doors.Single(d => d.Level == 1);
            Assert.True(first.Open);
            Assert.False(next.Open);
            GameFixture.Hold(Keys.D);
            // D walks player 1 right until its x is within half a unit of the door's; tapping F
            // then enters the door.
            Until(() => walker.Pos.X > first.Pos.X - 0.5f);
            GameFixture.Hold();
            Tap(Keys.F);

            Until(() => Top is Level_CoOp);
            Level level = (Level)Top;
            List<Player> players = GameFixture.Field<List<Player>>(level, "players");
            Assert.Equal(new int[] { 0, 1 }, players.Select(p => p.PlayerNumber));
            // Player 2's starting x, checked later to show it moved on its own key (NumPad6).
            float start2 = players[1].Pos.X;
            fixture.Frames(60);
            Tap(Keys.C);
            // Each walks right on their own keys, over the gems.
            GameFixture.Hold(Keys.D, Keys.NumPad6);
            // The hub back on top means the level ended; up to 900 frames are allowed.
            Until(() => Top == hub, 900);
            GameFixture.Hold();
            Assert.Equal(Level.UpdateAction.Won, level.result);
            Assert.True(players[1].Pos.X > start2 + 10);

            // Both players' saves record co-op level 0 as done, not just player 1's.
            Assert.True(GameScene.savegame0.LevelDone(false, 0));
            Assert.True(GameScene.savegame1.LevelDone(false, 0));
            // The key lands on the counter and opens the next door (not on the trial's chain).
            Until(() => next.Open);
        }

        [Fact]
        public void TheDungeonsAreaDoorOpensWithItsCoopKeys()
        {
            // The hub is built and initialised directly, without a scene manager, just to read its
            // doors.
            Level_CoOpMap hub = new Level_CoOpMap("dungeon", -1);
            hub.InitScene();
            List<GameObject> objects = GameFixture.Field<List<GameObject>>(hub, "objects");
            // Every door's level is marked done in player 1's save.
            foreach (MapDoor door in objects.OfType<MapDoor>())
                GameScene.savegame0.MarkLevelDone(false, door.Level, 1);

            // A second hub is built so its doors are created from the updated save.
            hub = new Level_CoOpMap("dungeon", -1);
            hub.InitScene();
            // The door on the map (the cut-away copies have no reader, so Id -1).
            BigMapDoor next = GameFixture.Field<List<GameObject>>(hub, "objects").OfType<BigMapDoor>().Single(d => d.Id >= 0);
            Assert.True(next.Open);
        }
    }
}
