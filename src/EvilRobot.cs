/*
 * An enemy that walks, turns around at walls, now and then crouches and jumps, and kills the
 * player on contact. Each Update sets the horizontal speed from the facing and the state, adds
 * gravity, moves, flips the facing on side collisions, then advances a per-state animation
 * counter. Robots read from the level start walking at frame 0. Robots created during play start
 * in Spawning at frame 16 with a small upward push. Both constructors share Setup, which sets the
 * texture and starts a sound whose distance Update refreshes every frame.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Shuggy {
    /// <summary>
    /// A robot that will kill you
    /// </summary>
    internal class EvilRobot : GameObject { 
        private const int WALK_DELAY_FRAMES = 5;
        private const int JUMP_DELAY_FRAMES = 4;
        private const int SPAWN_DELAY_FRAMES = 6;

        private System.Random rnd;

        private enum State {
            Normal,
            JumpPrep,
            Jumping,
            Spawning
        }

        /// <summary>
        /// The level constructor overrides this to Normal; the in-level constructor keeps Spawning.
        /// </summary>
        private State state = State.Spawning;

        private int walkDelay = WALK_DELAY_FRAMES;
        private int jumpDelay = JUMP_DELAY_FRAMES;
        private int spawnDelay = SPAWN_DELAY_FRAMES;

        private bool right = true;

        /// <summary>
        /// Initialises a new instance of a EvilRobot
        /// </summary>
        public EvilRobot(LevelReader reader, LevelData levdata) : base(reader, levdata) {
            state = State.Normal;

            frame = 0;            

            rnd = ConsistentRandom();

            Setup();
        }

        /// <summary>
        /// Creates an evil robot during the level
        /// </summary>
        public EvilRobot(Vector2 pos, bool right, Random rnd, LevelData levdata)
            : base(levdata) {
            this.pos = pos - new Vector2(0.5f);
            this.right = right;
            vector.Y = -0.1f;
            // Spawning shows frames 16 to 21 and ends when the frame reaches 22.
            frame = 16;

            this.rnd = rnd;

            Setup();
        }

        /// <summary>
        /// Setup the robot
        /// </summary>
        private void Setup() {
            texstrip = GfxSet1.Map.robot;
            renderOffset = new Vector2(0.5f, 1f);
            // The pivot sits at the horizontal centre of the first strip frame, 90% of the way
            // down it.
            origin = new Vector2(texstrip[0].Width / 2, texstrip[0].Height * 9 / 10);

            soundeffect = Global.soundman.PlaySound("RobotChicklings");
            // The distance starts as null; Update sets it from Centre each frame.
            Global.soundman.SetDistance(soundeffect, null);
        }

        /// <summary>
        /// Updates the robot
        /// </summary>
        public override UpdateAction Update(Map map, GameObjects objects) {

            // Horizontal motion here
            if (state != State.JumpPrep) {
                if (right) {
                    vector.X = 0.05f;
                } else {
                    vector.X = -0.05f;
                }
            } else {
                // While preparing to jump, the robot stops walking and slows by 0.01 per frame
                // towards zero.
                vector.X = Global.TendToZero(vector.X, 0.01f);
            }

            // Update sound
            Global.soundman.SetDistance(soundeffect, Centre);

            vector.Y += 0.007f;

            Direction col = Move(map, objects);
            if (((col & Direction.Left) != 0) || ((col & Direction.Right) != 0)) {
                right = !right;
            }

            if (state == State.Spawning) {
                // Because of the post-decrement, the frame advances once every 7 updates, so the
                // six spawn frames take 42 updates.
                if(spawnDelay-- == 0) {
                    spawnDelay = SPAWN_DELAY_FRAMES;

                    if (++frame == 22) {
                        state = State.Normal;
                        frame = 0;
                    }
                }                
            } else if (state == State.JumpPrep) {
                
                // Leaving the ground during the crouch cancels the jump and returns to walking.
                if ((col & Direction.Down) == 0) {
                    jumpDelay = JUMP_DELAY_FRAMES;
                    state = State.Normal;
                    frame = 0;
                } else if(jumpDelay-- == 0) {
                    jumpDelay = JUMP_DELAY_FRAMES;

                    // Crouch frames run from 8 to 14. At 14 the delay becomes 28, so the pose
                    // holds for 29 updates before frame 15 launches the jump.
                    if (++frame == 14) {
                        jumpDelay = JUMP_DELAY_FRAMES * 7;
                    }
                    
                    if (frame == 15) {
                        vector.Y = -0.34f;
                        state = State.Jumping;
                    }
                }
            } else if (state == State.Jumping) {
                if ((col & Direction.Down) != 0) {
                    state = State.Normal;
                    frame = 0;
                }
            } else {
                // The walk cycle loops through frames 0 to 7, and each frame lasts 6 updates.
                if (walkDelay-- == 0) {
                    walkDelay = WALK_DELAY_FRAMES;

                    if (++frame == 8) {
                        frame = 0;
                    }
                }

                // Each walking update has a 1 in 200 chance to start a crouch at frame 8.
                if (rnd.Next(200) == 50) {
                    state = State.JumpPrep;
                    frame = 8;
                }
            }

            // Once pos.Y reaches 31, the robot is removed instead of being passed to the base
            // Update.
            if (FltCmp.GE(pos.Y, 31f)) {
                return UpdateAction.Remove;
            }

            return base.Update(map, objects);
        }

        /// <summary>
        /// Renders the robot
        /// </summary>
        public override void Draw(RenderOpts render, Map map) {
            if (right) {
                // The strip is drawn unflipped when the robot faces right.
                effects = SpriteEffects.None;
            } else {
                effects = SpriteEffects.FlipHorizontally;
            }

            base.Draw(render, map);
        }

        /// <summary>
        /// When the player hits it, he dies
        /// </summary>
        public override HitAction PlayerHit() {
            return HitAction.Death;
        }
    }
}
