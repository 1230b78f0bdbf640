using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Xunit;

namespace Shuggy.Tests
{
    /// <summary>
    /// The full version, with the licence stand-in set to purchased by each test: saves, area doors,
    /// comics, the four bosses, the credits and the local leaderboard. Levels are played on the
    /// keyboard by a small driver that walks to a point, jumps what blocks it and jumps over
    /// dangers coming at the player.
    /// </summary>
    [Collection("Game")]
    public class FullVersionTests : IDisposable
    {
        // The saving notice's opacity: 1 from Saving.Start, faded by Saving.Update (not run here).
        static readonly FieldInfo notice = typeof(Saving).GetField("alpha", BindingFlags.NonPublic | BindingFlags.Static);
        readonly GameFixture fixture;
        SceneManager manager;
        Level level;
        Player player;
        int jumping, stuck, hopping, hop;
        float lastx;

        public FullVersionTests(GameFixture fixture)
        {
            this.fixture = fixture;
            Guide.SimulateTrialMode = false;
            Global.rnd = new Random(1);
            string save = System.IO.Path.Combine(fixture.SaveDir, "Save0");
            if (Directory.Exists(save))
                Directory.Delete(save, true);
        }

        public void Dispose()
        {
            Guide.SimulateTrialMode = true;
            GameScene.device0 = null;
            GameScene.savegame0 = new SaveGame();
            Global.keywon = null;
            Input.Init();
            GameFixture.Hold();
        }

        GameScene Top { get { return GameFixture.Top(manager); } }
        List<GameObject> Objects { get { return GameFixture.Field<List<GameObject>>(level, "objects"); } }

        void Frame()
        {
            Input.Update();
            manager.Update();
            Global.soundman.Update();
        }

        void Tap(Keys key)
        {
            GameFixture.Tap(key, () => manager.Update());
        }

        // As the game starts: title, storage selector, save, loading screen, main menu.
        void StartUp()
        {
            GameScene.device0 = null;
            manager = new SceneManager(new TitleScreen(), false);
            for (int i = 0; i < 300 && !(Top is MainMenu); i++)
                Frame();
            Assert.IsType<MainMenu>(Top);
        }

        // A save that has seen every tutorial card, so none stops play.
        static void TutorialsSeen()
        {
            foreach (SaveGame.Tutorial t in Enum.GetValues(typeof(SaveGame.Tutorial)))
                GameScene.savegame0.MarkTutDone(t);
        }

        // Pushes the scene over a stand-in main menu; returns that menu.
        ScriptScene Push(GameScene scene)
        {
            ScriptScene root = new ScriptScene(), menu = new ScriptScene();
            manager = new SceneManager(root, false);
            root.next = new GameScene.Result(menu);
            manager.Update();
            menu.next = new GameScene.Result(scene);
            manager.Update();
            if (scene is Level)
            {
                level = (Level)scene;
                player = GameFixture.Field<List<Player>>(level, "players")[0];
            }
            return menu;
        }

        /// <summary>
        /// Holds the keys that take the player's centre to x until done; jumps when blocked (if
        /// safe allows) and over any danger that closes in. False if the player died.
        /// </summary>
        bool Go(float x, Func<bool> done, Func<GameObject, bool> danger = null, int max = 3000, Func<float, float> steer = null, Func<bool> safe = null)
        {
            for (int i = 0; i < max; i++)
            {
                if (done())
                    return true;
                float to = steer == null ? x : steer(x);
                List<Keys> keys = new List<Keys>();
                if (player.Centre.X < to - 0.1f)
                    keys.Add(Keys.D);
                else if (player.Centre.X > to + 0.1f)
                    keys.Add(Keys.A);
                stuck = keys.Count > 0 && player.Pos.X == lastx ? stuck + 1 : 0;
                if (stuck > 3 && Math.Abs(to - player.Centre.X) > 0.6f && jumping == 0 && (safe == null || safe()))
                    jumping = 14;
                foreach (GameObject g in Objects.Where(g => danger != null && danger(g)))
                {
                    float dx = g.Centre.X - player.Centre.X;
                    float gap = Math.Abs(dx) - (g.Size.X + player.Size.X) / 2;
                    if (gap < (player.Vector.X - g.Vector.X) * Math.Sign(dx) * 8 + 0.5f && Math.Abs(g.Centre.Y - player.Centre.Y) < 5 && hopping == 0)
                    {
                        jumping = 14;
                        hopping = 40;
                        hop = Math.Sign(dx);
                    }
                }
                if (hopping > 0)
                {
                    hopping--;
                    keys = new List<Keys> { hop > 0 ? Keys.D : Keys.A };
                }
                if (jumping > 0 && jumping-- > 2)
                    keys.Add(Keys.Space);
                lastx = player.Pos.X;
                GameFixture.Hold(keys.ToArray());
                Frame();
                if (GameFixture.Field<object>(level, "state").ToString() == "Dying")
                    return false;
            }
            return false;
        }

