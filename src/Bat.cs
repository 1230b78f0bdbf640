/*
 * Moves a bat sprite in one of three modes, chosen by the constructor that built it: a free drift,
 * a swoop that turns a launch velocity until it crosses a target heading and then drifts, or a
 * ride along a pair of x/y curves that ends in removal. BatPath builds such a curve pair from two
 * points, ready for the curve constructor. Each constructor fills its mode's fields and then calls
 * Init, which centres the sprite and randomises its animation. Every update, Update picks the mode
 * by checking xcurve first, then swooshpos.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Shuggy
{
    class Bat : GameObject
    {
        public override bool Popable { get { return false; } }

        const float FLY_SPEED = 0.008f;
        static int MAX_DELAY = 3;
        static int MAX_FRAMES = 6;

        public static int FlyToFrames { get { return 132; } }

        static Texture2D[] imgs = new Texture2D[MAX_FRAMES];

        int framedelay;

        /*
         * Properties for a curved flight path.
         */
        Curve xcurve, ycurve;
        Vector2 curveoffset;
        /// <summary>
        /// Progress along the curves: 0 to 1 spans the path, and Update removes the bat once this
        /// passes 1.
        /// </summary>
        float curvepos;

        /*
         * Properties for a normal flight path.
         */
        float anglechange;
        float speedchange;
        float targetangle;
        Vector2? swooshpos = null;
        /// <summary>
        /// Updates that must pass before the swoop may end, so crossing targetangle early has no
        /// effect.
        /// </summary>
        int donecount = 50;

        /// <summary>
        /// A Bat with a small random starting velocity that drifts upwards.
        /// </summary>
        public Bat(Vector2 pos, float scale, LevelData levdata) : base(levdata)
        {
            this.pos = pos;
            this.scale = scale;

            // Each component falls in [-0.25, 0.25).
            vector.X = (float)(Global.rnd.NextDouble() - 0.5) * 0.5f;
            vector.Y = (float)(Global.rnd.NextDouble() - 0.5) * 0.5f;
            Init();
        }

        /// <summary>
        /// Used for Bats that fly out from "behind" blocks.
        /// </summary>
        public Bat(Vector2 pos, Vector2 vector, float scale, LevelData levdata)
            : base(levdata)
        {
            this.pos = pos;
            this.scale = scale;
            this.vector = vector;
            this.swooshpos = pos;

            // Turn per update is 0.04 to 0.12 radians and speed gain is 0.004 to 0.012; the swoop
            // ends at a heading within 0.25 of zero.
            anglechange = (float)(0.04 + 0.08 * Global.rnd.NextDouble());
            speedchange = (float)(0.004 + 0.008 * Global.rnd.NextDouble());
            targetangle = (float)(0.5 * (Global.rnd.NextDouble() - 0.5));
            Init();
        }

        /// <summary>
        /// A Bat that flies along a set curve path.
        /// </summary>
        public Bat(Curve xmove, Curve ymove, LevelData levdata)
            : base(levdata)
        {
            pos.X = xmove.Evaluate(0.0f);
            pos.Y = ymove.Evaluate(0.0f);

            scale = 1.0f;
            xcurve = xmove;
            ycurve = ymove;
            // A random offset of up to 3 units per axis is weighted most heavily mid-path in
            // Update, and a start in [-0.1, 0) staggers bats given the same curves.
            curveoffset.X = (float)(6.0 * Global.rnd.NextDouble()) - 3.0f;
            curveoffset.Y = (float)(6.0 * Global.rnd.NextDouble()) - 3.0f;
            curvepos = (float)(0.1 * Global.rnd.NextDouble()) - 0.1f;
            Init();

        }


        /// <summary>
        /// Builds a path that runs straight to the midpoint, makes one full loop whose radius is a
        /// third of the distance, then runs straight on to `to`. Point counts scale with distance:
        /// from (20,16) to (40.5,16.5) makes to (40,16) and dist 20, giving sect1 10 points per
        /// straight half, radius 6.67, sect2 41 loop points and 61 in all.
        /// </summary>
        public static void BatPath(Vector2 from, Vector2 to,
            out Curve xcurve, out Curve ycurve)
        {
            to -= new Vector2(0.5f);
            float angle = Global.VectorToAngle(to - from);
            float dist = Global.VectorToDist(to - from);

            xcurve = new Curve();
            ycurve = new Curve();

            // Keeps every section from rounding down to zero points.
            if (dist < 16)
            {
                dist = 16.0f;
            }

            int sect1 = (int)(dist * 0.5);
            dist *= 0.3333f;
            int sect2 = (int)(dist * 6.2831855f);
            int sect3 = sect1 * 2 + sect2;

            Vector2[] points = new Vector2[sect3];

            Vector2 side, side1, side2;
            int i;
            float f;

            // side is the midpoint here; the loop below uses it for both straight halves before it
            // becomes the loop centre.
            side = (from + to) * 0.5f;

            for (i = 0; i < sect1; i++)
            {
                f = ((float)i) / sect1;
                points[i] = from + (side - from) * f;
                points[sect1 + sect2 + i] = side + (to - side) * f;
            }

            // Candidate loop centres lie a quarter turn either side of the path, one radius from
            // the midpoint, so the loop passes through the midpoint.
            side1 = side + Global.AngleDistToVector(angle - 1.5707964f, dist);
            side2 = side + Global.AngleDistToVector(angle + 1.5707964f, dist);

            // The loop goes on whichever side keeps its centre deeper inside the box DistToEdge
            // measures; each branch starts at the angle pointing back to the midpoint and sweeps
            // in opposite senses.
            if (DistToEdge(side1) > DistToEdge(side2))
            {
                side = side1;

                for (i = 0; i < sect2; i++)
                {
                    float a = angle + 1.5707964f;
                    a -= 6.2831855f * i / sect2;
                    points[sect1 + i] = side + Global.AngleDistToVector(a, dist);
                }
            }
            else
            {
                side = side2;

                for (i = 0; i < sect2; i++)
                {
                    float a = angle - 1.5707964f;
                    a += 6.2831855f * i / sect2;
                    points[sect1 + i] = side + Global.AngleDistToVector(a, dist);
                }
            }

            // Keys are spread evenly over 0..1 by index, so each section's share of the time
            // matches its point count; the final key at 1 pins the end exactly on `to`, which the
            // straight run stops short of.
            for (i = 0; i < sect3; i++)
            {
                float f2 = ((float)i) / sect3;
                CurveKey cky = new CurveKey(f2, points[i].X);
                CurveKey ckx = new CurveKey(f2, points[i].Y);

                xcurve.Keys.Add(cky);
                ycurve.Keys.Add(ckx);
            }

            xcurve.Keys.Add(new CurveKey(1, to.X));
            ycurve.Keys.Add(new CurveKey(1, to.Y));

            xcurve.ComputeTangents(CurveTangent.Smooth);
            ycurve.ComputeTangents(CurveTangent.Smooth);
        }

        /// <summary>
        /// Smallest signed distance from pos to the sides of the box x 16 to 48, y 0 to 32,
        /// negative when pos is outside it.
        /// </summary>
        static float DistToEdge(Vector2 pos)
        {
            float left = pos.X - 16.0f;
            float right = 48.0f - pos.X;
            float top = pos.Y;
            float btm = 32.0f - pos.Y;

            float a = Math.Min(left, right);
            float b = Math.Min(top, btm);

            return Math.Min(a, b);
        }

        private void Init()
        {
            ab |= Flags.Animated | Flags.Heavy | Flags.Collidable;
            texstrip = GfxMain.Objects.bat;
            // Turns the given point into the sprite's centre.
            pos -= Size / 2;
            frame = Global.rnd.Next(MAX_FRAMES);
            framedelay = Global.rnd.Next(MAX_DELAY);

        }

        public override UpdateAction Update(Map map, GameObjects objects)
        {
            if (xcurve != null)
            {
                // At 0.008 per update, going from 0 to 1 takes 125 updates.
                curvepos += FLY_SPEED;
                pos.X = xcurve.Evaluate(curvepos);
                pos.Y = ycurve.Evaluate(curvepos);
                // The weight 0.5 - |0.5 - curvepos| is zero at both ends and 0.5 midway, so the
                // offset bends the middle of the path but not its end points.
                pos += curveoffset * (0.5f - Math.Abs(0.5f - curvepos));

                if (curvepos > 1.0f)
                {
                    return UpdateAction.Remove;
                }

            }
            else if (swooshpos != null)
            {
                float angle = Global.VectorToAngle(vector);
                float dist = Global.VectorToDist(vector);
                float prevangle = angle;
                angle -= anglechange;
                dist += speedchange;

                // The swoop ends once donecount is spent and the target heading lies between the
                // old and new headings; from the next update on, the else branch drifts the bat.
                if (donecount == 0 && Global.AngleGT(targetangle, prevangle)
                    && Global.AngleLT(targetangle, angle))
                {
                    swooshpos = null;
                }

                vector = Global.AngleDistToVector(angle, dist);

                if (donecount > 0)
                {
                    donecount--;
                }
            }
            else
            {
                vector.Y -= 0.01f;
            }

            // Curve bats take their position directly from the curves, so only the other two modes
            // integrate vector.
            if (xcurve == null)
            {
                pos += vector * scale;
            }

            // Each of the 6 frames shows for 3 updates before the frame index wraps to 0.
            if (++framedelay == MAX_DELAY)
            {
                framedelay = 0;

                if (++frame == MAX_FRAMES)
                {
                    frame = 0;
                }
            }

            return base.Update(map, objects);
        }


    }

}
