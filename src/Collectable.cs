/*
 * A game object that can be picked up, carried and set down. While free, each Update moves it,
 * softens its landing and adds a small constant downward pull. StartCarry marks it carried and
 * plays the pickup sound. Each later Carry call drags it toward the carrier's point with walls
 * ignored. EndCarry releases it and moves it to a given fallback spot if it overlaps solid map
 * squares.
 */
#region Using Directives
using System;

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
    class Collectable : GameObject
    {
        private bool startcarry = false;
        private bool carried = false;

        public bool Carried
        {
            get
            {
                return carried;
            }
        }

        protected string pickupsound = "StoneBlock_Lift";
        protected string dropsound = "StoneBlock_Place";

        public Collectable(LevelData levdata)
            :base(levdata)    
        {
            // Both constructors set the same flags and downward stick, so objects built in code
            // and objects read from a level behave alike.
            ab |= Flags.Collectable | Flags.StickToGround;
            ab &= ~Flags.Base;
            stick = Direction.Down;
        }

        public Collectable(LevelReader reader, LevelData levdata)
            : base(reader, levdata)
        {
            ab |= Flags.Collectable | Flags.StickToGround;
            ab &= ~Flags.Base;
            stick = Direction.Down;
        }

        public override UpdateAction Update(Map map, GameObjects objects)
        {
            Direction dir = Move(map, objects);

            // When Move reports contact below, a vertical speed under -0.05 plays the drop sound.
            // The vertical speed is then cut to 30%, so 0.5 becomes 0.15.
            if ((dir & Direction.Down) != 0)
            {
                if (vector.Y < -0.05f)
                {
                    Global.soundman.PlaySound(dropsound);
                }
                vector.Y *= 0.3f;
            }

            // This is added every update, contact or not, so a resting object keeps pressing down
            // by 0.01 per step.
            vector.Y += 0.01f;

            return base.Update(map, objects);
        }

        public virtual void Carry(Map map, GameObjects objects, Vector2 pos, GameObject carrier)
        {
            if (startcarry)
            {
                // On the first call after StartCarry, the object jumps so its centre sits on pos,
                // with no sweep through the map.
                this.pos = pos - new Vector2(Size.X / 2, Size.Y / 2);
                startcarry = false;
            }
            else
            {
                Vector2 apos = pos - new Vector2(Size.X / 2, Size.Y / 2);
                vector = apos - this.pos;
                Direction dir = Up;
                // The world-space offset turns a quarter turn, (x, y) to (y, -x), once for each
                // right shift needed to bring Up down to Direction.Up. If Up already is
                // Direction.Up, it is left as is; one shift turns (3, 1) into (1, -3).
                while (dir != Direction.Up)
                {
                    dir = (Direction)((int)dir >> 1);
                    float temp = vector.Y;
                    vector.Y = -vector.X;
                    vector.X = temp;
                }

                // ThroughWalls and the static movecarry flag are on only for this one Move and are
                // cleared right after it.
                ab |= GameObject.Flags.ThroughWalls;
                GameObject.movecarry = true;
                Move(map, objects, carrier);
                GameObject.movecarry = false;
                ab &= ~GameObject.Flags.ThroughWalls;
            }

            // The velocity is cleared so no carry motion leaks into the next Update.
            vector = Vector2.Zero;
        }

        public virtual bool StartCarry()
        {
            // A second pickup is refused and plays no sound.
            if (carried)
                return false;

            Global.soundman.PlaySound(pickupsound);

            startcarry = true;
            carried = true;

            return true;
        }

        public virtual void EndCarry(Map map, Vector2 unblockpos)
        {
            int left = (int)pos.X;
            int top = (int)pos.Y;
            int right = (int)(pos.X + Size.X);
            int bottom = (int)(pos.Y + Size.Y);

            // An edge landing exactly on a whole number only touches the next square, so it is
            // pulled back by one. At X 2.0 with width 1 only square 2 is checked, while at X 2.5
            // squares 2 and 3 are.
            if (right == pos.X + Size.X)
                right--;
            if (bottom == pos.Y + Size.Y)
                bottom--;

            for (int y = top; y <= bottom; ++y)
            {
                for (int x = left; x <= right; ++x)
                {
                    // Any solid square under the object moves it to unblockpos, and the loop goes
                    // on checking the original bounds.
                    if (map.SolidSquare(x, y))
                        pos = unblockpos;
                }
            }

            carried = false;
        }
    }
}
