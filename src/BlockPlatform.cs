/*
 * Moves a pushable 4x4 block platform steered by four activation handles, one per direction. Other
 * objects get a handle through GetHandle and activate it. Each Update reads and clears all four
 * handles and speeds each axis toward the requested direction or lets it slow toward zero. It then
 * moves the platform and starts or stops the move sound when the platform changes between moving
 * and not moving.
 */
using System;
using Microsoft.Xna.Framework;

namespace Shuggy
{
    class BlockPlatform : GameObject
    {
        class BlockHandle : Activated
        {
            public BlockHandle(LevelData levdata) : base(levdata)
            {
            }
            /// <summary>
            /// Reads the activation flag and clears it, so one activation counts for one Update
            /// unless it is set again before the next one.
            /// </summary>
            public bool IsActive()
            {
                bool ret = active;

                active = false;
                return ret;
            }
        }

        BlockHandle[] handles = new BlockHandle[4];
        const float ACCELL = 0.002f;
        const float DECELL = 0.01f;
        const float MAX_SPEED = 0.1f;
        bool lastmoving = false;
        SoundEffect movingeffect;

        public override bool Popable
        {
            get
            {
                return false;
            }
        }


        public BlockPlatform(LevelReader reader, LevelData levdata, int frame) 
            : base(reader, levdata)
        {
            this.ab |= Flags.Pushable | Flags.PushAbove;
            this.texstrip = GfxMain.Objects.blockplatform;
            this.frame = frame;

            this.NormalSize = new Vector2(4, 4);
            this.depth = 0.40f;

            for (int n = 0; n < 4; n++)
            {
                handles[n] = new BlockHandle(levdata);
            }
        }

        public override GameObject.UpdateAction Update(Map map, GameObjects objects)
        {
            bool up = handles[0].IsActive();
            bool down = handles[1].IsActive();
            bool left = handles[2].IsActive();
            bool right = handles[3].IsActive();
            bool moving = up || down || left || right;

            // Up wins over down when both are set. At 0.002 per update the speed reaches the 0.1
            // cap after 50 updates. With no input it falls by 0.01 per update, so it takes 10
            // updates to stop from full speed.
            if (up)
            {
                if ((vector.Y -= ACCELL) < -MAX_SPEED) { vector.Y = -MAX_SPEED; }
            }
            else if (down)
            {
                if ((vector.Y += ACCELL) > MAX_SPEED) { vector.Y = MAX_SPEED; }                
            }
            else
            {
                vector.Y = Global.TendToZero(vector.Y, DECELL);
            }
            if (left)
            {
                if ((vector.X -= ACCELL) < -MAX_SPEED) { vector.X = -MAX_SPEED; }
            }
            else if (right)
            {
                if ((vector.X += ACCELL) > MAX_SPEED) { vector.X = MAX_SPEED; }
            }
            else
            {
                vector.X = Global.TendToZero(vector.X, DECELL);
            }

            Direction dirn = Move(map, objects);
            // Any non-None result from Move clears moving, so the sound stops even while a handle
            // is still active.
            if(dirn != Direction.None)
            {
                moving = false;
            }

            // The sound starts only when the platform begins moving and stops only when it stops,
            // and movingeffect keeps the playing instance for that Stop call.
            if(moving && !lastmoving)
            {
                movingeffect = Global.soundman.PlaySound("StonePlatformMove");
            }
            if(!moving && lastmoving)
            {
                movingeffect.Stop(true);
            }

            lastmoving = moving;

            return base.Update(map, objects);
        }

        public Activated GetHandle(Direction dirn)
        {
            if (dirn == Direction.Up) { return handles[0]; }
            if (dirn == Direction.Down) { return handles[1]; }
            if (dirn == Direction.Left) { return handles[2]; }
            if (dirn == Direction.Right)  { return handles[3]; }
            return null;
        }
    }
}
