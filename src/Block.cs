/*
 * A block that falls under gravity, rises in floating areas and is shoved by heavy objects.
 * Collide runs first: when a heavy object at least as large as the block presses into one of its
 * sides, it sets the block's velocity on that axis to the object's size and raises a matching
 * just-hit flag. The next Update moves the block, then settles velocity on each blocked axis,
 * applies gravity, friction and buoyancy, plays sounds, and clears both flags.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Shuggy
{
    class Block : GameObject
    {
        public Block(LevelReader reader,LevelData levdata)
        : base(reader,levdata)
        {
            texstrip = GfxMain.Objects.block;
      
            ab &= ~Flags.AddWave;
            ab |= Flags.HitLava | Flags.HitUpDown;
        
            stick = Direction.Down;
        }

        public override UpdateAction Update(Map map, GameObjects objects)
        {
            // The returned bits are treated as the axes on which this move was stopped.
            Direction dirn = Move(map,objects);
            // Taken before any damping, so both sound checks use the speed the block had when it
            // struck.
            Vector2 oldvector = vector;

            if ((dirn & Direction.Left) != 0 || (dirn & Direction.Right) != 0)
            {
                // A push that ends against something stops dead; any other horizontal stop keeps
                // 30% of the speed, so 0.1 becomes 0.03.
                if (justhithor)
                {
                    vector.X = 0;
                    justhithor = false;
                }
                else
                    vector.X *= 0.3f;
            }
            if ((dirn & Direction.Up) != 0 || (dirn & Direction.Down) != 0)
            {
                if (justhitver)
                {
                    vector.Y = 0;
                    justhitver = false;
                }
                else
                {
                    vector.Y *= 0.3f;
                    // A block at rest gains 0.01 per update and is damped each time, staying near
                    // 0.014, so only a real fall past 0.02 plays the landing sound.
                    if (oldvector.Y > 0.02f)
                        Global.soundman.PlaySound("drop_reciever",Centre);
                }
            }
            vector.Y += 0.01f;

            vector.X = Global.TendToZero(vector.X, 0.005f);

            // Buoyancy outweighs the 0.01 gravity, so the net change is 0.01 upward per update,
            // and rising speed is capped at 0.2.
            if (map.AmIFloating(pos,Size))
            {
                vector.Y -= 0.02f;
                if (vector.Y < -0.2f)
                    vector.Y = -0.2f;
            }

            // The flag survives to here only if Collide set it and the move did not stop
            // horizontally.
            if (justhithor && Math.Abs(oldvector.X) > 0.02f)
                Global.soundman.PlaySound("kick_box",Centre);
            
            justhithor = false;
            justhitver = false;

            return base.Update(map,objects);
        }

        /// <summary>
        /// Set by Collide and cleared at the end of every Update, so a push affects only one
        /// update.
        /// </summary>
        bool justhithor = false;
        bool justhitver = false;

        public override bool Collide(GameObject obj, Vector2 pos, Vector2 size, Direction dirn, out float newpos)
        {
            if (obj.Heavy && obj.Scale >= scale)
            {
                // For a push to the right, the pusher's right edge must be past this block's left
                // edge while its left edge is still before it.
                if (dirn == Direction.Right && HorLineUp(pos, size) &&
                     FltCmp.GT(pos.X + size.X,this.pos.X) && FltCmp.LT(pos.X,this.pos.X))
                {
                    vector.X = size.X;
                    justhithor = true;
                }
                if (dirn == Direction.Left && HorLineUp(pos, size) &&
                     FltCmp.GT(pos.X + size.X, this.pos.X + Size.X) && FltCmp.LT(pos.X, this.pos.X + Size.X))
                {
                    vector.X = -size.X;
                    justhithor = true;
                }
                if (dirn == Direction.Down && VerLineUp(pos, size) &&
                     FltCmp.GT(pos.Y + size.Y, this.pos.Y) && FltCmp.LT(pos.Y, this.pos.Y))
                {
                    vector.Y = size.Y;
                    justhitver = true;
                }
                if (dirn == Direction.Up && VerLineUp(pos, size) &&
                    FltCmp.GT(pos.Y + size.Y, this.pos.Y + Size.Y) && FltCmp.LT(pos.Y, this.pos.Y + Size.Y))
                {
                    vector.Y = -size.Y;
                    justhitver = true;
                }
            }
            return base.Collide(obj, pos, size, dirn, out newpos);
        }

        /// <summary>
        /// Sets only the horizontal speed and leaves the just-hit flags alone, so the flick then
        /// slows through the normal friction and damping.
        /// </summary>
        public void Flick(float xvect)
        {
            vector.X = xvect;
        }

        protected static Texture2D[] imgs = new Texture2D[1];
    }
}
