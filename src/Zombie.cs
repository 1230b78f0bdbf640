/*
 * Runs a zombie enemy as a small state machine: spawning (rising from soil in the boss level),
 * walking back and forth, and vaporizing. A level-placed zombie patrols and turns at walls and at
 * ledge edges. A boss zombie times out after a set number of frames, and any zombie fades out when
 * it leaves the horizontal play band. While walking, touching an active cross from the shared
 * array starts a particle explosion and the vaporize animation; the object is removed when that
 * animation ends. The player dies on contact only while it walks and no cross is carried.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Shuggy
{
    class Zombie : GameObject
    {
        enum State {
            Spawning,
            Walking,
            Vaporizing
        }

        private const int SPAWN_FRAMES = 15;
        private const int SPAWN_START_FRAME = 0;
        private const int SPAWN_END_FRAME = 15;
        private const int SPAWN_DELAY_FRAMES = 5;

        private const int WALK_FRAMES = 8;
        private const int WALK_START_FRAME = 15;
        private const int WALK_END_FRAME = 23;
        private const int WALK_DELAY_FRAMES = 8;

        private const int VAPORIZE_FRAMES = 7;
        private const int VAPORIZE_START_FRAME = 23;
        private const int VAPORIZE_END_FRAME = 30;
        private const int VAPORIZE_DELAY_FRAMES = 3;

        private const float SPEED = 0.05f;

        private const float GRAVITY = 0.01f;

        /// <summary>
        /// Shared with the boss. The code reads entries 0-2, so a non-null array needs at least
        /// three.
        /// </summary>
        private Set3Boss_Cross[] crosses;
        private Particles explode;

        /// <summary>
        /// The counters are post-decremented against zero, so a frame advances every DELAY+1
        /// updates: 6 for spawn, 9 for walk and 4 for vaporize.
        /// </summary>
        private int spawnDelay = 5;
        private int walkDelay = 8;
        private int vaporizeDelay = 3;

        private bool right = true;
        private State state;
        private bool bosszombie;
        private bool vanish;

        private int soilalpha = 255;
        /// <summary>
        /// Boss zombies count this down once per update and start to vanish at zero.
        /// </summary>
        private int deathcount = 1024;

        #region accessors
        public Set3Boss_Cross[] Crosses
        {
            set { crosses = value; }
        }
        #endregion

        //from LevelReader
        public Zombie(LevelReader reader, LevelData levdata) : base(reader, levdata)
        {
            int texnum = reader.ReadInt32();
            texstrip = GfxSet3.zombies[texnum];

            startpos = pos;
            startframe = WALK_START_FRAME;

            state = State.Walking;
            frame = WALK_START_FRAME;

            bosszombie = false;

            Init();
        }

        //zombie appearing from soil in Boss
        public Zombie(Vector2 spawnpos, Set3Boss_Cross[] crosses, bool right, LevelData levdata) : base(levdata)
        {
            this.crosses = crosses;
            int texnum = Global.rnd.Next(GfxSet3.zombies.Length);
            texstrip = GfxSet3.zombies[texnum];
            // Boss zombies always start in the spawning animation, one unit above the spawn point.
            pos = spawnpos + new Vector2(0, -1);
            this.right = right;

            frame = 0;
            state = State.Spawning;

            bosszombie = true;

            Init();
        }

        private void Init()
        {
            NormalSize = new Vector2(1, 2);

            renderOffset = new Vector2(0.5f, 2);
            // Sprites are drawn from the horizontal centre of the frame at 55/64 of its height,
            // shifted by renderOffset.
            origin = new Vector2(texstrip[0].Width / 2, texstrip[0].Height * 55 / 64);

            soundeffect = Global.soundman.PlaySound("ZombieMoan");
            Global.soundman.SetDistance(soundeffect, null);

            depth = 0.6f;
        }

        public override UpdateAction Update(Map map, GameObjects objects)
        {
            if (levdata.gameFrame == 0)
            {
                pos = startpos;
                right = true;
            }

            // Keeps the moan sound positioned at the zombie each frame.
            Global.soundman.SetDistance(soundeffect, Centre);

            Vector2 oldpos = pos;

            // Only walking moves the zombie sideways; spawning and vaporizing hold it in place
            // horizontally.
            if (state != State.Walking)
            {
                vector.X = 0;
            }
            else
            {
                if (right)
                    vector.X = SPEED;
                else
                    vector.X = -SPEED;
            }

            if (bosszombie)
            {
                // For boss zombies only, Move runs between the map's AddExemption(2) and
                // AddExemption(-1) calls.
                map.AddExemption(2);
            }
            Direction dir = Move(map, objects);

            if ((dir & Direction.Left) != 0
                || (dir & Direction.Right) != 0)
                right = !right;

            if (bosszombie)
            {
                map.AddExemption(-1);
            }

            if (!bosszombie)
            {
                // The squares two units down under both edges must be solid; otherwise the move is
                // undone and the zombie turns, so it never walks off a ledge.
                if (!map.SolidSquare((int)pos.X, (int)(pos.Y + 2.0f))
                    || !map.SolidSquare((int)(pos.X + 1), (int)(pos.Y + 2.0f)))
                {
                    pos = oldpos;
                    right = !right;
                }
            }
            else
            {
                if (--deathcount == 0)
                {
                    vanish = true;
                }
            }

            // Leaving the band from 2 to 61 in x also starts the fade.
            if (pos.X < 2 || pos.X > 61) {
                vanish = true;
            }

            vector.Y += GRAVITY;

            switch (state)
            {
                case State.Spawning:
                    if (spawnDelay-- == 0)
                    {
                        spawnDelay = SPAWN_DELAY_FRAMES;
                        // Spawn frames 0-14 play, and reaching 15 switches to walking.
                        if (++frame == SPAWN_END_FRAME)
                        {
                            state = State.Walking;
                            frame = WALK_START_FRAME;
                        }
                    }
                    // From frame 11 the soil fades by 12 per update, reaching 0 after 22 updates.
                    if (frame >= 11)
                    {
                        soilalpha -= 12;
                        if (soilalpha < 0) soilalpha = 0;
                    }
                    break;
                case State.Walking:
                    if (walkDelay-- == 0)
                    {
                        walkDelay = WALK_DELAY_FRAMES;
                        if (++frame == WALK_END_FRAME)
                        {
                            // Walk frames loop over 15-22.
                            frame = WALK_START_FRAME;
                        }
                    }
                    for (int i = 0; i < 3; i++)
                    {
                        // Each cross that touches the zombie while active sets up its own
                        // explosion.
                        if (crosses != null && Hit(crosses[i]) && crosses[i].Active)
                        {
                            explode = new Particles(Centre, GfxSet3.Boss.ghostparticles, 6, levdata);
                            explode.StartRandomness = new Vector2(0.3f, 0.3f);
                            // 200 particles travel 0.5-4 units at start speeds 0.06-0.1, which
                            // slow to a tenth of that.
                            explode.ExplodeEm(200, 0.5f, 4, 0.06f, 0.1f);
                            explode.FadeOutTime = 64;
                            explode.Alpha = 1.0f;
                            explode.MinSize = 0.4f;
                            explode.MaxSize = 1;
                            explode.MaxRotate = 0.02f;
                            explode.Create(false);
                            objects.all.Add(explode);
                            state = State.Vaporizing;
                            frame = VAPORIZE_START_FRAME;
                            Global.soundman.PlaySound("Zombie_HitByCross", Centre);
                        }
                    }
                    break;
                case State.Vaporizing:
                    if (vaporizeDelay-- == 0)
                    {
                        vaporizeDelay = VAPORIZE_DELAY_FRAMES;
                        // When frame 30 is reached, the explosion gets a soft stop: it plays out
                        // its current cycle and then removes itself.
                        if (++frame == VAPORIZE_END_FRAME)
                        {
                            explode.Stop(false, true);
                            return UpdateAction.Remove;
                        }
                    }
                    break;

            }

            if (vanish)
            {
                // Alpha drops 0.03 per update, so a fully opaque zombie is removed on the 34th
                // update.
                if ((alpha -= 0.03f) < 0)
                {
                    return UpdateAction.Remove;
                }
            }

            return base.Update(map, objects);
        }

        public override void Draw(RenderOpts render, Map map)
        {
            if (right)
                effects = SpriteEffects.None;
            else
                effects = SpriteEffects.FlipHorizontally;

            // While spawning, the soil sprite is drawn at the zombie's position with its own
            // fading alpha, at a depth 0.01 away from the zombie's.
            if (state == State.Spawning)
            {
                Color c = new Color(255, 255, 255, (int)(byte)soilalpha);
                Vector2 origin = new Vector2(40, 8);
                Vector2 renderpos = pos + renderOffset.Value;
                Map.RenderArgs args = new Map.RenderArgs(render.masked, GfxSet3.spawnsoil[0],
                        renderpos, c, 0, origin, Vector2.One, effects, depth + GRAVITY);
                map.DrawOnMap(ref args);
            }
            
            base.Draw(render, map);
        }

        public override HitAction PlayerHit()
        {
            // The zombie is harmless while spawning, vaporizing or vanishing.
            if (state != State.Walking || vanish)
            {
                return HitAction.None;
            }

            if (crosses != null)
            {
                for (int i = 0; i < 3; i++)
                {
                    // Carrying any of the three crosses also makes contact harmless.
                    if (crosses[i].Carried == true)
                    {
                        return HitAction.None;
                    }
                }
            }

            return HitAction.Death;
        }
    }
}
