using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Shuggy.Tests
{
    /// <summary>
    /// The trial quest: the dungeon hub and its levels as the program joins them, and the rules
    /// they rest on.
    /// </summary>
    [Collection("Game")]
    public class QuestTests
    {
        public QuestTests(GameFixture fixture)
        {
            if (Level_QuestMap.LevelList == null)
            {
                Level_QuestMap.StoreLevelList();
                Level_Regular.LoadContent();
            }
        }

        static SceneManager Start(GameScene scene)
        {
            ScriptScene root = new ScriptScene();
            SceneManager manager = new SceneManager(root, false);
            root.next = new GameScene.Result(scene);
            Run(manager, 1);
            return manager;
        }

        // Frames as Game1 runs them with these keys held; every 8th is drawn too.
        static void Run(SceneManager manager, int frames, params Keys[] keys)
        {
            for (int i = 0; i < frames; i++)
            {
                GameFixture.Hold(keys);
                Input.Update();
                manager.Update();
                if (Global.keywon != null)
                    Global.keywon.Update();
                if (i % 8 == 0)
                    manager.Draw();
            }
        }

        // Holds D until the player passes x, then lets it slide to a stop.
        static void WalkRight(SceneManager manager, float x)
        {
            Player player = GameFixture.Field<List<Player>>(GameFixture.Top(manager), "players")[0];
            while (player.Pos.X < x)
                Run(manager, 1, Keys.D);
            Run(manager, 40);
        }

        // Past the intro plate, then along the floor over the gems.
        static void PlayAcross(SceneManager manager)
        {
            Run(manager, 25);
            Run(manager, 2, Keys.Space);
            Run(manager, 20);
            Run(manager, 150, Keys.D);
        }

        [Fact]
        public void WinningTheOpenDoorsLevelOpensTheNext()
        {
            SaveGame old = GameScene.savegame0;
            try
            {
                GameScene.savegame0 = new SaveGame();
                // No opening comics and no cards.
                GameScene.savegame0.MarkAreaOpen(0);
                GameScene.savegame0.MarkTutDone(SaveGame.Tutorial.Initial);
                GameScene.savegame0.MarkTutDone(SaveGame.Tutorial.Rotate);
                SceneManager manager = Start(new Level_QuestMap("dungeon", -1));
                GameScene hub = GameFixture.Top(manager);

                WalkRight(manager, 7.6f);
                Run(manager, 2, Keys.Enter);
                Run(manager, 40);
                Level_Normal level = Assert.IsType<Level_Normal>(GameFixture.Top(manager));
                Assert.Equal(8, level.levelnumber);

                PlayAcross(manager);
                for (int i = 0; i < 600 && GameFixture.Top(manager) != hub; i++)
                    Run(manager, 1);
                Assert.Same(hub, GameFixture.Top(manager));
                Assert.True(GameScene.savegame0.LevelDone(true, 8));
                Assert.True(GameScene.savegame0.LevelTime(true, 8) < SaveGame.defaulttime);

                // The key flies to the counter; then the doors are checked again.
                Run(manager, 150);
                MapDoor[] doors = GameFixture.Field<List<GameObject>>(hub, "objects").OfType<MapDoor>().ToArray();
                MapDoor next = doors.First(d => d.Level == 76), shut = doors.First(d => d.Level == 52);
                Assert.True(next.Open);
                Assert.True(GameFixture.Field<bool>(next, "guidearrow"));
                Assert.False(shut.Open);

                // Enter at a door that is not open yet does nothing.
                WalkRight(manager, 13.3f);
                Assert.True(shut.Hit(GameFixture.Field<List<Player>>(hub, "players")[0]));
                Run(manager, 2, Keys.Enter);
                Run(manager, 40);
                Assert.Same(hub, GameFixture.Top(manager));
            }
            finally
            {
                GameScene.savegame0 = old;
                Global.keywon = null;
                GameFixture.Hold();
            }
        }

        // A map door record after its type word: header, level, one connection, -1 (always open).
        static LevelReader DoorRecord(int level)
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms);
            w.Write(0f);
            w.Write(0f);
            w.Write(1f);
            w.Write((int)Direction.Up);
            w.Write(level);
            w.Write(1);
            w.Write(-1);
            return new LevelReader(ms);
        }

        [Fact]
        public void TrialDoorsOpenOneAtATimeInChainOrder()
        {
            SaveGame save = new SaveGame();
            int[] chain = MapDoor.QUEST_TRIAL_LEVS;
            // 99 is always open in the full game, never in the trial.
            MapDoor[] doors = chain.Append(99).Select(n => new MapDoor(DoorRecord(n), save, save, new LevelData())).ToArray();
            for (int done = 0; done <= chain.Length; done++)
            {
                foreach (MapDoor door in doors)
                    door.CheckDoorOpen();
                Assert.Equal(doors.Select((d, i) => i <= done && i < chain.Length), doors.Select(d => d.Open));
                int area, next;
                MapDoor.NextLevel(save, true, out area, out next);
                Assert.Equal(done < chain.Length ? chain[done] : -1, next);
                if (done < chain.Length)
                    save.MarkLevelDone(true, chain[done], 1);
            }
        }

        [Fact]
        public void CagedGemHoldsTheWinUntilItsCageBreaks()
        {
            // Level 52 with a caged gem (tile 55) at 30,20 of its 64-wide map, which follows the
            // version word, the Info chunk and the map size (38 bytes).
            Hashtable store = (Hashtable)typeof(LevelStore).GetField("levels", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            const string name = @"maps\main\0052.map";
            MemoryStream stored = (MemoryStream)store[name];
            byte[] bytes = stored.ToArray();
            BitConverter.TryWriteBytes(new Span<byte>(bytes, 38 + (20 * 64 + 30) * 2, 2), (ushort)TilesInfo.CAGED_GEM);
            store[name] = new MemoryStream(bytes);
            try
            {
                Level_Normal level = new Level_Normal(52, null);
                SceneManager manager = Start(level);
                PlayAcross(manager);
                Assert.DoesNotContain(GameFixture.Field<List<GameObject>>(level, "objects").OfType<Gem>(), g => !g.CollectedAtSomePoint);
                Assert.Equal("Normal", GameFixture.Field<object>(level, "state").ToString());

                // A Shmoo breaks the cage.
                Vector2 cage;
                Assert.True(level.map.ShmooHit(new Vector2(30, 20), Vector2.One, out cage));
                Run(manager, 2);
                Assert.Equal("Won", GameFixture.Field<object>(level, "state").ToString());
            }
            finally
            {
                store[name] = stored;
                GameFixture.Hold();
            }
        }

        [Fact]
        public void FriendsScriptRunsOnAfterTheWinTakesShuggyAway()
        {
            // The friend looks Shuggy up by id every update; a won level has taken him off the list.
            Level_Normal level = new Level_Normal(30, null);
            SceneManager manager = Start(level);
            Run(manager, 25);
            Run(manager, 2, Keys.Space);
            for (int i = 0; i < 600 && GameFixture.Field<object>(level, "state").ToString() != "Won"; i++)
                Run(manager, 1, Keys.D);
            Assert.Equal("Won", GameFixture.Field<object>(level, "state").ToString());
        }

        [Fact]
        public void SlowerWinKeepsTheBestTime()
        {
            SaveGame save = new SaveGame();
            save.MarkLevelDone(true, 76, TimeSpan.FromSeconds(40).Ticks);
            save.MarkLevelDone(true, 76, TimeSpan.FromSeconds(50).Ticks);
            Assert.Equal(TimeSpan.FromSeconds(40), save.LevelTime(true, 76));
        }
    }
}
