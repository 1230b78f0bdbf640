/*
 * Drives a small decorative sprite that wanders within [minx, maxx] horizontally, and vertically
 * from zero down to the map height, or the screen height when there is no map. Update switches
 * between a Moving state and two turning states. Moving nudges the sprite along its heading every
 * fourth frame. Turning changes the heading until it points back into the area, then randomly
 * resumes movement. Draw and DrawToScreen both render with the same angle, so the sprite faces the
 * way it travels.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Shuggy
{
    class Critter : GameObject
    {
        /// <summary>
        /// Number of critter textures; the constructor picks one at random.
        /// </summary>
        private const int CRITTERS_COUNT = 3;
        private const int FRAME_DELAY = 3;
        private const int FRAME_COUNT = 4;

        enum Action
        {
            Moving,
            RotateClock,
            RotateAntiClock
        };

        int critter;
        Action action;
        float angle;
        float minx, maxx;
        int framedelay;
        private const float MOVE_DIST = 0.0012f;
        private const float ANGLE_CHANGE = 0.02f;
        public override bool Popable
        {
            get
            {
                return false;
            }
        }

        //---------------------------------------------------------------------
        public Critter(Vector2 pos, float minx, float maxx, LevelData levdata)
            : base(levdata)
        {
            ab |= (Flags.AvoidHoles | Flags.PhysicsCollide | Flags.DontSpeedupOnEnemyCollision | Flags.AllowWarpTransport);
            this.pos = pos;
            depth = 0.7f;
            critter = Global.rnd.Next(CRITTERS_COUNT);
            texstrip = GfxMain.Objects.critters[critter];
            // Next(3) matches the three Action members, so every roll is a valid state.
            action = (Action)Global.rnd.Next(3);
            angle = (float)(Global.rnd.NextDouble() * Math.PI * 2.0);
            this.minx = minx;
            this.maxx = maxx;
        }

        //---------------------------------------------------------------------
        public override UpdateAction Update(Map map, GameObjects objects)
        {
            float miny = 0.0f;
            float maxy = Global.screenHeight;

            if (map != null)
                maxy = map.MapHeight;

            if (action == Action.Moving)
            {
                vector = Vector2.Zero;

                // Post-decrement makes this fire every FRAME_DELAY + 1 frames: from 0 it fires and
                // resets to 3, then counts 3, 2, 1, 0 before firing again. The sprite therefore
                // animates and steps once per four frames and has a zero vector in between.
                if (framedelay-- == 0)
                {
                    framedelay = FRAME_DELAY;
                    if (++frame == FRAME_COUNT)
                        frame = 0;
                    // Angle 0 points up the screen (negative Y) and grows clockwise. The step
                    // scales with texture width: a 32-wide sprite moves 0.0012 * 32 = 0.0384 per
                    // step on a map, and 32 times that without one.
                    vector.X = MOVE_DIST * (float)Math.Sin(angle);
                    vector.Y = -MOVE_DIST * (float)Math.Cos(angle);
                    if (map == null) vector *= 32.0f;

                    vector *= texstrip[0].Width;
                }

                // A 1-in-120 chance each frame, or leaving the bounds, stops the sprite, clamps it
                // exactly onto the edge and starts a turn in a random direction. The exact clamp
                // is what lets the equality tests below tell which edge it sits on.
                if (Global.rnd.Next(120) == 23 || pos.X < minx || pos.X > maxx || pos.Y < miny || pos.Y > maxy)
                {
                    vector = Vector2.Zero;
                    if (pos.X < minx) pos.X = minx;
                    if (pos.X > maxx) pos.X = maxx;
                    if (pos.Y < miny) pos.Y = miny;
                    if (pos.Y > maxy) pos.Y = maxy;
                    if (Global.rnd.Next(2) == 0)
                        action = Action.RotateAntiClock;
                    else
                        action = Action.RotateClock;
                }
            }
            else
            {
                // While clamped to an edge, turning continues until the heading leads away from
                // it. At minx the angle must be at most π (heading right). At maxx it must be at
                // least π (heading left). At miny it must lie in [π, 1.5π]. At maxy it must lie
                // outside (π, 1.5π).
                bool radiansdone = true;

                if (action == Action.RotateClock)
                {
                    angle += ANGLE_CHANGE;
                    if (FltCmp.GE(angle, MathHelper.TwoPi))
                        angle -= MathHelper.TwoPi;
                }
                else
                {
                    angle -= ANGLE_CHANGE;
                    if (FltCmp.LT(angle, 0.0f))
                        angle += MathHelper.TwoPi;
                }

                // check closeness to radian
                if (pos.X == minx && angle > MathHelper.Pi)
                    radiansdone = false;

                if (pos.X == maxx && angle < MathHelper.Pi)
                    radiansdone = false;

                if (pos.Y == miny)
                    if (angle < MathHelper.Pi || angle > MathHelper.Pi + MathHelper.PiOver2)
                        radiansdone = false;

                if (pos.Y == maxy && angle > MathHelper.Pi && angle < MathHelper.Pi + MathHelper.PiOver2)
                    radiansdone = false;

                // Once the heading is acceptable, each frame has a 1-in-50 chance to resume
                // moving, so turns run on for a random extra time.
                if (radiansdone && Global.rnd.Next(50) == 23)
                    action = Action.Moving;
            }

            Move(map, objects);
            return base.Update(map, objects);
        }

        //---------------------------------------------------------------------
        public override void Draw(RenderOpts render, Map map)
        {
            Draw(render, map, Color.White, Vector2.One, angle);
        }

        public void DrawToScreen(SpriteBatch batch)
        {
            ShugTex image = texstrip[frame];
            image.Draw(batch, pos, Color.White, angle, image.Centre);
        }


        //---------------------------------------------------------------------
        public override void ShuntDown(Map map, float amount)
        {
            // Unlike Update, this dereferences map, so it needs a non-null map. A sprite pushed
            // below the bottom wraps up by one map height.
            base.ShuntDown(map, amount);
            if (pos.Y > map.MapHeight)
                pos.Y -= map.MapHeight;
        }
    }
}
