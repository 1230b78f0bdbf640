/*
 * Draws a pair of red eyes that rest on frame 0 and, on a random timer, either blink or glow
 * before returning to rest. Init marks them as background when their centre tile is open, and
 * Update drives a small state machine in which each step holds a frame for a fixed number of
 * updates.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Shuggy
{
    class RedEyes : GameObject
    {
        // Rendered for 6 frames each
        const int BLINK_DELAY = 6;

        // Rendered for 4 frames each
        const int GLOW_DELAY = 4;

        enum Animation
        {
            None,
            BlinkUp,
            BlinkDown,
            GlowUp,
            GlowDown
        }

        #region Fields
        int blinkdelay = BLINK_DELAY;
        int glowdelay = GLOW_DELAY;
        Animation anim;
        #endregion

        public override bool Popable
        {
            get { return false; }
        }

        public RedEyes(LevelReader reader, LevelData levdata)
            : base(reader, levdata)
        {
            ab &= ~Flags.BackGround;
            ab |= (Flags.Unmovable | Flags.NoCollide | Flags.No360 | Flags.NoDeath);

            if (reader.ReadBoolean())
                effects = SpriteEffects.FlipHorizontally;
            
            texstrip = GfxMain.Objects.redeyes;
        }

        public override void Init(Map map, GameObjects objects)
        {
            int x = (int)(Pos.X + (Size.X / 2));
            int y = (int)(Pos.Y + (Size.Y / 2));

            if (!map.SolidSquare(x, y))
            {
                ab |= Flags.BackGround;
            }

            base.Init(map, objects);
        }

        public override GameObject.UpdateAction Update(Map map, GameObjects objects)
        {
            if (anim == Animation.None)
            {
                int rnd;

                // Next(300) returns 0 to 299, so each idle update has a 1 in 300 chance to blink
                // and the same chance to glow.
                rnd = Global.rnd.Next(300);
                if (rnd == 100)
                    anim = Animation.BlinkUp;
                if (rnd == 200)
                {
                    anim = Animation.GlowUp;
                    frame = 4;
                }
            }
            else if (anim == Animation.BlinkUp || anim == Animation.BlinkDown)
            {
                if (--blinkdelay == 0)
                {
                    if (anim == Animation.BlinkUp)
                    {
                        // Blink frames run 0, 1, 2, 3, then on reaching 4 drop back to 2 and count
                        // down through 1 to 0, each held for 6 updates.
                        if (++frame == 4)
                        {
                            frame = 2;
                            anim = Animation.BlinkDown;
                        }
                    }
                    else if (anim == Animation.BlinkDown)
                    {
                        if (--frame == 0)
                        {
                            anim = Animation.None;
                        }
                    }

                    // The delay is reloaded only after a step, so it is full again whenever the
                    // next animation starts.
                    blinkdelay = BLINK_DELAY;
                }
            }
            else
            {
                if (--glowdelay == 0)
                {
                    if (anim == Animation.GlowUp)
                    {
                        // Glow runs 4, 5, 6, 7, jumps back to 6 at 8, then 5 and 4, and on
                        // reaching 3 returns to frame 0, each held for 4 updates.
                        if (++frame == 8)
                        {
                            frame = 6;
                            anim = Animation.GlowDown;
                        }
                    }
                    else if (anim == Animation.GlowDown)
                    {
                        if (--frame == 3)
                        {
                            frame = 0;
                            anim = Animation.None;
                        }
                    }

                    glowdelay = GLOW_DELAY;
                }
            }

            return base.Update(map, objects);
        }
    }
}
