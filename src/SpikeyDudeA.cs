/*
 * Controls a spiked enemy that swings its hands like a pendulum with a growing amplitude and rocks
 * side to side. At full amplitude it lets go, rolls as a ball in one direction, slows until its
 * face is upright, and then grabs on again. The base Update runs first for the hand fade, and
 * gravity with Move is applied every frame.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Shuggy
{
    class SpikeyDudeA : SpikeyDude
    {
        private const float SLOW_SPEED = 0.05f;
        private const float BALL_DECEL = 0.001f;
        private const float MAX_SWING = 0.8f;

        private bool right;
        private bool freespin;
        private bool headlocked;
        
        private float handswing;
        private float handswingdist;

        public SpikeyDudeA(LevelReader reader, LevelData levdata) : base(reader, levdata)
        {
            // Horizontal speed is not capped, and collisions use the bounce behaviour.
            ab &= ~Flags.CapVectorX;
            ab |= Flags.BounceVector;
            frame = startframe = 0;

            handson = true;

            right = random.Next(2) == 0;
        }

        /// <summary>
        /// Rolling uses angle change equal to distance over radius, taking half of Size.X as the
        /// radius.
        /// </summary>
        public override UpdateAction Update(Map map, GameObjects objects)
        {
            base.Update(map, objects);

            if (levdata.gameFrame == 0)
            {
                handson = true;
            }
            double oldhandswing;

            if (freespin)
            {
                if (!headlocked)
                {
                    angle += vector.X / (Size.X / 2.0f);
                }

                // Once slow, the head locks only when the angle has just wrapped past a full turn,
                // which brings the face upright.
                if (FltCmp.LT(Math.Abs(vector.X), SLOW_SPEED))
                {
                    if (FltCmp.LT(angle, 0.0f) || FltCmp.GE(angle, MathHelper.TwoPi))
                    {
                        angle = 0.0f;
                        headlocked = true;
                    }
                }
                // Between dropping below SLOW_SPEED and locking, speed is held rather than
                // reduced, so the ball always rolls on to the upright point.
                if (headlocked || FltCmp.GE(Math.Abs(vector.X), SLOW_SPEED))
                {
                    vector.X = Global.TendToZero(vector.X, BALL_DECEL);
                }
                // Locking sets the angle to 0 in the same frame, so this reset runs at once and
                // picks a new direction.
                if (headlocked && FltCmp.EQ(angle, 0.0f))
                {
                    handangle = 0;
                    handdist = 1;
                    handswing = 0;
                    handswingdist = 0;
                    freespin = false;
                    handson = true;
                    headlocked = false;

                    right = random.Next(2) == 0;
                }
            }
            else
            {
                oldhandswing = handswing;

                // The phase advances 0.06 rad per frame and the amplitude grows 0.003 per frame,
                // reaching MAX_SWING after about 267 frames.
                handswing += 0.06f;
                handswing = Global.AngleInRange(handswing);

                handswingdist += 0.003f;
                if (handswingdist > MAX_SWING)
                {
                    handswingdist = MAX_SWING;
                }

                handangle = (float)(handswingdist * Math.Sin(handswing));

                // At full amplitude, the hands let go when the phase crosses 3π/2 for right or π/2
                // for left. Both the old and new phase are tested, so the crossing is caught
                // exactly once.
                if (handswingdist == MAX_SWING && right && oldhandswing < 3.0f * MathHelper.PiOver2 && handswing > 3.0f * MathHelper.PiOver2)
                    handson = false;

                if (handswingdist == MAX_SWING && !right && oldhandswing < MathHelper.PiOver2 && handswing > MathHelper.PiOver2)
                    handson = false;

                // Free spin starts half a swing later, at the crossing where speed is at its peak
                // in the chosen direction, about ±0.16.
                if (!handson && right && oldhandswing < MathHelper.PiOver2 && handswing > MathHelper.PiOver2)
                    freespin = true;

                if (!handson && !right && oldhandswing < 3.0f * MathHelper.PiOver2 && handswing > 3.0f * MathHelper.PiOver2)
                    freespin = true;

                vector.X = handswingdist * (float)(Math.Sin(handswing) * 0.2);

                angle += vector.X / (Size.X / 2.0f);
            }

            angle = Global.AngleInRange(angle);

            // Gravity adds 0.01 per frame, and landing halves the vertical speed.
            vector.Y += 0.01f;
            Direction dir = Move(map, objects);
            if ((dir & Direction.Down) != 0)
            {
                vector.Y /= 2.0f;
            }

            return UpdateAction.None;
        }
    }
}