        // Stops with the player's centre at x.
        bool At(float x, Func<float, float> steer = null)
        {
            return Go(x, () => Math.Abs(x - player.Centre.X) < 0.2f && player.Vector.X == 0, null, 3000, steer);
        }

        bool Collect(Func<GameObject, bool> danger = null)
        {
            foreach (Gem gem in Objects.OfType<Gem>().OrderBy(g => g.Pos.X).ToList())
                if (!Go(gem.Centre.X, () => gem.CollectedAtSomePoint, danger))
                    return false;
            return true;
        }

        /// <summary>
        /// A first go at a boss: every other quest level done and every area open, from the area's
        /// hub through the boss door; the level is on top with its plate dismissed.
        /// </summary>
        ScriptScene EnterBoss(string area, int boss)
        {
            StartUp();
            SaveGame save = GameScene.savegame0;
            foreach (int n in Level_QuestMap.LevelList.Where(n => n != boss))
                save.MarkLevelDone(true, n, TimeSpan.FromMinutes(1).Ticks);
            for (int a = 0; a < 5; a++)
                save.MarkAreaOpen(a);
            TutorialsSeen();
            ScriptScene menu = Push(new Level_QuestMap(area, -1));
            MapDoor door = Objects.OfType<MapDoor>().Single(d => d.Level == boss);
            Assert.True(At(door.Centre.X));
            Tap(Keys.Enter);
            for (int i = 0; i < 60; i++)
                Frame();
            Level_Normal bosslevel = Assert.IsType<Level_Normal>(Top);
            Assert.Equal(boss, bosslevel.levelnumber);
            level = bosslevel;
            player = GameFixture.Field<List<Player>>(level, "players")[0];
            Tap(Keys.Space);
            return menu;
        }

        // The comic after a first boss win (or on entering an area), read through to its end.
        void Comic(int n)
        {
            GameFixture.Hold();
            for (int i = 0; i < 600 && !(Top is ComicView); i++)
                Frame();
            ComicView comic = Assert.IsType<ComicView>(Top);
            Assert.Equal(n, GameFixture.Field<int>(comic, "comic"));
            Assert.NotNull(GfxMain.comics[n]);
            Assert.NotEqual("", TextMan.GetString("COMIC" + n + "_0"));
            for (int i = 0; i < 60 && Top == comic; i++)
            {
                Tap(Keys.Enter);
                for (int f = 0; f < 40; f++)
                    Frame();
            }
            Assert.NotSame(comic, Top);
        }

        [Fact]
        public void TitleReadsTheSaveOnTheSelectedDeviceOrStartsAfreshOnACorruptOne()
        {
            GameScene.device0 = StorageDevice.EndShowSelector(StorageDevice.BeginShowSelector(Microsoft.Xna.Framework.PlayerIndex.One, null, null));
            GameScene.savegame0.MarkLevelDone(true, 20, TimeSpan.FromSeconds(9).Ticks);
            GameScene.savegame0.MusicVol = 40;
            Input.SetMappedKey(Input.GameKey.Jump, 0, Keys.J);
            ScriptScene.SaveNow(0);
            GameScene.savegame0 = new SaveGame();
            Input.Init();

            StartUp();
            Assert.NotNull(GameScene.device0);
            Assert.Equal(TimeSpan.FromSeconds(9), GameScene.savegame0.LevelTime(true, 20));
            Assert.Equal(40, (int)GameScene.savegame0.MusicVol);
            Assert.Equal(Keys.J, Input.GetMappedKey(Input.GameKey.Jump, 0));

            // Cut short, the save fails to read and the game starts with a fresh one.
            string file = System.IO.Path.Combine(fixture.SaveDir, "Save0", "savegame.dat");
            File.WriteAllBytes(file, File.ReadAllBytes(file).Take(4000).ToArray());
            StartUp();
            Assert.NotNull(GameScene.device0);
            Assert.False(GameScene.savegame0.LevelDone(true, 20));
            Assert.Equal(128, (int)GameScene.savegame0.MusicVol);
        }

