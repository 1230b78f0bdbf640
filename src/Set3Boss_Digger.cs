/*
 * Runs a boss that hops between dig points, digs up zombies and is destroyed by an active cross.
 * Each Update sets horizontal velocity and, while idle, asks the current dig point where to go. It
 * then moves with gravity, checks the three crosses and advances the animation of the current
 * state. The frames form one strip split into idle, dig, jump and vanish ranges. Vanishing spawns
 * a particle burst per frame, and at its end it adds a row of gems and removes the object.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Shuggy
{
    class Set3Boss_Digger : GameObject
    {
        enum State { Idle, Digging, Jumping, Vanishing };
        const int IDLE_FRAMES = 4;
        const int IDLE_START_FRAME = 0;
        /// <summary>
        /// Each frame range starts where the previous one ends: idle 0-3, dig 4-12, jump 13-19 and
        /// vanish 20-30, so VANISH_END_FRAME is 31.
        /// </summary>
        const int IDLE_END_FRAME = IDLE_START_FRAME + IDLE_FRAMES;
        const int IDLE_DELAY_FRAMES = 5;

        const int DIG_FRAMES = 9;
        const int DIG_START_FRAME = IDLE_END_FRAME;
        const int DIG_END_FRAME = DIG_START_FRAME + DIG_FRAMES;
        const int DIG_DELAY_FRAMES = 6;

        const int JUMP_FRAMES = 7;
        const int JUMP_START_FRAME = DIG_END_FRAME;
        const int JUMP_END_FRAME = JUMP_START_FRAME + JUMP_FRAMES;
        const int JUMP_DELAY_FRAMES = 5;

        const int VANISH_FRAMES = 11;
        const int VANISH_START_FRAME = JUMP_END_FRAME;
        const int VANISH_END_FRAME = VANISH_START_FRAME + VANISH_FRAMES;
        const int VANISH_DELAY_FRAMES = 12;

        const float NORMAL_GRAVITY = 0.04f;
        const float RUN_AWAY_GRAVITY = 0.1f;

        const float JUMP_HEIGHT = 2.0f;

        /// <summary>
        /// One particle system per vanish step, kept so that all of them can be stopped together
        /// when the vanish ends.
        /// </summary>
        Particles[] explode = new Particles[VANISH_FRAMES];


        Player shuggy;
        Set3Boss_Cross[] crosses;
        Set3Boss_DigPoint digpos;
        State state;
        float speed;
        float gravity;

        bool idleUp = true;
        int idleDelay = IDLE_DELAY_FRAMES;
        int digDelay = DIG_DELAY_FRAMES;
        int jumpDelay = JUMP_DELAY_FRAMES;
        int vanishDelay = VANISH_DELAY_FRAMES;

        bool right = true;

        public Set3Boss_Digger(Player shuggy, Set3Boss_Cross[] crosses, LevelData levdata)
            : base(levdata)
        {
            this.shuggy = shuggy;
            this.crosses = crosses;

            texstrip = GfxSet3.Boss.digger;
            right = true;

            this.renderOffset = new Vector2(0.5f, 1.0f);
            this.origin = new Vector2(texstrip[0].Width / 2, texstrip[0].Height * 13 / 14);
            this.frame = IDLE_START_FRAME;
        }

        public override void Init(Map map, GameObjects objects)
        {
            // Takes the dig point returned by GetObj(119) as the starting point. Init must run
            // before Update, which relies on digpos.
            digpos = objects.GetObj(119) as Set3Boss_DigPoint;
            pos = digpos.Pos;

            base.Init(map, objects);
        }

        public override GameObject.UpdateAction Update(Map map, GameObjects objects)
        {
            Direction dirn = Direction.None;

            if (state == State.Jumping)
            {
                vector.X = speed;
            }
            else
            {
                vector.X = 0;
            }

            if (state == State.Idle)
            {
                // Gravity is chosen before any jump, so JumpTo plans the arc with the same gravity
                // that Update then applies. Without a target, each idle update has a 1 in 200
                // chance of starting to dig.
                var whereto = digpos.WhereNow(objects, shuggy, crosses);

                if (whereto.runaway)
                {
                    gravity = RUN_AWAY_GRAVITY;
                }
                else
                {
                    gravity = NORMAL_GRAVITY;
                }

                if (whereto.digpoint != null)
                {
                    JumpTo(whereto.digpoint);
                }
                else if (Global.rnd.Next(200) == 40)
                {
                    state = State.Digging;
                    frame = DIG_START_FRAME;
                    digDelay = DIG_DELAY_FRAMES;
                }
            }

            // Frames 13 and 14, the first two jump frames, skip movement and gravity, so the boss
            // stays where it is before the jump velocity takes effect.
            if (frame < 13 || frame > 14)
            {
                dirn = Move(map, objects);
                vector.Y += gravity;
            }

            // Touching anything below while jumping snaps the boss exactly onto the target dig
            // point and returns it to idle.
            if ((dirn & Direction.Down) != 0 && state == State.Jumping)
            {
                pos = digpos.Pos;
                state = State.Idle;
                idleUp = true;
                frame = IDLE_START_FRAME;
                idleDelay = IDLE_DELAY_FRAMES;
            }

            if (state != State.Vanishing)
            {
                // Each cross is tested with a 1x3 box raised 2 units above its position. Only an
                // active cross triggers the first vanish burst (level 0) and the switch to
                // Vanishing.
                for (int n = 0; n < 3; n++)
                {
                    Vector2 pos = crosses[n].Pos;
                    pos.Y -= 2.0f;

                    if (crosses != null && Hit(pos, new Vector2(1.0f, 3.0f)) && crosses[n].Active)
                    {
                        Explode(objects, 0);
                        state = State.Vanishing;
                        this.frame = VANISH_START_FRAME;
                        Global.soundman.PlaySound("ScareZombie_Dying", Centre);
                        break;
                    }
                }
            }

            if (state == State.Idle)
            {
                // Idle frames go 0,1,2,3,2,1,0 and repeat. Each step comes every sixth update,
                // because the delay counts down from 5 through 0.
                if (idleDelay-- == 0)
                {
                    idleDelay = IDLE_DELAY_FRAMES;

                    if (idleUp)
                    {
                        if (++frame == IDLE_FRAMES - 1)
                        {
                            idleUp = false;
                        }
                    }
                    else
                    {
                        if (--frame == IDLE_START_FRAME)
                        {
                            idleUp = true;
                        }
                    }

                }
            }
            else if (state == State.Jumping)
            {
                if (jumpDelay-- == 0)
                {
                    jumpDelay = JUMP_DELAY_FRAMES;
                    
                    // The first three jump frames advance on the timer alone. Later ones advance
                    // only while the boss is falling.
                    if (frame < JUMP_START_FRAME + 3)
                    {
                        frame += 1;
                    }
                    else if (vector.Y > 0 && frame < JUMP_END_FRAME)
                    {
                        frame += 1;
                    }
                }
            }
            else if (state == State.Digging)
            {
                if (digDelay-- == 0)
                {
                    digDelay = DIG_DELAY_FRAMES;
                    frame++;

                    // Frame 6 plays the dig sound. Frame 7 adds a zombie at the boss position,
                    // passing the current right flag. Reaching frame 13 ends the dig and returns
                    // the boss to idle.
                    if (frame == 6)
                    {
                        Global.soundman.PlaySound("DigUpZombie", Centre);
                    }
                    if (frame == 7)
                    {
                        Zombie zombie = new Zombie(pos, crosses, right, levdata);
                        objects.all.Add(zombie);
                    }

                    if (frame == DIG_END_FRAME)
                    {
                        state = State.Idle;
                        idleUp = true;
                        frame = IDLE_START_FRAME;
                        idleDelay = IDLE_DELAY_FRAMES;
                    }
                }
            }
            else if (state == State.Vanishing)
            {
                if (vanishDelay-- == 0)
                {
                    vanishDelay = VANISH_DELAY_FRAMES;

                    // Each step emits a burst at level frame minus 20, so levels 1 to 10 follow
                    // level 0. At frame 31 all eleven systems are stopped, 18 gems are added at x
                    // 23 to 40 and y 20, and the boss removes itself.
                    if (++frame == VANISH_END_FRAME)
                    {
                        for (int n = 0; n < VANISH_FRAMES; n++)
                        {
                            explode[n].Stop(false, true);
                        }

                        for (float x = 23; x < 23+18; x++)
                        {
                            Vector2 gempos = new Vector2(x, 20);
                            Gem gem = new Gem(gempos, Direction.Up, false, this.levdata);
                            objects.all.Add(gem);
                        }

                        return UpdateAction.Remove;
                    }

                    Explode(objects, frame - VANISH_START_FRAME);
                }
            }

            return base.Update(map, objects);
        }

        public override void Draw(RenderOpts render, Map map)
        {
            // The unflipped sprite is used when right is false; the flipped one when right is
            // true.
            if (right == false)
            {
                effects = SpriteEffects.None;
            }
            else
            {
                effects = SpriteEffects.FlipHorizontally;
            }

            base.Draw(render, map);
        }

        public bool Complete()
        {
            return (state == State.Vanishing && frame == VANISH_END_FRAME);
        }

        void Explode(GameObjects objects, int level)
        {
            // Later levels are weaker and placed higher. Level 0 gives fade 1, no offset, 200
            // particles and start values 2 to 11. Level 10 gives fade 1/11, an offset of about 4.5
            // units up, 109 particles and start values of about 0.64 to 1.9.
            float fade = (float)(VANISH_FRAMES - level) / (float)VANISH_FRAMES;
            Vector2 offset = new Vector2(0, -5 * (1.0f-fade));
            explode[level] = new Particles(Centre + offset, GfxSet3.Boss.ghostparticles, 6, this.levdata);
            explode[level].StartRandomness = new Vector2(0.5f, 0.3f);
            int count = 100 + (int)(100 * fade);
            float minStart = 0.5f + 1.5f * fade;
            float maxStart = 1f + 10 * fade;
            float minEnd = 0.05f + 0.1f * fade;
            float maxEnd = 0.1f + 0.2f * fade;
            explode[level].ExplodeEm(count, minStart,
                maxStart, minEnd, maxEnd);
            explode[level].FadeOutTime = 128;
            explode[level].Alpha = 1;
            explode[level].MinSize = 0.2f + 0.8f * fade;
            explode[level].MaxSize = 0.6f + 1.5f * fade;
            explode[level].MaxRotate = 0.02f;
            explode[level].Create(false);
            objects.all.Add(explode[level]);
        }

        void JumpTo(Set3Boss_DigPoint target)
        {
            state = State.Jumping;
            frame = JUMP_START_FRAME;
            jumpDelay = JUMP_DELAY_FRAMES;

            digpos = target;

            // Facing is set from the target. Global.JumpTo gives the horizontal speed, which
            // Update applies on each jumping frame, and the starting vertical velocity.
            this.right = target.Pos.X > pos.X;
            Global.JumpTo(pos, target.Pos, gravity, JUMP_HEIGHT, out speed, out vector.Y);
            Global.soundman.PlaySound("ScareZombie_bounce", Centre);
        }

        public override HitAction PlayerHit()
        {
            // The boss is harmless while vanishing and while any of the three crosses reports
            // Carried. Otherwise touching it kills the player.
            if (state == State.Vanishing)
                return HitAction.None;

            for (int n = 0; n < 3; n++)
            {
                if (crosses[n].Carried)
                {
                    return HitAction.None;
                }
            }

            return HitAction.Death;
        }
    }
}
