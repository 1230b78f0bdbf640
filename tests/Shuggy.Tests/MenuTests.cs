/*
 * Drives the real scene stack through the pause menu and the settings screens by faking keys,
 * relying on the shared GameFixture for a loaded game and a temporary save folder. Each step sets
 * the held keys, refreshes Input and then updates a SceneManager, so menu choices travel the same
 * input path a player's keys do. Both tests swap the global save for one with every tip already
 * seen and put the old one back in a finally block, because other classes in the same collection
 * read that global.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Xunit;

namespace Shuggy.Tests
{
    /// <summary>
    /// The pause menu over a level and the help and options screens, driven by keys as a player
    /// drives them.
    /// </summary>
    [Collection("Game")]
    public class MenuTests
    {
        /// <summary>
        /// Kept for its SaveDir, where the file written on leaving the settings screen is looked
        /// for.
        /// </summary>
        readonly GameFixture fixture;

        public MenuTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        static Player Player(Level level)
        {
            // The first entry of the level's non-public players list, read by reflection.
            return GameFixture.Field<List<Player>>(level, "players")[0];
        }

        static void Run(SceneManager manager, int frames, params Keys[] held)
        {
            // The keys are held once for all frames and released after, so the next call starts
            // with no key down.
            GameFixture.Hold(held);
            for (int i = 0; i < frames; i++)
            {
                Input.Update();
                manager.Update();
            }
            GameFixture.Hold();
        }

        static void Press(SceneManager manager, params Keys[] keys)
        {
            foreach (Keys key in keys)
            {
                // Each key costs two manager updates, one held and one released, so the scenes see
                // the keys as separate presses in the order given.
                GameFixture.Tap(key, () => manager.Update());
            }
        }

        // Every tip seen, so no tip box holds up a level.
        static void NewSave()
        {
            // Replaces the shared global save; callers keep the old one and restore it themselves.
            GameScene.savegame0 = new SaveGame();
            foreach (SaveGame.Tutorial tip in Enum.GetValues(typeof(SaveGame.Tutorial)))
                GameScene.savegame0.MarkTutDone(tip);
        }

        [Fact]
        public void PauseMenuResumesRestartsTheLevelAndGoesBackToTheMainMenu()
        {
            // The global save is swapped below; the finally block restores this one even when an
            // assert fails.
            SaveGame old = GameScene.savegame0;
            try
            {
                // As LoadingScreen does; area 0 open: no opening comic.
                Level_QuestMap.StoreLevelList();
                NewSave();
                GameScene.savegame0.MarkAreaOpen(0);
                ScriptScene title = new ScriptScene(), menu = new ScriptScene();
                SceneManager manager = new SceneManager(title, false);
                title.next = new GameScene.Result(menu);
                // This first update hands over from title to menu, so the menu sits above the
                // title and later the hub above the menu.
                manager.Update();
                menu.next = new GameScene.Result(new Level_QuestMap("dungeon", -1));
                // Forty frames let the hub take over and settle before the walk.
                Run(manager, 40);

                // Walk right to the first door and go in.
                Level_QuestMap hub = (Level_QuestMap)GameFixture.Top(manager);
                FieldInfo door = typeof(Level_Map).GetField("activedoor", BindingFlags.NonPublic | BindingFlags.Instance);
                // The walk stops once the hub's activedoor field is set, or after 600 frames.
                for (int i = 0; i < 600 && door.GetValue(hub) == null; i++)
                    Run(manager, 1, Keys.D);
                Press(manager, Keys.Enter);
                Run(manager, 1);
                // The extra update above lets the level become the top scene.
                Level level = (Level)GameFixture.Top(manager);
                // Kept to compare with the rebuilt level's start after the restart.
                Vector2 start = Player(level).Pos;
                Run(manager, 40);
                // Space gets past the level's opening before walking.
                Press(manager, Keys.Space);
                Run(manager, 60);
                Run(manager, 30, Keys.D);
                Assert.NotEqual(start, Player(level).Pos);

                // Escape pauses the level and its sounds; Escape again carries on from there.
                Press(manager, Keys.Escape);
                Assert.True(Global.soundman.paused);
                Vector2 moved = Player(level).Pos;
                // While paused, 30 frames of D must leave the position exactly as it was.
                Run(manager, 30, Keys.D);
                Assert.Equal(moved, Player(level).Pos);
                Press(manager, Keys.Escape);
                Assert.False(Global.soundman.paused);
                // Resuming keeps the same level object on top rather than building a new one.
                Assert.Same(level, GameFixture.Top(manager));

                // Restart level, "sure?" starts on No: Up to Yes. The hub builds the level anew.
                Press(manager, Keys.Escape, Keys.Down, Keys.Enter, Keys.Up, Keys.Enter);
                // Waits, for at most 600 frames, until a different scene is on top.
                for (int i = 0; i < 600 && GameFixture.Top(manager) == level; i++)
                    Run(manager, 1);
                Level again = (Level)GameFixture.Top(manager);
                Assert.NotSame(level, again);
                Assert.Equal(level.levelnumber, again.levelnumber);
                // The player of the rebuilt level stands where the first one started.
                Assert.Equal(start, Player(again).Pos);

                // Back to menu, then Yes.
                Run(manager, 40);
                // Four Downs reach the back-to-menu entry, Enter asks "sure?", Up picks Yes.
                Press(manager, Keys.Escape, Keys.Down, Keys.Down, Keys.Down, Keys.Down, Keys.Enter, Keys.Up, Keys.Enter);
                Assert.Same(menu, GameFixture.Top(manager));
                // The level and hub are unwound down to the menu, which gets exactly one
                // BackToYou.
                Assert.Equal(1, menu.backs);
            }
            finally
            {
                GameScene.savegame0 = old;
            }
        }

        [Fact]
        public void VolumeReachesSoundManAndARedefinedKeyMovesThePlayer()
        {
            SaveGame old = GameScene.savegame0;
            try
            {
                NewSave();
                // Leaving the settings writes a save only when this device is set; the finally
                // block clears it.
                GameScene.device0 = StorageDevice.EndShowSelector(StorageDevice.BeginShowSelector(PlayerIndex.One, null, null));
                // HelpOptions is the root, so the Escapes below land back on it.
                SceneManager manager = new SceneManager(new HelpOptions(), false);

                // Settings, music row; holding Right steps two a frame, heard at once.
                Press(manager, Keys.Down, Keys.Enter, Keys.Down);
                int vol = GameScene.savegame0.MusicVol;
                Run(manager, 10, Keys.Right);
                // Ten frames at two steps each: 20 above the starting value.
                Assert.Equal(vol + 20, GameScene.savegame0.MusicVol);
                // The music instance volume is MusicVol scaled by 255, compared to three decimals;
                // a MusicVol of 200 gives about 0.784.
                Assert.Equal(GameScene.savegame0.MusicVol / 255f, Global.soundman.Music.instance.Volume, 3);
                // Leaving saves, as there is a save device.
                Press(manager, Keys.Escape);
                Assert.True(File.Exists(System.IO.Path.Combine(fixture.SaveDir, "Save0", "savegame.dat")));

                // Controls: highlight Action, Down to Up, Right to Right, Enter to define it as L.
                Press(manager, Keys.Down, Keys.Enter, Keys.Enter, Keys.Down, Keys.Right, Keys.Enter, Keys.L, Keys.Escape, Keys.Escape);
                // The two Escapes leave the controls and settings screens and return to
                // HelpOptions.
                Assert.IsType<HelpOptions>(GameFixture.Top(manager));

                Level level = new Level_Normal(8, null);
                // A fresh level on its own manager, so the new key map is tested inside a level.
                level.InitScene();
                manager = new SceneManager(level, false);
                Run(manager, 40);
                Press(manager, Keys.Space);
                Run(manager, 60);
                float x = Player(level).Pos.X;
                Run(manager, 30, Keys.L);
                // Right now maps to L, so holding L must move the player more than one unit right.
                Assert.True(Player(level).Pos.X > x + 1);
            }
            finally
            {
                // The key map is global and other tests walk with D, so slot 0 of Right is put
                // back.
                Input.SetMappedKey(Input.GameKey.Right, 0, Keys.D);
                // Removes save container 0 written when leaving the settings.
                ScriptScene.DeleteNow(0);
                GameScene.device0 = null;
                GameScene.savegame0 = old;
            }
        }
    }
}
