/*
 * Shared movement for the player's characters and enemies. Each update, a subclass calls Move with
 * input bits; Move turns them into velocity for running, jumping and gravity, moves through the
 * map, and reacts to what it hit by landing with dust and sound, stepping over low obstacles, or
 * ending a jump at a ceiling. charflags carries facing, ground contact and jump powers from one
 * update to the next. turnAngle drives a turn animation that Draw shows by squashing the sprite
 * horizontally. Walk frames advance with distance covered, and a selection ring fades out after
 * Highlight is set.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Shuggy
{
    /// <summary>
    /// GameCharacter defines common methods moving the player and enemies 
    /// </summary>
    class GameCharacter : GameObject
    {
        /// <summary>
        /// State flags of a GameCharacter
        /// </summary>
        protected enum Flags
        {
            Face_Left   = 1,
            On_Solid    = 2,
            /// <summary>
            /// Prevents the character from running and jumping
            /// </summary>
            Cant_Move   = 4,
            /// <summary>
            /// Super_Jump lets a held jump in mid-air cut gravity to a fifth, and a fresh press in
            /// the air stops the fall; Mega_Jump lets a fresh press jump even off the ground.
            /// </summary>
            Super_Jump  = 8,
            Mega_Jump   = 16,
            /// <summary>
            /// Raises the maximum running speed.
            /// </summary>
            Power_Jump  = 32,
            Flip_Image  = 64,
        }

        /// <summary>
        /// Bit values that combine with |, as the two compound members show.
        /// </summary>
        public enum Movement
        {
            None            = 0x00,
            Left            = 0x01,
            Right           = 0x02,
            Jump            = 0x04,
            ActionPrimary   = 0x08,
            Up              = 0x10,
            Down            = 0x20,
            ActionSecondary = 0x40,
            MoveLeftJump    = Left | Jump,
            MoveRightJump   = Right | Jump,
        }

        /// <summary>
        /// Enemies start with only Flip_Image; the protected constructor replaces the whole set.
        /// </summary>
        protected Flags charflags = Flags.Flip_Image;
        protected Color charcolor = Color.White;
        protected float frameChange;

        private int jumpDelay;

        /// <summary>
        /// This setter and the next three only ever add their flag, so assigning false leaves the
        /// current state unchanged.
        /// </summary>
        public bool CantMove
        {
            set { if (value) { charflags |= Flags.Cant_Move; } }
        }

        public bool SuperJump
        {
            set { if (value) { charflags |= Flags.Super_Jump; } }
        }

        public bool MegaJump
        {
            set { if (value) { charflags |= Flags.Mega_Jump; } }
        }

        public bool PowerJump
        {
            set
            {
                if (value)
                {
                    charflags |= Flags.Power_Jump;
                    maxspeed = 0.1f;
                }
            }
        }

        /// <summary>
        /// Any assigned value, true or false, restarts the ring at full size; Move shrinks it by
        /// 0.025 per call, so it lasts 40 updates.
        /// </summary>
        public bool Highlight { set { this.highlight = 1.0f; } }

        /// <summary>
        /// During a turn this runs from pi down to 0, and Draw reads it.
        /// </summary>
        protected float turnAngle;
        protected float jumpspeed;
        protected float gravity;

        private float decel;
        private float accel;
        private float maxspeed;
        private bool jumpprev;

        private float highlight;

        /// <summary>
        /// Base constructor used by enemies.
        /// </summary>
        public GameCharacter(LevelReader reader, float decel, float accel, float maxspeed,
                float jumpspeed, float gravity, LevelData levdata)
            : base(reader, levdata)
        {
            this.decel = decel;
            this.accel = accel;
            this.maxspeed = maxspeed;
            this.jumpspeed = jumpspeed;
            this.gravity = gravity;
            // GameObject.Flags must be qualified here because the nested Flags enum hides it.
            ab |= GameObject.Flags.Heavy;
            stick = Direction.Down;
        }

        /// <summary>
        /// Constructor used by player's Shuggy and Friend.
        /// </summary>
        /// <param name="flags">Set of flags that control movement. In general, the caller
        /// should include Flip_Image to indicate that motion towards the left will 
        /// cause the images to be mirror flipped.</param>
        protected GameCharacter(Flags flags, float turnAngle, LevelData levdata)
            : base(levdata)
        {
            charflags = flags;
            this.turnAngle = turnAngle;
        }

        /**	Update the vector in response to player input.
            */
        private void UpdateVector(Movement move)
        {
            // Runs once per Move, before the position changes. Input only accelerates while speed
            // in that direction is within maxspeed, so a character already above the limit is not
            // clamped by the press.
            if (((move & Movement.Right) != 0) && (vector.X <= maxspeed))
            {
                // Reversing direction starts the turn animation at pi, and facing changes even
                // when Cant_Move blocks acceleration.
                if ((charflags & Flags.Face_Left) != 0)
                {
                    turnAngle = 3.1415927f;
                }
                charflags &= ~Flags.Face_Left;
                if ((charflags & Flags.Cant_Move) == 0)
                {
                    if ((vector.X += accel + decel) > maxspeed)
                    {
                        vector.X = maxspeed;
                    }
                }
            }
            else if (((move & Movement.Left) != 0) && (vector.X >= -maxspeed))
            {
                if ((charflags & Flags.Face_Left) == 0)
                {
                    turnAngle = 3.1415927f;
                }
                charflags |= Flags.Face_Left;
                if ((charflags & Flags.Cant_Move) == 0)
                {
                    if ((vector.X -= (accel + decel)) < -maxspeed)
                    {
                        vector.X = -maxspeed;
                    }
                }
            }
            vector.X = Global.TendToZero(vector.X, decel);

            // The turn shrinks by pi/10 per update and finishes after 10 updates.
            if (turnAngle > 0)
            {
                if ((turnAngle -= 0.31415927f) < 0)
                {
                    turnAngle = 0;
                }
            }

            // Counts the updates left in which a held jump keeps full upward speed.
            if (jumpDelay > 0)
            {
                jumpDelay--;
            }

            if ((move & Movement.Jump) != 0 && (charflags & Flags.Cant_Move) == 0)
            {
                // A jump starts only on a fresh press, except for Friend, which can start one on
                // every update while the button is down.
                if (!jumpprev || this is Friend)
                {
                    if ((charflags & Flags.On_Solid) != 0 || (charflags & Flags.Mega_Jump) != 0)
                    {
                        Global.soundman.PlaySound("jump", Centre);
                        vector.Y = -jumpspeed;
                        jumpDelay = 10;
                    }
                    else if ((charflags & Flags.Super_Jump) != 0)
                    {
                        vector.Y = 0;
                    }
                }

                // While jump is held and jumpDelay lasts, vertical speed is reset to -jumpspeed
                // before gravity is added, so holds of up to 10 updates give higher jumps and an
                // early release lets gravity take over. After the delay, Super_Jump cancels 80% of
                // gravity.
                if (jumpDelay > 0)
                {
                    vector.Y = -jumpspeed;
                }
                else if ((charflags & Flags.Super_Jump) != 0)
                {
                    vector.Y -= gravity * 0.8f;
                }
            }
            
            // Used on the next update to tell a fresh press from a held button.
            jumpprev = ((move & Movement.Jump) != 0);

            // Gravity is added on every update, including on the ground.
            vector.Y += gravity;
        }

        /**	Handle NESW step over.
            */
        bool StepIt(Map map, GameObjects objects, float targetx)
        {
            // Tries to climb over whatever blocked sideways motion. It repeatedly moves up 0.25
            // and, if that was not blocked, moves across towards targetx, looping while a pass
            // changed x but left vector.X at zero. If x never changed, the position is restored;
            // otherwise the character settles down 0.25 once. vector is restored either way, and
            // the result tells whether x advanced.
            Vector2 prevpos = pos;
            Vector2 prevvector = vector;
            Vector2 prevpos2;

            do
            {
                prevpos2 = pos;
                vector = new Vector2(0, -0.25f);

                Direction bol = Move(map, objects);

                if ((bol & Direction.Up) == 0)
                {
                    vector.X = targetx - pos.X;
                    vector.Y = 0;
                    bol = Move(map, objects);
                }
            }
            while (pos.X != prevpos2.X && vector.X == 0);

            if (prevpos.X == pos.X)
            {
                pos = prevpos;
            }
            else
            {
                vector = new Vector2(0, 0.25f);
                Move(map, objects);
            }

            vector = prevvector;

            return (prevpos.X != pos.X);
        }


        /// <summary>
        /// Update image frame and turnAngle properties.
        /// </summary>
        /// <param name="distance">Distance travelled</param>
        protected virtual void UpdateFrame(float distance)
        {
            // Frame 3 is used in the air and frame 0 when standing still. A run starts on frame 1
            // and cycles through 1 to 4, advancing one frame per unit of distance divided by
            // scale. At scale 1 and 0.3 units per update, the frame changes every 3 or 4 updates.
            if ((charflags & Flags.On_Solid) == 0)
            {
                frame = 3;
            }
            else if (vector.X == 0)
            {
                frame = 0;
            }
            else if (frame == 0)
            {
                frame = 1;
                frameChange = 0;
            }
            else
            {
                frameChange += distance * (1.0f / scale);

                while (frameChange > 1.0f)
                {
                    if (++frame == 5)
                    {
                        frame = 1;
                    }
                    frameChange -= 1.0f;
                }
            }
        }

        protected Direction Move(Map map, GameObjects objects, Movement move)
        {
            // prevpos and prevvector keep the state before the move, for the landing speed and the
            // step-over target.
            UpdateVector(move);

            Vector2 prevpos = pos;
            Vector2 prevvector = vector;

            Direction dir = Move(map, objects);

            if ((dir & Direction.Up) != 0)
            {
                // Hitting a ceiling ends the held-jump boost at once.
                jumpDelay = 0;
            }

            if ((dir & Direction.Down) != 0)
            {
                float veloY = prevvector.Y;
                const float thresh = 0.2f;

                // Only landings at 0.2 or faster raise dust and sound, measured from the velocity
                // before the collision.
                if (veloY >= thresh)
                {
                    // Dust goes on the side opposite the character's Up, which is at its feet for
                    // each direction.
                    Direction way = Up;
                    Vector2 offset;

                    if (way == Direction.Up)
                    {
                        offset = BottomCentre;
                    }
                    else if (way == Direction.Down)
                    {
                        offset = TopCentre;
                    }
                    else if (way == Direction.Left)
                    {
                        offset = CentreRight;
                    }
                    else
                    {
                        offset = CentreLeft;
                    }

                    int kickFrames = 64;

                    // Speed is capped at 0.5 first: 0.2 to 0.3 gives the base 64 frames, 0.4 gives
                    // about 264, and 0.5 or more gives about 314.
                    if (veloY > 0.5f) { veloY = 0.5f; }

                    // Landing speeds above 0.3 lengthen the dust animation.

                    if (veloY > 0.3f) { kickFrames += (int)(veloY / 0.002f); }

                    objects.all.Add(new KickDust(offset, scale, way, kickFrames, levdata));

                    Global.soundman.PlaySound("land", Centre);
                }

                // On_Solid is rebuilt on every move, so walking off a ledge clears it on the next
                // update.
                charflags |= Flags.On_Solid;
            }
            else
            {
                charflags &= ~Flags.On_Solid;
            }

            if ((dir & Direction.Left) != 0 || (dir & Direction.Right) != 0)
            {
                // Only when standing with Up pointing up does a sideways hit try StepIt towards
                // where the unblocked move would have ended. On success, the horizontal speed from
                // before the collision is restored, so the run carries on.
                if ((charflags & Flags.On_Solid) != 0 && Up == Direction.Up
                        && StepIt(map, objects, prevpos.X + prevvector.X * scale))
                {
                    vector.X = prevvector.X;
                }
            }

            UpdateFrame(Math.Abs(pos.X - prevpos.X + (pos.Y - prevpos.Y)));

            if ((highlight -= 0.025f) <= 0) { highlight = 0; }

            return dir;
        }

        public override void Draw(RenderOpts render, Map map)
        {
            Vector2 frameScales = Vector2.One;    // horizontal scaling for turn animation.
            effects = SpriteEffects.None;

            if ((charflags & Flags.Face_Left) != 0)
            {
                effects |= SpriteEffects.FlipHorizontally;
            }

            // During a turn, the width follows |cos(turnAngle)|, and above pi/2 the mirroring is
            // inverted. The sprite narrows to nothing still showing the old facing, then widens
            // showing the new one: pi gives full width with the old facing, and pi/2 gives zero
            // width.
            if (turnAngle > 0f && (charflags & Flags.Flip_Image) != 0)
            {
                frameScales.X = (float)Math.Abs(Math.Cos(turnAngle));
                if (turnAngle > (Math.PI/2))
                {
                    effects ^= SpriteEffects.FlipHorizontally;
                }
            }

            Draw(render, map, Color.White, frameScales, 0.0f);

            if (highlight > 0)
            {
                // The ring is drawn through the map, centred on the character, scaled by highlight
                // and tinted with charcolor.
                Map.RenderArgs args = new Map.RenderArgs(render.masked);
                args.shugtex = GfxMain.Objects.selectring[0];
                args.pos = Centre;
                args.origin.X = args.shugtex.Value.Width / 2f;
                args.origin.Y = args.shugtex.Value.Height / 2f;
                args.scale = new Vector2(highlight);
                args.tint = charcolor;
                map.DrawOnMap(ref args);

            }
        }

        /// <summary>
        /// Facing is reported only as Left or Right, taken from Face_Left.
        /// </summary>
        public Direction DirnFacing()
        {
            if ((charflags & Flags.Face_Left) != 0)
            {
                return Direction.Left;
            }

            return Direction.Right;
        }

    }
}
