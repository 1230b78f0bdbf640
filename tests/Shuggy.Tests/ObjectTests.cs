/*
 * Exercises doors, a zappy door and the boiler boss, building them from hand-written level records
 * inside walled rooms. Run steps them in Level's update order. Each frame it advances the shared
 * frame counter, reads input, rebuilds the GameObjects view from the current list and fires the
 * given activators. It then updates every object, dropping any that asks for removal, and
 * post-updates those that stay.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Shuggy.Tests
{
    /// <summary>
    /// Doors, valves and the boiler boss, built from level records and run as Level runs them.
    /// </summary>
    [Collection("Game")]
    public class ObjectTests
    {
        /// <summary>
        /// One LevelData is shared by every object a test builds. xunit makes a new instance for
        /// each test, so the frame count starts afresh.
        /// </summary>
        LevelData levdata = new LevelData();

        /// <summary>
        /// Resetting ids makes objects number from the first one built in each test. The switch
        /// records' target ids and the idmap size in Objects rely on this.
        /// </summary>
        public ObjectTests(GameFixture fixture)
        {
            GameObject.ResetID();
        }

        // A record after its type word: header (x, y, scale 1, up) then the given Int32 fields.
        static LevelReader Record(float x, float y, params int[] fields)
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms);
            w.Write(x);
            w.Write(y);
            w.Write(1f);
            w.Write((int)Direction.Up);
            foreach (int f in fields)
                w.Write(f);
            return new LevelReader(ms);
        }

        // A room walled with brick, its floor's top at y = height - 1.
        static Map Room(int width, int height)
        {
            // Tile ids go row by row, with 1 (brick) on the border and 0 inside. Room(12, 5)
            // therefore has brick rows 0 and 4, so the floor's top is at y = 4.
            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms);
            w.Write(width);
            w.Write(height);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    w.Write((ushort)(x == 0 || y == 0 || x == width - 1 || y == height - 1 ? 1 : 0));
            return new Map_Theme4(new LevelReader(ms), new List<MapRotation>());
        }

        static GameObjects Objects(List<GameObject> all, List<Player> players)
        {
            GameObjects objects = new GameObjects();
            objects.all = all;
            objects.players = players;
            objects.rotates = new List<MapRotation>();
            // The solid list is recomputed from the current list on every call, so a door that
            // opens drops out of it.
            objects.solid = all.FindAll(o => o.Solid);
            // idmap maps an object's id to its index in all, and its Count + 1 slots cover the ids
            // made after ResetID. Objects with a negative id are left out.
            objects.idmap = new int[all.Count + 1];
            for (int i = 0; i < all.Count; i++)
                if (all[i].Id >= 0)
                    objects.idmap[all[i].Id] = i;
            return objects;
        }

        // Whole updates as Level does them; before each, every activator in 'on' activates.
        void Run(Map map, List<GameObject> all, List<Player> players, int frames, params Activator[] on)
        {
            for (int n = 0; n < frames; n++)
            {
                levdata.gameFrame++;
                Input.Update();
                GameObjects objects = Objects(all, players);
                foreach (Activator a in on)
                    a.Activate(objects);
                // Updating a copy lets objects be removed from all mid-loop, and PostUpdate then
                // runs only for those that stayed.
                foreach (GameObject obj in all.ToArray())
                    if ((obj.Update(map, objects) & GameObject.UpdateAction.Remove) != 0)
                        all.Remove(obj);
                foreach (GameObject obj in all)
                    obj.PostUpdate(map, objects);
            }
        }

        [Fact]
        public void ClosedDoorBlocksThePlayerUntilItsSwitchOpensIt()
        {
            Map map = Room(12, 5);
            Door door = new Door(Record(6, 2, 0), levdata);
            // Switch id 1 (Check, Continual) targets the door, id 0.
            Switch sw = new Switch(Record(2, 3.5f, 1, 0, 1, 1), levdata);
            Player player = new Player(new Vector2(2, 2.75f), 0, levdata);
            player.Active = true;
            List<GameObject> all = new List<GameObject> { door, player };
            List<Player> players = new List<Player> { player };
            // Init links the switch to its target through the object view. The switch stays out of
            // all and acts only when Run is given it.
            sw.Init(map, Objects(all, players));

            GameFixture.Hold(Keys.D);
            Run(map, all, players, 120);
            Assert.True(door.Solid);
            Assert.True(player.Pos.X + player.Size.X <= 6.01f, "walked into a closed door: " + player.Pos.X);

            // Firing the switch every frame opens the door, and the held D then carries the player
            // past it.
            Run(map, all, players, 200, sw);
            GameFixture.Hold();
            Assert.False(door.Solid);
            Assert.True(player.Pos.X > 7, "didn't get through the open door: " + player.Pos.X);
        }

        [Fact]
        public void ZappyDoorIsOpenOnlyWhileActivated()
        {
            Map map = Room(12, 5);
            ZappyDoor door = new ZappyDoor(Record(6, 2, 0), levdata);
            Switch sw = new Switch(Record(2, 3.5f, 1, 0, 1, 1), levdata);
            List<GameObject> all = new List<GameObject> { door };
            sw.Init(map, Objects(all, new List<Player>()));

            // The test runs thirty frames for each state: closed without the switch, open and
            // passable while it fires, and closed again once it stops.
            Run(map, all, new List<Player>(), 30);
            Assert.False(door.Open());
            Run(map, all, new List<Player>(), 30, sw);
            Assert.True(door.Open());
            Assert.False(door.Solid);
            Run(map, all, new List<Player>(), 30);
            Assert.False(door.Open());
        }

        [Fact]
        public void BoilerIsCompleteOnceEveryValveIsTurned()
        {
            Map map = Room(40, 20);
            List<GameObject> all = new List<GameObject>();
            List<Valve> valves = new List<Valve>();
            for (int i = 0; i < 3; i++)
                valves.Add(new Valve(Record(18 + 8 * i, 18, 0), levdata));
            all.AddRange(valves);
            // As level 138 makes them.
            Set4Boss_Spark left = new Set4Boss_Spark(new Vector2(25, 17), true, false, levdata);
            Set4Boss_Spark right = new Set4Boss_Spark(new Vector2(28, 17), false, false, levdata);
            // The boiler is handed the right spark. Both sparks must be gone from all once it
            // reports complete.
            Set4Boss_Boiler boiler = new Set4Boss_Boiler(right, levdata);
            all.AddRange(new GameObject[] { left, right, boiler });
            boiler.Init(map, Objects(all, new List<Player>()));

            // The player stands against a valve for a second to turn it.
            for (int i = 0; i < 3; i++)
            {
                // Between turns the boiler must stay incomplete. Each valve then gets 60 hits, one
                // per update, before it must report Turned.
                Run(map, all, new List<Player>(), 300);
                Assert.False(boiler.Complete());
                for (int n = 0; n < 60; n++)
                {
                    valves[i].PlayerHit();
                    Run(map, all, new List<Player>(), 1);
                }
                Assert.True(valves[i].Turned);
            }
            Run(map, all, new List<Player>(), 400);
            Assert.True(boiler.Complete());
            Assert.DoesNotContain(left, all);
            Assert.DoesNotContain(right, all);
        }
    }
}
