/*
 * Checks how objects loaded from a level record move and collide. Record writes one stream: the
 * Map chunk first, then one header per object. Map_Theme2 must read the stream first, and each
 * object's constructor then takes the next header in turn, so objects are constructed in the same
 * order as their positions. Probe either falls or moves at a fixed speed and ORs every side Move
 * reports into hit. Objects wraps the given objects as the world they collide with, and Run
 * updates them all in passes.
 */
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Xunit;

namespace Shuggy.Tests
{
    /// <summary>
    /// Objects loaded from level records moving over a Map_Theme2 built from a Map chunk: a 10x8
    /// room with walls in columns 0 and 9 and a floor in row 7.
    /// </summary>
    [Collection("Game")]
    public class GameObjectTests
    {
        // Falls under gravity, or moves at a set speed, and collects the sides Move reported.
        class Probe : GameObject
        {
            /// <summary>
            /// Stays Direction.None until some Move reports a side; flags from earlier updates are
            /// kept.
            /// </summary>
            public Direction hit;
            bool gravity;

            public Probe(LevelReader reader, LevelData levdata, Vector2 speed) : base(reader, levdata)
            {
                vector = speed;
                // Zero speed selects falling; any other speed moves the probe at that speed with
                // no gravity.
                gravity = speed == Vector2.Zero;
            }

            public override UpdateAction Update(Map map, GameObjects objects)
            {
                if (gravity)
                    vector.Y += 0.01f;
                // OR keeps sides hit on earlier updates, so a single landing is never lost.
                hit |= Move(map, objects);
                return base.Update(map, objects);
            }
        }

        // The Map chunk payload, then one common object header per position.
        static LevelReader Record(params Vector2[] objs)
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms);
            // Width then height as ints, then 80 ushort tiles row by row: 1 in columns 0 and 9 and
            // in row 7, 0 elsewhere.
            w.Write(10);
            w.Write(8);
            for (int y = 0; y < 8; y++)
                for (int x = 0; x < 10; x++)
                    w.Write((ushort)(y == 7 || x == 0 || x == 9 ? 1 : 0));
            foreach (Vector2 p in objs)
            {
                // Each header is x and y as floats, then 1f, then a direction int.
                w.Write(p.X);
                w.Write(p.Y);
                w.Write(1f);
                w.Write((int)Direction.Up);
            }
            // Ids restart for each record, so the second object read gets Id 1, as asserted for
            // the block.
            GameObject.ResetID();
            return new LevelReader(ms);
        }

        static GameObjects Objects(params GameObject[] objs)
        {
            List<GameObject> all = new List<GameObject>(objs);
            // The solid list is filtered once here, so an object's Solid must already be set when
            // it is passed in.
            return new GameObjects { all = all, solid = all.FindAll(o => o.Solid), rotates = new List<MapRotation>(), players = new List<Player>() };
        }

        static void Run(Map map, GameObjects objects, int updates)
        {
            for (int i = 0; i < updates; i++)
                foreach (GameObject o in objects.all)
                    o.Update(map, objects);
        }

        [Fact]
        public void LoadedObjectFallsAndLandsOnTheFloor()
        {
            LevelReader reader = Record(new Vector2(3, 1), new Vector2(6, 2));
            Map map = new Map_Theme2(reader, new List<MapRotation>());
            LevelData levdata = new LevelData();
            Probe probe = new Probe(reader, levdata, Vector2.Zero);
            Block block = new Block(reader, levdata);
            Assert.Equal(new Vector2(3, 1), probe.Pos);
            Assert.Equal(1, block.Id);

            GameObjects objects = Objects(probe);
            // Stops at the first reported side, or after 200 updates.
            for (int i = 0; i < 200 && probe.hit == Direction.None; i++)
                probe.Update(map, objects);
            Assert.Equal(Direction.Down, probe.hit);
            // Row 7 is the floor, so its top is y 7; the probe's bottom must match to 3 decimals.
            Assert.Equal(7f, probe.Pos.Y + probe.Size.Y, 3);
            Assert.Equal(3f, probe.Pos.X);
            Assert.Equal(0f, probe.Vector.Y);

            // The block falls under its own Update, with no probe in the list.
            Run(map, Objects(block), 200);
            Assert.Equal(7f, block.Pos.Y + block.Size.Y, 3);
        }

        [Fact]
        public void MoveStopsAtWallsAndSolidObjects()
        {
            // Positions go in constructor order: runner (5,4), faller (3,1), block (3,5).
            LevelReader reader = Record(new Vector2(5, 4), new Vector2(3, 1), new Vector2(3, 5));
            Map map = new Map_Theme2(reader, new List<MapRotation>());
            LevelData levdata = new LevelData();
            Probe runner = new Probe(reader, levdata, new Vector2(0.3f, 0));
            Probe faller = new Probe(reader, levdata, Vector2.Zero);
            Block block = new Block(reader, levdata);

            GameObjects objects = Objects(block, faller, runner);
            Run(map, objects, 200);
            // The runner ends flush against the right wall, its speed gone.
            Assert.Equal(Direction.Right, runner.hit);
            // Column 9 is wall, so its left edge at x 9 is where the runner's right side stops.
            Assert.Equal(9f, runner.Pos.X + runner.Size.X, 3);
            Assert.Equal(0f, runner.Vector.X);
            // The faller rests on the block, which rests on the floor.
            Assert.Equal(Direction.Down, faller.hit);
            Assert.Equal(block.Pos.Y, faller.Pos.Y + faller.Size.Y, 3);
            Assert.Equal(7f, block.Pos.Y + block.Size.Y, 3);
        }

        [Fact]
        public void ABlockDroppedFlushInAWallGoesToTheDropPoint()
        {
            LevelReader reader = Record(new Vector2(0, 3));
            Map map = new Map_Theme2(reader, new List<MapRotation>());
            // The header places the block at (0,3), inside the wall in column 0.
            LiftBlock block = new LiftBlock(reader, new LevelData());
            // Ending the carry at (4,3) moves the block to that drop point.
            block.EndCarry(map, new Vector2(4, 3));
            Assert.Equal(new Vector2(4, 3), block.Pos);
        }
    }
}