        [Fact]
        public void LeavingSettingsOrControlsSavesWithTheNoticeAndTheNextStartLoadsIt()
        {
            StartUp();
            byte sfx = GameScene.savegame0.SoundVol;
            Push(new SettingsMenu());
            GameFixture.Hold(Keys.Right);
            for (int i = 0; i < 10; i++)
                Frame();
            Assert.Equal(sfx + 20, (int)GameScene.savegame0.SoundVol);
            notice.SetValue(null, 0f);
            Tap(Keys.Escape);
            Assert.Equal(1f, notice.GetValue(null));

            // Controls: select the first key (Action), define it and press K.
            Push(new ControllerMenu());
            Tap(Keys.Enter);
            Tap(Keys.Enter);
            Tap(Keys.K);
            Assert.Equal(Keys.K, Input.GetMappedKey(Input.GameKey.ActionPrimary, 0));
            notice.SetValue(null, 0f);
            Tap(Keys.Escape);
            Tap(Keys.Escape);
            Assert.Equal(1f, notice.GetValue(null));

            GameScene.savegame0 = new SaveGame();
            Input.Init();
            StartUp();
            Assert.Equal(sfx + 20, (int)GameScene.savegame0.SoundVol);
            Assert.Equal(Keys.K, Input.GetMappedKey(Input.GameKey.ActionPrimary, 0));
        }

        [Fact]
        public void AreaDoorOpensWithItsKeysAndLeadsToTheAreaAfterItsFirstComic()
        {
            StartUp();
            TutorialsSeen();
            GameScene.savegame0.MarkAreaOpen(0);
            Push(new Level_QuestMap("dungeon", -1));
            List<int> doors = Objects.OfType<MapDoor>().Select(d => d.Level).ToList();
            // The boiler room opens second, with every dungeon key.
            foreach (int n in doors.Skip(1))
                GameScene.savegame0.MarkLevelDone(true, n, TimeSpan.FromMinutes(1).Ticks);
            Push(new Level_QuestMap("dungeon", -1));
            Assert.False(Objects.OfType<BigMapDoor>().Single(d => d.Area == 4 && !d.CutAway).Open);
            GameScene.savegame0.MarkLevelDone(true, doors[0], TimeSpan.FromMinutes(1).Ticks);
            Push(new Level_QuestMap("dungeon", -1));
            Assert.Equal(Global.AREA_STARS_QUEST[4], GameScene.savegame0.NumComplete());
            BigMapDoor door = Objects.OfType<BigMapDoor>().Single(d => d.Area == 4 && !d.CutAway);
            Assert.True(door.Open);

            Assert.True(At(door.Centre.X));
            Tap(Keys.Enter);
            Comic(2);
            Assert.True(GameScene.savegame0.AreaOpen(4));
            for (int i = 0; i < 40; i++)
                Frame();
            Level_QuestMap hub = Assert.IsType<Level_QuestMap>(Top);
            Assert.Equal(4, ((Map_Regular)hub.map).GfxSet);
        }

