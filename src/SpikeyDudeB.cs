/*
 * Controls a spiked enemy that rolls along the floor. It accelerates in its current direction up
 * to a speed cap, turns its face with its horizontal movement, and reverses when it hits a wall.
 * Its starting direction is random but fixed, and it is restored on the first game frame.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Shuggy
{
    class SpikeyDudeB : SpikeyDude
    {
        private const float ACCELERATION = 0.002f;
        private const float MAX_SPEED = 0.4f;
        private bool right;
        private bool startright;

        public SpikeyDudeB(LevelReader reader, LevelData levdata) : base(reader, levdata)
        {
            // Sticks to the floor below it.
            frame = startframe = 1;
            startright = right = random.Next(2) == 0;
            stick = Direction.Down;
        }

        public override UpdateAction Update(Map map, GameObjects objects)
        {
            base.Update(map, objects);

            if (levdata.gameFrame == 0)
            {
                right = startright;
            }

            if (right)
            {
                // Speeds up by 0.002 per frame, so it takes 200 frames from rest to reach
                // MAX_SPEED.
                vector.X += ACCELERATION;
                if (FltCmp.GE(vector.X, MAX_SPEED))
                {
                    vector.X = MAX_SPEED;
                }
            }
            else
            {
                vector.X -= ACCELERATION;
                if (FltCmp.LE(vector.X, -MAX_SPEED))
                {
                    vector.X = -MAX_SPEED;
                }
            }

            vector.Y += 0.01f;
            Direction dir = Move(map, objects);
            angle += vector.X;
            if ((dir & Direction.Down) != 0)
            {
                vector.Y /= 2.0f;
            }

            // Any side collision flips the direction, and the speed then eases through zero to the
            // opposite cap.
            if ((dir & Direction.Left) != 0
                || (dir & Direction.Right) != 0)
                right = !right;

            return UpdateAction.None;
        }
    }
}
