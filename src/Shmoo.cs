/*
 * Three shmoo creatures. The base Shmoo blinks at random and, when the map reports a cage hit,
 * replaces itself with a Cage and a Gem at the cage cell. StickyShmoo crawls around surfaces,
 * turning corners, falling when it loses contact, and can be knocked off by the player.
 * ScaredyShmoo is pushed away from nearby players and bounces off collisions. Both subclasses run
 * their own movement and then the base Shmoo update, so the cage check and blinking apply to them
 * as well.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Shuggy
{
    class Shmoo: GameObject
    {
        int blinkcount;

        public Shmoo(LevelReader reader, LevelData levdata)
            :base(reader,levdata)
        {
            texstrip = GfxMain.Objects.shmoo;            
            NormalSize = new Vector2(0.5f);
        }

        public override UpdateAction Update(Map map, GameObjects objects)
        {
            Vector2 cageloc;

            // cageloc is the cage's cell. A quadrant counts as free only when both orthogonal
            // neighbours on that side and the diagonal cell between them are non-solid.
            if (map.ShmooHit(pos, Size, out cageloc))
            {
                bool[] freecell = new bool[4]; //upleft upright downleft downright
                Direction teleto;

                Global.soundman.PlaySound("shmoo_breaks_cage", Centre);

                if (!map.SolidSquare((int)cageloc.X - 1, (int)cageloc.Y)
                    && !map.SolidSquare((int)cageloc.X - 1, (int)cageloc.Y - 1)
                    && !map.SolidSquare((int)cageloc.X, (int)cageloc.Y - 1))
                {
                    freecell[0] = true;
                }
                if (!map.SolidSquare((int)cageloc.X + 1, (int)cageloc.Y)
                    && !map.SolidSquare((int)cageloc.X + 1, (int)cageloc.Y - 1)
                    && !map.SolidSquare((int)cageloc.X, (int)cageloc.Y - 1))
                {
                    freecell[1] = true;
                }
                if (!map.SolidSquare((int)cageloc.X - 1, (int)cageloc.Y)
                    && !map.SolidSquare((int)cageloc.X - 1, (int)cageloc.Y + 1)
                    && !map.SolidSquare((int)cageloc.X, (int)cageloc.Y + 1))
                {
                    freecell[2] = true;
                }
                if (!map.SolidSquare((int)cageloc.X + 1, (int)cageloc.Y)
                    && !map.SolidSquare((int)cageloc.X + 1, (int)cageloc.Y + 1)
                    && !map.SolidSquare((int)cageloc.X, (int)cageloc.Y + 1))
                {
                    freecell[3] = true;
                }

                // With no free quadrant the cage still gets Up|Left. Otherwise a random free
                // quadrant is picked, and the retry loop ends because at least one entry is true.
                if (!freecell[0] && !freecell[1] && !freecell[2] && !freecell[3])
                {
                    teleto = Direction.Up | Direction.Left;
                }
                else
                {
                    int attempts;

                    do
                    {
                        attempts = Global.rnd.Next(4);
                    }
                    while (!freecell[attempts]);

                    if (attempts == 0)
                        teleto = Direction.Up | Direction.Left;
                    else if (attempts == 1)
                        teleto = Direction.Up | Direction.Right;
                    else if (attempts == 2)
                        teleto = Direction.Down | Direction.Left;
                    else
                        teleto = Direction.Down | Direction.Right;
                }

                objects.all.Add(new Cage(cageloc, teleto, levdata));

                objects.all.Add(new Gem(cageloc, Direction.Up, false, levdata));

                return UpdateAction.Remove;
            }

            // Blink: frame 1 is shown for 10 updates, starting with a 0.2% chance on each update
            // that shows frame 0.
            if (blinkcount > 0)
            {
                frame = 1;
                blinkcount--;
            }
            else
            {
                frame = 0;

                if (Global.rnd.NextDouble() < 0.002)
                    blinkcount = 10;
            }


            return base.Update(map, objects);
        }
    }

    /// <summary>
    /// Crawls along whichever surface stick names, at SHMOO_SPEED per update, in the sense chosen
    /// by left.
    /// </summary>
    class StickyShmoo : Shmoo
    {
        static float SHMOO_SPEED = 0.02f;
        bool left;
        float rotate;
        bool inspikes;
        float color = 1.0f;
        float colorvec;

        public StickyShmoo(LevelReader reader, LevelData levdata)
            :base(reader, levdata)
        {
            // ConsistentRandom supplies the starting sense and rotation; stick starts as Down, so
            // the shmoo begins attached to the surface below.
            Random rnd = ConsistentRandom();

            left = (rnd.Next(2) == 0);

            this.rotate = (float)(rnd.NextDouble() * Math.PI * 2);

            stick = Direction.Down;
        }

        public override UpdateAction Update(Map map, GameObjects objects)
        {
            // The exemption set here is cleared with -1 before base.Update, so it covers only this
            // object's Move calls.
            map.AddExemption(55);

            Direction col;

            // Detached: the shmoo falls with 0.01 gravity and X drag. Any collision dims it to
            // 0.5, which also disables PlayerHit until the colour has recovered.
            if (stick == Direction.None)
            {
                vector.X = Global.TendToZero(vector.X, 0.01f);
                vector.Y += 0.01f;

                col = Move(map, objects);

                if (col != Direction.None)
                {
                    color = 0.5f;
                    colorvec = 0;
                }

                // Landing on a deadly spot keeps the Down collision and sets inspikes; other
                // collisions there are discarded, so they do not make it stick.
                if (map.AmIDead(pos, Size))
                {
                    if (col == Direction.Down)
                        inspikes = true;
                    else
                        col = Direction.None;
                }
            }
            else
            {
                // Attached: it first steps along the surface (for stick Down with left true, that
                // is -X), then probes toward the surface. A probe that hits nothing means it has
                // passed an edge, so stick turns to the side it wraps around, and a step that way
                // gives the new stick, or None if it still touches nothing.
                bool lostgrip = false;

                vector.X = vector.Y = 0;

                if (stick == Direction.Up) vector.X = SHMOO_SPEED;
                if (stick == Direction.Down) vector.X = -SHMOO_SPEED;
                if (stick == Direction.Left) vector.Y = -SHMOO_SPEED;
                if (stick == Direction.Right) vector.Y = SHMOO_SPEED;

                if (left == false)
                {
                    vector = Vector2.Negate(vector);
                    // Rotation per update is distance over radius, so the spin matches rolling; a
                    // radius of 0.25 gives 0.08 radians per update.
                    rotate += SHMOO_SPEED / (Size.X / 2);
                }
                else
                {
                    rotate -= SHMOO_SPEED / (Size.X / 2);
                }

                col = Move(map, objects);
                if (stick == Direction.Up)
                {
                    vector = new Vector2(0, -SHMOO_SPEED);
                    if (Move(map, objects) == Direction.None)
                    {
                        lostgrip = true;
                        if (left) stick = Direction.Left; else stick = Direction.Right;
                    }
                }
                else if (stick == Direction.Down)
                {
                    vector = new Vector2(0, SHMOO_SPEED);
                    if (Move(map, objects) == Direction.None)
                    {
                        lostgrip = true;
                        if (left) stick = Direction.Right; else stick = Direction.Left;
                    }
                }
                else if (stick == Direction.Left)
                {
                    vector = new Vector2(-SHMOO_SPEED, 0);
                    if (Move(map, objects) == Direction.None)
                    {
                        lostgrip = true;
                        if (left) stick = Direction.Down; else stick = Direction.Up;
                    }
                }
                else if (stick == Direction.Right)
                {
                    vector = new Vector2(SHMOO_SPEED, 0);
                    if (Move(map, objects) == Direction.None)
                    {
                        lostgrip = true;
                        if (left) stick = Direction.Up; else stick = Direction.Down;
                    }
                }

                if (lostgrip)
                {
                    vector.X = vector.Y = 0;
                    if (stick == Direction.Up) vector.Y = -SHMOO_SPEED;
                    if (stick == Direction.Down) vector.Y = SHMOO_SPEED;
                    if (stick == Direction.Left) vector.X = -SHMOO_SPEED;
                    if (stick == Direction.Right) vector.X = SHMOO_SPEED;

                    stick = Move(map, objects);
                }

                // While crawling in a deadly spot, left flips on each update unless inspikes was
                // set by a fall landing there; leaving the spot clears inspikes.
                if (!map.AmIDead(pos, Size))
                {
                    inspikes = false;
                }
                else
                {
                    if (!inspikes)
                        left = !left;
                }
            }

            // The collision from the fall or from the along-surface step sets stick. When several
            // bits are set, the later checks win: Right over Left over Down over Up.
            if ((col & Direction.Up) != 0)
                stick = Direction.Up;

            if ((col & Direction.Down) != 0)
                stick = Direction.Down;

            if ((col & Direction.Left) != 0)
                stick = Direction.Left;

            if ((col & Direction.Right) != 0)
                stick = Direction.Right;


            map.AddExemption(-1);

            // Recovery accelerates, with increments of 0, 0.0001, 0.0002 and so on, so from 0.5 it
            // takes 101 updates to reach 1.0, where it is clamped.
            if (color < 1.0f)
            {
                color += colorvec;
                colorvec += 0.0001f;

                if (color >= 1.0f)
                {
                    color = 1.0f;
                }
            }

            return base.Update(map, objects);
        }

        public override void Draw(RenderOpts render, Map map)
        {
            Color col = new Color(new Vector3(color, color, color));

            Draw(render, map, col, Vector2.One, rotate);

        }


        /// <summary>
        /// Only an attached shmoo at full brightness reacts: it is launched at 0.4 away from its
        /// surface and detached. HitAction.None is returned in every case.
        /// </summary>
        public override HitAction PlayerHit()
        {
            if (stick == Direction.None || color != 1.0f)
                return HitAction.None;

            Global.soundman.PlaySound("shmoo_hit");

            vector.X = vector.Y = 0;

            if (stick == Direction.Up)
                vector.Y = 0.4f;

            if (stick == Direction.Down)
                vector.Y = -0.4f;

            if (stick == Direction.Left)
                vector.X = 0.4f;

            if (stick == Direction.Right)
                vector.X = -0.4f;

            stick = Direction.None;

            return HitAction.None;
        }
    }

    /// <summary>
    /// Flees players within 4 units and bounces off collisions, ignoring players for 10 updates
    /// after a bounce.
    /// </summary>
    class ScaredyShmoo : Shmoo
    {
        int ignoreplayer;

        public ScaredyShmoo(LevelReader reader, LevelData levdata)
            : base(reader, levdata)
        {
            ab &= (~GameObject.Flags.BounceNormal);
            ab |= Flags.BounceVector;
        }

        public override UpdateAction Update(Map map, GameObjects objects)
        {
            if (ignoreplayer > 0)
            {
                ignoreplayer--;
            }
            else
            {
                for (int count = 0; count < objects.all.Count; count++)
                {
                    if (objects.all[count] is Player)
                    {
                        // Each nearby player overwrites vector, so with several players the last
                        // one in objects.all wins. The push is (4 - length) * 0.075 away from that
                        // player: 0.15 at distance 2 and zero at 4.
                        Vector2 dist = Centre - objects.all[count].Centre;
                        float length = dist.Length();

                        dist.Normalize();

                        if (length < 4)
                        {
                            vector = (4 - length) * 0.075f * dist;
                        }
                    }
                }
            }

            map.AddExemption(55);
            Direction col = Move(map, objects);
            map.AddExemption(-1);

            // A collision rescales vector to length 0.3 in its current direction.
            if (col != Direction.None)
            {
                vector.Normalize();
                vector *= 0.3f;

                // The ignore timer starts only when it is not already running.
                if (ignoreplayer == 0)
                {
                    ignoreplayer = 10;
                }
            }


            // Drag of 0.02 per axis per update pulls the speed back toward zero.
            vector.X = Global.TendToZero(vector.X, 0.02f);
            vector.Y = Global.TendToZero(vector.Y, 0.02f);

            return base.Update(map, objects);
        }

        public override HitAction PlayerHit()
        {
            return HitAction.None;
        }
    }
}