        [Fact]
        public void BoilerBurstsOnceItsValvesAreTurnedAndTheWinIsSavedAndPosted()
        {
            EnterBoss("boilerroom", 138);
            Func<GameObject, bool> spark = g => g is Set4Boss_Spark;
            foreach (Valve valve in Objects.OfType<Valve>().ToList())
                Assert.True(Go(valve.Centre.X, () => valve.Turned, spark), "valve at " + valve.Pos.X);
            Set4Boss_Boiler boiler = Objects.OfType<Set4Boss_Boiler>().Single();
            Assert.True(Go(player.Centre.X, () => boiler.Complete(), spark));
            Assert.True(Collect());
            Comic(3);

            TimeSpan best = GameScene.savegame0.LevelTime(true, 138);
            Assert.True(best < TimeSpan.FromMinutes(1), best.ToString());
            StartUp();
            Assert.True(GameScene.savegame0.LevelDone(true, 138));
            Assert.Equal(best, GameScene.savegame0.LevelTime(true, 138));

            try
            {
                LeaderboardService.whichTable = 60 + 138;
                LeaderboardService.whichView = 0;
                LeaderboardService.StartANewRead();
                string[,] entries = new string[10, 3];
                int highlight;
                Assert.Equal(LeaderboardService.ResultError.ReadOK, LeaderboardService.ShowResults(ref entries, out highlight));
                Assert.Equal(new[] { "Player 1", best.ToString(@"mm\:ss\.ff") }, new[] { entries[0, 1], entries[0, 2] });
            }
            finally
            {
                LeaderboardService.DisposeReader();
            }
        }

        [Fact]
        public void GalleryGhostFallsToZapsWhileThreeSwitchesAreOn()
        {
            EnterBoss("gallery", 64);
            Set2Boss_Zapper zapper = Objects.OfType<Set2Boss_Zapper>().Single();
            Set2Boss_Ghost ghost = Objects.OfType<Set2Boss_Ghost>().Single();
            List<Switch> switches = Objects.OfType<Switch>().OrderBy(s => s.Pos.X).ToList();
            List<Set2Boss_Painting> paintings = Objects.OfType<Set2Boss_Painting>().ToList();
            Func<Set2Boss_Painting, bool> falling = p => p.Falling && p.PlayerHit() == GameObject.HitAction.Death;
            // Out from under falling paintings, and no jumping up into one.
            Func<float, float> steer = x =>
            {
                float lo = Math.Min(x, player.Centre.X) - 1.5f, hi = Math.Max(x, player.Centre.X) + 1.5f;
                Set2Boss_Painting p = paintings.FirstOrDefault(q => falling(q) && q.Pos.X < hi && q.Pos.X + 2 > lo);
                return p == null ? x : p.Centre.X < player.Centre.X ? p.Pos.X + 4 : p.Pos.X - 2;
            };
            Func<bool> safe = () => !paintings.Any(p => falling(p) && Math.Abs(p.Centre.X - player.Centre.X) < 4);
            // The switch the zapper wants off changes after every hit.
            Func<Switch, bool> wrong = s => s.Active() == (switches.IndexOf(s) == GameFixture.Field<int>(zapper, "unused"));
            while (!ghost.IsDead())
            {
                int row = ghost.Row;
                Switch sw = switches.FirstOrDefault(wrong);
                if (sw != null)
                {
                    Assert.True(Go(sw.Centre.X, () => !wrong(sw), null, 3000, steer, safe), "switch " + switches.IndexOf(sw));
                    Assert.True(Go(sw.Centre.X + 3.5f, () => Math.Abs(player.Centre.X - sw.Centre.X - 3.5f) < 0.3f && player.Vector.Y == 0, null, 3000, steer, safe));
                }
                else
                {
                    Assert.True(Go(player.Centre.X, () => ghost.Row > row || ghost.IsDead() || switches.Any(wrong), null, 5000, steer, safe), "row " + row);
                }
            }
            Assert.True(Collect());
            Comic(5);
        }

        [Fact]
        public void GraveyardDiggerVanishesOnJumpingOntoACross()
        {
            EnterBoss("graveyard", 26);
            Set3Boss_Digger digger = Objects.OfType<Set3Boss_Digger>().Single();
            List<Set3Boss_Cross> crosses = Objects.OfType<Set3Boss_Cross>().ToList();
            // Crosses on the two dig points in the left half; holding the third in the right half
            // sends the digger fleeing there.
            float[] points = { 16.5f, 28.5f };
            for (int i = 0; i < 3; i++)
            {
                Set3Boss_Cross cross = crosses.OrderBy(c => c.Pos.X).ElementAt(i);
                Assert.True(Go(cross.Centre.X, () => Math.Abs(cross.Centre.X - player.Centre.X) < 0.3f && Math.Abs(cross.BottomRight.Y - player.BottomRight.Y) < 0.1f));
                Tap(Keys.Enter);
                Assert.True(cross.Carried);
                if (i < 2)
                {
                    Assert.True(At(points[i]));
                    Tap(Keys.Enter);
                }
            }
            Assert.True(Go(player.Centre.X, () => digger.Complete()));
            Assert.True(Collect());
            Comic(7);
        }

