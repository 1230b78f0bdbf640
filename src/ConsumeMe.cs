/*
 * A pickup that swings like a pendulum around its start position and makes the player grow or
 * shrink on contact. A boolean read from the level picks the effect: frame 0 grows and frame 1
 * shrinks. After a hit, appearCount is set to 200 and counts down once per update; the pickup is
 * hidden while the count is 50 or more and fades in below that.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Shuggy
{
    class ConsumeMe : GameObject
    {
        public ConsumeMe(LevelReader reader, LevelData levdata)
            : base(reader, levdata)
        {
            ab |= Flags.KillPlayer | Flags.HitLava;
            texstrip = GfxMain.Objects.consume;
            // A false value selects frame 1, the shrink version.
            if (!reader.ReadBoolean())
                frame = 1;
        }

        private int appearCount;
        private float angle;
        private float renderangle;

        public override UpdateAction Update(Map map, GameObjects objects)
        {
            if (appearCount > 0)
                appearCount--;

            angle = MathHelper.WrapAngle(angle + 0.1f);
            // Angle runs over (-π, π], so 0.6·(|angle| − π/2) swings back and forth between about
            // −0.94 and +0.94 radians.
            if (angle > 0)
                renderangle = 0.6f * (angle - MathHelper.PiOver2);
            else
                renderangle = 0.6f * (-angle - MathHelper.PiOver2);
            Vector2 newpos = startpos + 0.8f * Global.AngleDistToVector(renderangle,1);
            newpos.Y += 0.5f;

            // Velocity is set to the gap to the arc point, so Move carries the pickup onto the
            // arc.
            vector = newpos - pos;
            Move(map, objects);

            return base.Update(map, objects);
        }

        public override void Draw(RenderOpts render, Map map)
        {
            if (appearCount < 50)
            {
                // Opacity rises from 0 at a count of 50 to 1 at 0; a count of 25 gives 0.5.
                alpha = 1 - appearCount / 50f;
                Draw(render, map,Color.White,Vector2.One,renderangle);
            }
        }

        public override HitAction PlayerHit()
        {
            // A new hit is taken once the count drops below 20, while the pickup is still fading
            // in.
            if (appearCount < 20)
            {
                appearCount = 200;
                if (frame == 0)
                {
                    Global.soundman.PlaySound("get_big");
                    return HitAction.Grow;
                }
                Global.soundman.PlaySound("get_small");
                return HitAction.Shrink;
            }
            return HitAction.None;
        }
    }
}
