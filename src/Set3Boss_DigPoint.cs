/*
 * A hidden, fixed waypoint that a boss can move between. Each point reads two sides from the
 * level. A side has areas where the player is checked, plus connections to other points, each with
 * a zone that a cross can block. Init turns each connection's stored id into the matching object,
 * so it must run before WhereNow. WhereNow looks at the player's position, whether any of the
 * three crosses is carried, and where the crosses stand. It then picks the next point and says
 * whether the move is a run away.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

using SpriteSheetRuntime;
#endregion

namespace Shuggy
{
    class Set3Boss_DigPoint : GameObject
    {
        public class Connection
        {
            /// <summary>
            /// This stays null until Init runs, or if no object has the id.
            /// </summary>
            public Set3Boss_DigPoint to;
            /// <summary>
            /// A connection whose zone contains a cross's centre is avoided when another choice
            /// exists.
            /// </summary>
            public Rectf crossarea;
            int toid;

            public Connection(LevelReader reader)
            {
                toid = reader.ReadInt32();
                crossarea = new Rectf(reader);
            }

            public void Init(GameObjects objects)
            {
                for (int a = 0; a < objects.all.Count; a++)
                {
                    // The scan does not stop at a match, so if several objects share the id the
                    // last one wins.
                    if (objects.all[a].Id == toid)
                        to = objects.all[a] as Set3Boss_DigPoint;
                }
            }
        }

        public struct GoTo
        {
            public Set3Boss_DigPoint digpoint;
            public bool runaway;

            public GoTo(Set3Boss_DigPoint digpoint, bool runaway)
            {
                this.digpoint = digpoint;
                this.runaway = runaway;
            }
        }

        /// <summary>
        /// These arrays are indexed by side, 0 or 1, and hold the areas and connections for that
        /// side.
        /// </summary>
        public Rectf[][] areas;
        public Connection[][] paths;

        public override bool Popable
        {
            get { return false; }
        }

        /// <summary>
        /// Each row is this point's Id, a side, and the Id of the target to prefer on that side. A
        /// row applies only when the player is in an area while a cross is carried.
        /// </summary>
        int[][] prefer = 
        {
            new int[] {43, 0, 24},
            new int[] {119, 0, 111},
            new int[] {26, 1, 20},
            new int[] {112, 1, 118},
            new int[] {29, 0, 31},
            new int[] {113, 0, 115},
            new int[] {116, 1, 114},
            new int[] {33, 1, 27}
        };

        public Set3Boss_DigPoint(LevelReader reader, LevelData levdata) : base(reader, levdata)
        {
            ab |= Flags.Unmovable;

            areas = new Rectf[2][];
            paths = new Connection[2][];

            // Per side the data is read in this order: an area count, the areas, a connection
            // count, then each connection's id and zone.
            for (int i = 0; i < 2; ++i)
            {
                areas[i] = new Rectf[reader.ReadInt32()];
                for (int j = 0; j < areas[i].Length; ++j)
                {
                    areas[i][j] = new Rectf(reader);
                }

                paths[i] = new Connection[reader.ReadInt32()];
                for (int j = 0; j < paths[i].Length; ++j)
                {
                    paths[i][j] = new Connection(reader);
                }
            }
        }

        public override void Init(Map map, GameObjects objects)
        {
            for (int i = 0; i < 2; ++i)
            {
                for (int j = 0; j < paths[i].Length; ++j)
                {
                    paths[i][j].Init(objects);
                }
            }

            base.Init(map, objects);
        }

        public GoTo WhereNow(GameObjects objects, Player shuggy, Set3Boss_Cross[] crosses)
        {
            bool[] ring = { false, false };
            int i, k, ho;
            bool ga = false, hg = false;
            // Only the first three crosses are checked, so the array must hold at least three.
            for (ho = 0; ho < 3; ho++)
            {
                if (crosses[ho].Carried)
                    hg = true;
            }

            Rectf sbox = new Rectf(shuggy.Pos, shuggy.Pos + shuggy.Size);

            for (i = 0; i < 2; ++i)
            {
                for (k = 0; k < areas[i].Length; ++k)
                {
                    if (areas[i][k].IsIn(sbox))
                    {
                        ring[i] = true;
                        // ga is set only when the player is inside some area while a cross is
                        // carried.
                        if (hg)
                            ga = true;
                    }
                }
            }
            // Without that alarm the point moves only when a roll of 0..119 gives 43, about once
            // in 120 calls. Otherwise a null target is returned.
            if (!ga && Global.rnd.Next(120) != 43)
            {
                return new GoTo(null, false);
            }

            // With the alarm, the side chosen is the one opposite the player's. If the player is
            // in no area, the side is picked at random.
            if (ring[0])
                i = 1;
            else if (ring[1])
                i = 0;
            else
                i = Global.rnd.Next(2);

            if (!ga)
            {
                // Without the alarm the side flips to the player's own, then two times in three is
                // replaced at random. The player's side is therefore picked 1/3 + 2/3 × 1/2 = 2/3
                // of the time.
                i = 1 - i;
                if (Global.rnd.Next(3) > 0)
                    i = Global.rnd.Next(2);
            }

            if (paths[i].Length == 0)
            {
                return new GoTo(null, false);
            }

            int sel = -1;
            if (ga)
            {
                // If several rows match, the last one gives the preferred target.
                for (int m = 0; m < prefer.Length; m++)
                {
                    if (prefer[m][0] == Id &&
                        prefer[m][1] == i)
                    {
                        sel = prefer[m][2];
                    }
                }
            }

            List<int> good = new List<int>();

            for (k = 0; k < paths[i].Length; ++k)
            {
                bool vn = true;
                
                // A connection counts only if none of the three cross centres lies in its zone.
                for (int ja = 0;  ja < 3; ja++)
                {
                    Rectf r = paths[i][k].crossarea;
                    if (r.IsIn(crosses[ja].Centre))
                        vn = false;
                }

                if (vn)
                {
                    good.Add(k);
                    // The preferred target is taken the moment it shows up among the open
                    // connections.
                    if (paths[i][k].to.Id == sel)
                        return new GoTo(paths[i][k].to, ga);
                }
            }

            if (good.Count == 0)
            {
                // When every connection on this side is blocked, a calm point takes the first
                // connection on the other side. An alarmed one ignores the crosses and may take
                // any connection here.
                if (!ga)
                    return new GoTo(paths[1 - i][0].to, false);
                for (k = 0; k < paths[i].Length; ++k)
                {
                    good.Add(k);
                }
            }

            // Otherwise a random open connection is chosen, and the runaway flag mirrors the
            // alarm.
            k = good[Global.rnd.Next(good.Count)];

            return new GoTo(paths[i][k].to, ga);
        }

        /// <summary>
        /// Nothing is drawn, so the point is invisible in play.
        /// </summary>
        public override void Draw(RenderOpts render, Map map)
        {
        }
    }
}
