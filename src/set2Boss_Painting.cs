/*
 * Runs one wall painting of the ghost boss level, drawn in normal, zapped or fallen form. It
 * counts down a zap set through Zap, and once Falling is set it bounces down the wall, spinning,
 * until it fades out and returns to its start spot. The ghost sets Falling and reads Zap, while
 * the zapper sets Zap and Dead. Dead makes the painting fade away for good. While falling and not
 * yet fading, it kills the player on touch.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace Shuggy
{
    /// <summary>
    /// The Paintings on the wall of the ghost boss level that the ghost pops out of. Also the destructible targets.
    /// </summary>
    class Set2Boss_Painting : GameObject
    {
        /// <summary>
        /// Added to vertical velocity each update while falling, and passed to JumpTo so that
        /// bounce arcs match.
        /// </summary>
        const float GRAVITY = 0.003f;
        const int BLEND_TIME = 4;

        /// <summary>
        /// Opacity of the fallen frame, ramped from 0 to 1 over 20 updates after the fall starts.
        /// </summary>
        float fallalpha;
        bool fadeout;

        bool falling, dead;

        /// <summary>
        /// Side of the next bounce; ypos is the height below which sideways motion stops.
        /// </summary>
        bool nextright;
        float ypos;

        float angle;
        float anglevec;

        /// <summary>
        /// Picture index; each picture owns three strip frames: fallen, normal and zapped.
        /// </summary>
        int picture;
        int zapcount;
        System.Random rnd;

        public override bool Popable
        {
            get
            {
                return false;
            }
        }

        public bool Falling
        {
            get
            {
                return falling;
            }
            set
            {
                // Only starting a fall is supported; falling is cleared by the fade-out reset in
                // Update.
                if (value == false)
                    return;

                falling = true;
                // Picks the first bounce side from the current position.
                GetNextDirn(pos);
                fallalpha = 0f;
                depth = 0.2f;
            }
        }

        public bool Zap
        {
            get
            {
                return zapcount > 0;
            }
            set
            {
                if (value)
                {
                    // A zap lasts 60 updates unless it is set again; Update counts it down.
                    zapcount = 60;
                    Global.soundman.PlaySound("ZapGhost");
                }
                else
                    zapcount = 0;
            }
        }

        public bool Dead
        {
            get
            {
                return this.dead;
            }
            set
            {
                this.dead = value;
            }
        }

         public Set2Boss_Painting(LevelReader reader, LevelData levdata) : base(reader, levdata)
        {
            ab |= Flags.UNAFFECTEDBYINDUCTION | Flags.HURTSPIDER;
            texstrip = GfxSet2.Boss.paintings;
            picture = reader.ReadInt32();
            // Kept so the painting can return here after its fall fades out.
            startpos = pos;
            NormalSize = new Vector2(2f); //paintings have an outer glow
            rnd = ConsistentRandom();
        }

        public override UpdateAction Update(Map map, GameObjects objects)
        {
            if (zapcount > 0)
                zapcount--;

            if (falling)
            {
                vector.Y += GRAVITY;

                // Below the last bounce's target height, the painting drops straight down.
                if (pos.Y > ypos)
                    vector.X = 0;

                if ((fallalpha += 0.05f) > 1f)
                    fallalpha = 1f;

                angle += anglevec;

                Direction touchdown = Move(map, objects);
                // On landing, launches a hop 3 units down and 4 sideways, computed by JumpTo
                // against GRAVITY, and rolls the side of the next hop.
                if ((touchdown & Direction.Down) != 0)
                {
                    Vector2 target = pos;
                    target.Y += 3f;

                    ypos = target.Y;

                    if (nextright)
                        target.X += 4f;
                    else
                        target.X -= 4f;

                    Global.JumpTo(pos, target, GRAVITY, 1.9f, out vector.X, out vector.Y);

                    if(alpha>0.1f)
                        Global.soundman.PlaySound("PictureBounce");

                    GetNextDirn(target);

                    // Below y 22 the painting starts fading out.
                    if(pos.Y>22f)
                        fadeout=true;
                }
            }

            // Dead paintings fade to nothing in 20 updates and stay that way. A fade-out instead
            // resets the painting once alpha drops below zero. The last branch then brings it back
            // at 0.01 per update, taking about 100 updates.
            if (dead)
            {
                if ((alpha -= 0.05f) < 0f)
                    alpha = 0f;
            }
            else if (fadeout)
            {
                if ((alpha -= 0.05f) < 0f)
                {
                    falling = false;
                    fadeout = false;
                    angle = 0;
                    vector = Vector2.Zero;
                    pos = startpos;
                    depth = 0.5f;
                }

            }
            else if (alpha < 1f)
            {
                if ((alpha += 0.01f) > 1f)
                    alpha = 1f;
            }


            return base.Update(map, objects);
        }

        public override void Draw(RenderOpts render, Map map)
        {
            // The normal frame is drawn first each time; any zap or fallen frame is then drawn at
            // depth 0.5.
            depth = 0.6f;
             //normal
            frame = picture * 3 + 1;
            Draw(render, map, Color.White,Vector2.One, angle);
            depth = 0.5f;
            if (zapcount > 0)
            {
                // Cross-fades between two of three spark textures, moving on every 4 updates. For
                // example, zapcount 50 gives z 2, so textures 0 and 1 are drawn at alpha 1/3 and
                // 2/3.
                int z = zapcount % 12;
                int[] zp = new int[2];
                float[] alp = new float[2];
                float fade = 1f;

                zp[0] = z / 4;
                zp[1] = zp[0] + 1;
                alp[0] = (3 - z % 4) / 3f;
                alp[1] = 1f - alp[0];
                if (zp[1] == 3)
                    zp[1] = 0;

                // In the last 40 updates of a zap, the sparks and the zapped frame fade by
                // zapcount/40.
                if (zapcount < 40)
                {
                    fade = ((float)this.zapcount) / 40.0f;
                    alp[0] *= fade;
                    alp[1] *= fade;
                }

                for (int i = 0; i < 2; i++)
                {
                    // Sparks are drawn outward from the right edge, then mirrored from the left
                    // edge with the origin at the texture's far side.
                    Map.RenderArgs args = new Map.RenderArgs(render.masked);
                    args.shugtex = GfxSet2.Boss.zapps[zp[i]];
                    args.pos = CentreRight;
                    args.origin = new Vector2(0, args.shugtex.Value.Height / 2f);
                    args.tint = new Color(new Vector4(1f,1f,1f,alp[i]));
                    map.DrawOnMap(ref args);

                    args.pos = CentreLeft;
                    args.origin.X = args.shugtex.Value.Width;
                    args.effect = SpriteEffects.FlipHorizontally;
                    map.DrawOnMap(ref args);
                }
                
                    
                frame = picture * 3 + 2;
                Color zapfade = new Color( new Vector4(1f,1f,1f,fade));
                Draw(render, map, zapfade, Vector2.One, angle);
                // While zapped, the fallen frame is not drawn.
                return;
            }

            if (falling)
            {
                frame = picture * 3;
                //fallen off
                Draw(render, map, new Color( new Vector4(1f, 1f, 1f, fallalpha)),Vector2.One, angle);
            }
        }

        /// <summary>
        /// Picks the direction of the next bounce, keeping the painting within the limits of the wall.
        /// </summary>
        public void GetNextDirn(Vector2 targetpos)
        {

            // Random side, overridden near the wall edges: always right when left of x 19, and
            // always left when right of x 43.
            int rndint=rnd.Next(2);
            nextright = rndint == 0;

            if (targetpos.X < 19)
                nextright = true;

            if (targetpos.X > 43)
                nextright = false;

            // The spin speed is scaled by 0.05 and turns the same way as the bounce.
            anglevec = (1f + Global.RndFloat()) * 0.05f;

            if (!nextright)
                anglevec = -anglevec;
        }

        public override HitAction PlayerHit()
        {
            // Only a painting in an active fall is deadly.
            if (falling && dead == false && fadeout == false)
                return HitAction.Death;
            return HitAction.None;
        }
    }
}
