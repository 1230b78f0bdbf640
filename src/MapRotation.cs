using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Graphics;

namespace Shuggy
{
    // Class that allows the level to be rotated about a point
    // given a certain angle
    class MapRotation
    {
        public enum State
        {
            None,   // nothing
            Start,  // just started
            /// <summary>
            /// Returned once, when the angle first reaches 45 degrees.
            /// </summary>
            FlipMap,// when half flipped, flip the actual map 180 degrees
            Done
        };

        #region Fields
        // Co-ords of the top left and bottom right of the rotating area,
        // given by the editor object
        Vector2 tl;
        Vector2 br;

        /////////////////////
        // PUBLIC PROPERTIES
        /////////////////////
        public Vector2 Tl
        {
            get { return tl; }
        }

        public Vector2 Br
        {
            get { return br; }
        }

        public bool Clockwise
        {
            get { return clockwise; }
        }

        public State LastState { get { return laststate; } }
        /////////////////////

        // Clock = clockwise or not
        bool clockwise;

        // Matrix to translate the points when rotating
        Matrix translate;

        // Angle of rotation
        float angle;
        // Speed of rotation - used for swoopy rotation
        float speed;

        // State of the rotation - monitor when the camera should start
        // following again (at 45 degrees) and the level should swap 
        // over (at 90 degrees)
        State laststate;

        // First turn
        bool first = true;
        #endregion

        public MapRotation(Vector2 tl, Vector2 br, bool clock)
        {
            this.tl = tl;
            this.br = br;
            this.clockwise = clock;

            angle = 0.0f;

            // Matrix that moves the origin to the centre of the rotating
            // region
            translate = Matrix.CreateTranslation((br.X + tl.X) / 2,
                                                    (br.Y + tl.Y) / 2, 0);

            // The sound plays when the rotation is created, before any update runs.
            Global.soundman.PlaySound("flip_screen");
        }

        /////////////////////
        // SWOOPY UPDATE
        /////////////////////
        // Rotate the screen with a swoopy motion
        public State UpdateSwoopy()
        {
            // A local that hides the field; the field is kept in step so LastState follows it.
            State laststate = State.None;

            // If starting, update accordingly
            if (angle == 0)
                laststate = State.Start;

            this.laststate = laststate;

            // Whereas regular update causes a straight rotation, by
            // implementing a formula, the rotation speeds up then
            // slows down when rotating the last few degrees
            speed += (0.018f) * (MathHelper.PiOver2 - angle);
            // Damping stops the spring from overshooting far. From rest, the first step is 0.018 *
            // 1.571 = 0.028, then 0.025 after damping.
            speed *= 0.9f;

            angle += speed;

            // When the rotation speed is slower, snap to final angle and exit
            if (angle > MathHelper.Pi * 0.499f && angle < MathHelper.Pi * 0.501f
                && System.Math.Abs(speed) < 0.01f)
            {
                // Snaps only within about 0.18 degrees of 90 degrees while moving slower than 0.01
                // rad per update.
                angle = MathHelper.PiOver2;
                this.laststate = State.Done;
                return State.Done;
            }

            // The first flag keeps this to a single FlipMap per rotation, even if the spring
            // swings back below 45 degrees.
            if (angle >= System.Math.PI / 4 && first)
            {
                first = false;
                this.laststate = State.FlipMap;
                return State.FlipMap;
            }

            return laststate;
        }
        /////////////////////

        /////////////////////
        // REGULAR UPDATE
        /////////////////////
        // Update the rotation by incrementing the angle (side stepping
        // the transorm angle so that 0 doesn't mean no rotation).
        // If the increment is at 45 degrees, return FlipMap to indicate that
        // the map should be transformed to its one eighty, since that is where
        // the turning stops anyway
        public State Update()
        {
            State laststate = State.None;

            // If starting, update accordingly
            if (angle == 0)
                laststate = State.Start;

            this.laststate = laststate;

            // At 0.1 rad per update, FlipMap comes on the 8th update (0.8 > 0.785) and Done on the
            // 16th (1.6, clamped to pi/2).
            angle += 0.1f;

            if (angle >= MathHelper.PiOver2)
            {
                angle = MathHelper.PiOver2;
                this.laststate = State.Done;
                return State.Done;
            }

            if (angle >= System.Math.PI / 4 && first)
            {
                first = false;
                this.laststate = State.FlipMap;
                return State.FlipMap;
            }

            return laststate;
        }
        /////////////////////

        public bool Hit(Vector2 pos)
        {
            // Half-open bounds; Rotate below uses closed bounds, so points on the bottom or right
            // edge pass Rotate but fail Hit.
            return pos.X >= tl.X && pos.X < br.X &&
                pos.Y >= tl.Y && pos.Y < br.Y;
        }

        // Translate a point that is within the rotating area and update
        // the parameter passed.  Otherwise, return 0 for angle and do
        // not update the point
        public float Rotate(ref Vector2 pos, bool render = false)
        {
            float rotateangle = this.angle;

            // If the point is outside of the rotate zone, return 0
            if (pos.X < tl.X || pos.X > br.X || pos.Y < tl.Y || pos.Y > br.Y)
                return 0;

            // If rendering the screen, return the correct angle
            if (render)
            {
                // If it's the second stage of rotation, undo the transition to stage 2
                if (!first)
                {
                    // After FlipMap the map itself has been turned, so the drawn angle runs from
                    // -45 to 0 degrees instead of 45 to 90.
                    rotateangle -= MathHelper.PiOver2;
                }

                if (!clockwise)
                    rotateangle = -rotateangle;
            }
            // Otherwise, return the angle of the rotation at the end
            else
            {
                // Outside rendering, the point is mapped to where it ends up after a full quarter
                // turn.
                if (clockwise)
                    rotateangle = MathHelper.PiOver2;
                else
                    rotateangle = -MathHelper.PiOver2;
            }

            // Using matrix operations, translate the point back to 0, 0, rotate, then
            // translate back to where it should be
            pos = Vector2.Transform(pos, Matrix.Invert(translate));
            // XNA's CreateRotationZ treats a positive angle as counter-clockwise in a y-up system,
            // which looks clockwise on a y-down screen.
            pos = Vector2.Transform(pos, Matrix.CreateRotationZ(rotateangle));
            pos = Vector2.Transform(pos, translate);

            return rotateangle;
        }
    }
}
