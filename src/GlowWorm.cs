/*
 * A hazard that drifts at random across the map. Each update adds a small random acceleration,
 * caps the speed on each axis, moves the position directly and keeps it inside the map bounds. The
 * acceleration is re-rolled on average once every 30 updates.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Shuggy
{
    class GlowWorm : GameObject
    {
        public override bool Popable { get { return false; } }

        /// <summary>
        /// Speed is capped at ±0.02 per axis, and the acceleration lies within ±0.001.
        /// </summary>
        private const float MAX_SPEED = 2.0f / 100;
        private const float MAX_CHANGE = 0.2f / 100;

        private Vector2 vectorChange;

        public GlowWorm(Vector2 pos, LevelData levdata)
            : base(levdata)
        {
            this.pos = pos;
            ab &= ~Flags.AddStar;
            ab |= Flags.KillPlayer | Flags.HitLava;
            texstrip = GfxMain.Objects.glowworms;
            frame = Global.rnd.Next(6);
            NewDirection();
        }

        private void NewDirection()
        {
            // NextDouble gives a value in [0, 1), so each axis gets a value in [−0.5, 0.5) times
            // 0.002.
            vectorChange.X = (float)(Global.rnd.NextDouble() - 0.5) * MAX_CHANGE;
            vectorChange.Y = (float)(Global.rnd.NextDouble() - 0.5) * MAX_CHANGE;
        }

        public override UpdateAction Update(Map map, GameObjects objects)
        {
            vector += vectorChange;
            vector.X = MathHelper.Clamp(vector.X, -MAX_SPEED, MAX_SPEED);
            vector.Y = MathHelper.Clamp(vector.Y, -MAX_SPEED, MAX_SPEED);

            // Any single value out of 30 gives a 1-in-30 chance per update.
            if (Global.rnd.Next(30) == 16)
                NewDirection();

            pos += vector;

            // Only the position is clamped and velocity is left as it is, so the worm stays
            // against an edge until its acceleration turns it away.
            if (pos.X < 0)
                pos.X = 0;
            if (pos.Y < 0)
                pos.Y = 0;
            if (pos.X > map.MapWidth)
                pos.X = map.MapWidth;
            if (pos.Y > map.MapHeight)
                pos.Y = map.MapHeight;

            return base.Update(map, objects);
        }
    }
}
