/*
 * Shows a bouncing sign that squashes each time it lands, then fades out and removes itself once
 * its timeout has run down. Update cycles through three modes: Bouncing applies gravity and moves,
 * Squishing plays a timed squash before launching again, and Vanishing counts down to removal,
 * while Draw turns the mode into scale or transparency.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace Shuggy
{
    class Sign : GameObject
    {
        public enum Type
        {
            SeeMe = 0,
            HitMe = 1,
            Count = 2
        }

        enum Mode
        {
            Bouncing = 0,
            Squishing = 1,
            Vanishing = 2
        }

        #region Fields
        /// <summary>
        /// Counted down once per update in every mode; the first 500 updates let the sign bounce,
        /// and Vanishing reloads it with 100.
        /// </summary>
        int timeout = 500;
        Mode mode;

        float squishangle;
        #endregion

        public override bool Popable
        {
            get { return false; }
        }

        public Sign(LevelReader reader, LevelData levdata)
            : base(reader, levdata)
        {
            ab &= ~Flags.BackGround;
            ab |= Flags.NoCollide | Flags.NoDeath | Flags.Overlay;

            frame = reader.ReadInt32();
            startpos = pos;

            texstrip = GfxMain.Objects.signs;
            NormalSize = new Vector2(texstrip[frame].Width / 32,
                                    texstrip[frame].Height / 32);
        }

        public override GameObject.UpdateAction Update(Map map,
                                                            GameObjects objects)
        {
            if (timeout > 0)
                timeout--;

            if (mode == Mode.Bouncing)
            {
                vector.Y -= 0.01f;

                Move(map, objects);

                // Falling below the start height ends a bounce: the sign is put back on startpos
                // and squashes instead of moving.
                if (pos.Y < startpos.Y)
                {
                    pos.Y = startpos.Y;
                    mode = Mode.Squishing;
                    squishangle = 0.0f;
                }

                // When at bottom and timeout, vanish
                if (FltCmp.EQ(vector.Y, 0.0f) && timeout == 0)
                {
                    // Vanishing is only entered while bouncing, at a moment when vector.Y compares
                    // equal to zero after the timeout is spent.
                    mode = Mode.Vanishing;
                    timeout = 100;
                }
            }
            else if (mode == Mode.Squishing)
            {
                // Passing π after 16 steps of 0.2 (3.2) ends the squash, and the sign launches
                // with vector.Y of 0.15.
                squishangle += 0.2f;

                if (squishangle > MathHelper.Pi)
                {
                    vector.Y = 0.15f;
                    mode = Mode.Bouncing;
                }
            }
            else if (mode == Mode.Vanishing)
            {
                if (timeout == 0)
                    return UpdateAction.Remove;
            }

            return base.Update(map, objects);
        }

        public override void Draw(RenderOpts render, Map map)
        {
            ShugTex shugtex = texstrip[frame];
            Vector2 offset = new Vector2(shugtex.Width / 2f, 0);

            Vector2 scale = Vector2.One;
            Color col = Color.White;

            if (mode == Mode.Squishing)
            {
                float squashstretch;

                squashstretch = (float)Math.Sin(squishangle);
                // Width and height move in opposite directions; at a squishangle of π/2 the sign
                // is 1.3 wide by 0.7 tall, and both return to 1 at π.
                scale.X = 1 + 0.3f * squashstretch;
                scale.Y = 1 - 0.3f * squashstretch;
            }

            if (mode == Mode.Vanishing)
            {
                if (timeout < 50)
                {
                    // Alpha falls linearly over the last 50 of the 100 vanishing updates; a
                    // timeout of 25 gives 255 * 25 / 50 = 127.
                    col = new Color(255, 255, 255, (int)(byte)(255 * timeout / 50));
                }
            }

            Map.RenderArgs args = new Map.RenderArgs(render.masked, shugtex, TopCentre,
                                            col, 0, offset, scale,
                                            SpriteEffects.None, 0.5f);
            map.DrawOnMap(ref args);
        }
    }
}