        [Fact]
        public void RopeRoundACogTurnsItsClockHand()
        {
            StartUp();
            TutorialsSeen();
            Push(new Level_Normal(137, null));
            for (int i = 0; i < 30; i++)
                Frame();
            Tap(Keys.Space);
            Set1Boss_Hand hand = Objects.OfType<Set1Boss_Hand>().First();
            Assert.True(At(32));
            Tap(Keys.Enter);
            Assert.True(player.RopeLength() > 0);
            // Over cog 0's block, then down into the pit beyond it, pulling rope round the cog.
            Assert.True(At(26.8f));
            Assert.True(At(20));
            Assert.True(GameFixture.Field<float>(hand, "angle") > 0.2f, "hand at " + GameFixture.Field<float>(hand, "angle"));
        }

        [Fact]
        public void ClockMachinesBreakUnderSteeredBombsAndTheCreditsLeadBackToTheMenu()
        {
            ScriptScene menu = EnterBoss("clocktower", 137);
            List<Set1Boss_Machine> machines = Objects.OfType<Set1Boss_Machine>().ToList();
            Set1Boss_Bomber bomber = Objects.OfType<Set1Boss_Bomber>().Single();
            // Bombs fall in turn at x 35 and 29 (35 next while "explosion" is 0), and a hand swung
            // out to a bomb's side throws it into that side's machine. The side played is the
            // falling bomb's, or else the next one's, unless its machine is broken.
            Func<int> side = () =>
            {
                Set1Boss_Bomb bomb = Objects.OfType<Set1Boss_Bomb>().FirstOrDefault(b => b.Centre.Y < 20);
                int s = bomb != null ? (bomb.Centre.X > 32 ? 1 : 0) : 1 - GameFixture.Field<int>(bomber, "explosion");
                return machines[s].Complete() ? 1 - s : s;
            };
            Func<bool> won = () => machines.All(m => m.Complete());
            // Robots from the machines fall by the cog blocks and walk the middle floor till they
            // drop off it; the player waits for them in the gap between the blocks or in the pit.
            Func<float, float> steer = x =>
            {
                float p = player.Centre.X - 32, s = Math.Abs(p) > 1 ? p : x - 32;
                if (!Objects.OfType<EvilRobot>().Any(r => (r.Centre.X - 32) * s > 0))
                    return x;
                return Math.Abs(p) <= 1 ? player.Centre.X : p < 0 ? Math.Min(x, 18) : Math.Max(x, 46);
            };
            for (int n = 0; n < 100 && !won(); n++)
            {
                // The rope from its block (a hit breaks it) onto the cog's block, off its far side
                // so the rope wraps the cog from there, and out to the end of the pit.
                if (player.RopeLength() == 0)
                {
                    Assert.True(At(32, steer));
                    Tap(Keys.Enter);
                }
                int to = side();
                float top = to == 0 ? 30 : 34;
                Func<bool> stop = () => player.RopeLength() == 0 || side() != to || won();
                Assert.True(Go(top, () => stop() || Math.Abs(top - player.Centre.X) < 0.2f && player.Vector.X == 0, null, 3000, steer));
                Assert.True(Go(to == 0 ? 2 : 62, stop, null, 3000, steer));
            }
            Assert.True(won());
            Func<GameObject, bool> robot = g => g is EvilRobot;
            Assert.True(Go(32, () => !Objects.OfType<Gem>().Any(g => g.Pos.Y < 20), robot));
            Assert.True(Collect(robot));
            Comic(9);

            Assert.IsType<Credits>(Top);
            for (int i = 0; i < 60 && Top is Credits; i++)
            {
                Tap(Keys.Enter);
                for (int f = 0; f < 100; f++)
                    Frame();
            }
            Assert.Same(menu, Top);
            Assert.Equal(1, menu.backs);
        }
    }
}
