/*
 * Builds a GPU particle burst as one game object: all particle motion is precomputed into a static
 * vertex buffer, and the "Particle" effect animates it from a shared frame counter. Callers set
 * the configuration properties and then call ExplodeEm or PopEm, which pick the motion type and
 * its ranges. Create then rolls random values for each particle, packs them into four vertices per
 * quad and uploads the vertex and index buffers. Update only advances, wraps and stops the
 * counter, and Draw passes that counter with the timing fields to the shader. The static
 * LoadGraphicsContent must run once before any Create.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Shuggy
{
    class Particles : GameObject
    {
        /// <summary>
        /// Length of one cycle in frames. PopEm sets it directly, and Create computes it for
        /// explosions.
        /// </summary>
        public int MaxTime { get { return maxtime; } }
        /// <summary>
        /// Upper bound of the random angle whose tangent shapes pop speeds; Create normalises by
        /// its tangent so pop components stay within 0..1.
        /// </summary>
        private float maxspeedangle = 1.2707963f;
        /// <summary>
        /// Draw renders nothing while this is false, and Update returns at once.
        /// </summary>
        private bool running = true;
        /// <summary>
        /// Frame value at which a soft stop ends; -1 never equals the counter, so no stop is
        /// pending.
        /// </summary>
        private int stoptime = -1;
        /// <summary>
        /// Sent to the shader as Starting. It is 1 during the first cycle and is cleared when the
        /// counter first wraps or when Create runs with midcycle.
        /// </summary>
        private int starting = 1;
        private bool popable = true;
        private float minstartsize = 1.0f;
        private float maxstartsize = 1.0f;
        private float minendsize = 1.0f;
        private float maxendsize = 1.0f;
        /// <summary>
        /// Defaults to a full turn, so explosions scatter in every direction unless MinAngle or
        /// MaxAngle narrow the range.
        /// </summary>
        private float maxangle = 6.2831855f;
        /// <summary>
        /// Per-axis extent of each particle's random spawn offset around the emitter.
        /// </summary>
        private Vector2 startrand = Vector2.Zero;
        private Vector2 accelrand = Vector2.Zero;
        private int fadeouttime = 16;
        private float maxrotate = 0.1f;
        private VertexBuffer pointbuf;
        private IndexBuffer indexbuf;
        /// <summary>
        /// Frame counter, kept in 0..maxtime-1 by Update.
        /// </summary>
        private int time;
        private int partcount;
        private float rotation;
        private Type type;
        private int texcount;
        private float mindist;
        private float maxdist;
        private float minspeed;
        private float maxspeed;
        private float popdist;
        private float gravity;
        private int mintime;
        private int maxtime;
        private bool die;
        private float minangle;
        private int fadeintime;
        /// <summary>
        /// When positive, frames left before a soft stop that removes the object; it also sets the
        /// range of explosion start offsets in Create.
        /// </summary>
        private int timer;
        /// <summary>
        /// ExplodeEm resets both end speeds, so MinEndSpeed and MaxEndSpeed must be set after it.
        /// </summary>
        private float minendspeed;
        private float maxendspeed;

        public override bool Popable { get { return popable; } }

        public bool Pops { set { popable = value; } }
        public Vector2 Position { set { pos = value; } }
        public float Alpha { set { alpha = value; } }
        public float ParticleScale { set { scale = value; } }
        public float Rotation { set { rotation = value; } }

        public float MinStartSize { set { minstartsize = value; } }
        public float MaxStartSize { set { maxstartsize = value; } }
        public float MinEndSize { set { minendsize = value; } }
        public float MaxEndSize { set { maxendsize = value; } }
        /// <summary>
        /// The combined setters write start and end bounds together, so the size stays fixed over a
        /// particle's life.
        /// </summary>
        public float MinSize { set { minstartsize = minendsize = value; } }
        public float MaxSize { set { maxstartsize = maxendsize = value; } }
        public float StartSize { set { minstartsize = maxstartsize = value; } }
        public float EndSize { set { minendsize = maxendsize = value; } }
        public float MinAngle { set { minangle = value; } }
        public float MaxAngle { set { maxangle = value; } }
        public Vector2 StartRandomness { set { startrand = value; } }
        public Vector2 AccelRandomness { set { accelrand = value; } }

        public int FadeOutTime { set { fadeouttime = value; } }
        public int FadeInTime { set { fadeintime = value; } }
        public float MaxRotate { set { maxrotate = value; } }
        public int Timer { set { timer = value; } }
        /// <summary>
        /// Overlay and BackGround are kept mutually exclusive: setting one clears the other.
        /// </summary>
        public bool Background { set { if (value) { ab &= ~Flags.Overlay; ab |= Flags.BackGround; } else { ab |= Flags.Overlay; ab &= ~Flags.BackGround; } } }

        public float MinEndSpeed { set { minendspeed = value; } }
        public float MaxEndSpeed { set { maxendspeed = value; } }

        public Particles(Vector2 startpos, SpriteSheetStrip tex, int texcount, LevelData levdata) : base(levdata)
        {
            // Particles take no collisions and are never saved with the level.
            ab |= Flags.Overlay | Flags.FreezeRespawnDying | Flags.NotSaved;
            ab &= ~Flags.Solid;
            pos = startpos;
            texstrip = tex;
            this.texcount = texcount;

            // A zero size keeps the emitter itself from occupying space.
            NormalSize = Vector2.Zero;
        }

        public Particles(Vector2 startpos, Texture2D tex, LevelData levdata) : base(levdata)
        {
            ab |= Flags.Overlay | Flags.FreezeRespawnDying | Flags.NotSaved;
            ab &= ~Flags.Solid;
            pos = startpos;
            // A plain texture is wrapped as a one-frame strip, so every particle uses frame 0.
            texstrip = new SpriteSheetStrip(tex);
            texcount = 1;

            NormalSize = Vector2.Zero;
        }

        /// <summary>
        /// Records the explosion parameters; nothing is built until Create. For example, minspeed
        /// 0.06 and maxspeed 0.1 give default end speeds of 0.006 and 0.01.
        /// </summary>
        public void ExplodeEm(int count, float mindist, float maxdist, float minspeed, float maxspeed)
        {
            type = Type.Explode;

            this.partcount = count;
            this.mindist = mindist;
            this.maxdist = maxdist;
            this.minspeed = minspeed;
            this.maxspeed = maxspeed;
            minendspeed = minspeed * 0.1f;
            maxendspeed = maxspeed * 0.1f;
        }

        public void PopEm(int count, float popdist, float gravity, int mintime, int maxtime)
        {
            // Pop uses fixed mintime..maxtime lifetimes instead of derived ones.
            type = Type.Pop;

            this.partcount = count;
            this.popdist = popdist;
            this.gravity = gravity;
            this.mintime = mintime;
            this.maxtime = maxtime;

            // Schedules a soft stop at the current counter value, so a pop plays one full cycle
            // and is then removed.
            Stop(false, true);
        }

        /// <summary>
        /// Rewinds to a fresh first cycle and cancels any pending soft stop.
        /// </summary>
        public void Restart()
        {
            time = 0;
            running = true;
            stoptime = -1;
            starting = 1;
        }

        /// <summary>
        /// An immediate stop hides the object at once, and the next Update removes it if die is
        /// set. Otherwise the run continues until the counter comes back round to its current
        /// value, one cycle later.
        /// </summary>
        public void Stop(bool immediate, bool die)
        {
            this.die = die;
            if (immediate)
            {
                running = false;
            }
            else
            {
                stoptime = time;
            }
        }

        /// <summary>
        /// Must follow ExplodeEm or PopEm, because it reads partcount, the speed ranges and
        /// maxtime. Each call builds new buffers from fresh random values.
        /// </summary>
        public void Create(bool midcycle = false)
        {
            float tanmaxspeedangle = (float)Math.Tan(maxspeedangle);
            if (midcycle)
            {
                starting = 0;
            }

            if (type == Type.Explode)
            {
                // Explosion cycle length comes from the same CalcAccel and CalcTime pair used per
                // particle, fed with the minimum speeds and maximum distance.
                float duration = Global.CalcAccel(minspeed, minendspeed, maxdist);
                maxtime = (int)(Global.CalcTime(minspeed, minendspeed, duration));
            }

            // Each particle is a quad of 4 vertices and 6 indices. Indices are 16-bit, so
            // partcount can be at most 8192, since 8191*4+3 = 32767.
            VertexParticle[] verts = new VertexParticle[partcount * 4];
            short[] indexes = new short[partcount * 6];

            for (int i = 0; i < partcount; i++)
            {
                Vector2 startrand = Vector2.Zero;
                Vector2 texpos = Vector2.Zero;
                Vector4 vector = Vector4.Zero;
                Vector4 sizeinfo = Vector4.Zero;
                Vector4 rotatation = Vector4.Zero;

                // Random offset in each axis, scaled by the configured extent, with a random sign.
                startrand.X = Global.RndFloat() * this.startrand.X;
                startrand.Y = Global.RndFloat() * this.startrand.Y;
                if (Global.rnd.Next(2) == 0) startrand.X = -startrand.X;
                if (Global.rnd.Next(2) == 0) startrand.Y = -startrand.Y;

                float time;

                if (type == Type.Explode)
                {
                    float angle = minangle + (maxangle - minangle) * Global.RndFloat();
                    float speed = minspeed + (maxspeed - minspeed) * Global.RndFloat();
                    float endspeed = minendspeed + (maxendspeed - minendspeed) * Global.RndFloat();
                    float dist = mindist + (maxdist - mindist) * Global.RndFloat();
                    // Acceleration is chosen so that a particle slows from speed to endspeed over
                    // dist, and time is how long that takes.
                    float accel = Global.CalcAccel(speed, endspeed, dist);
                    time = Global.CalcTime(speed, endspeed, accel);

                    // X and Y hold velocity and Z and W hold acceleration, both along the same
                    // heading, so a particle decelerates in a straight line.
                    vector.X = speed * (float)Math.Sin(angle);
                    vector.Y = speed * (float)Math.Cos(angle);
                    vector.Z = accel * (float)Math.Sin(angle);
                    vector.W = accel * (float)Math.Cos(angle);

                    // Z holds a random start frame within the cycle, from the timer range if one
                    // is set.
                    if (timer != 0)
                    {
                        rotatation.Z = timer * Global.RndFloat();
                    }
                    else
                    {
                        rotatation.Z = maxtime * Global.RndFloat();
                    }
                    // W is the end frame wrapped into the cycle. For example, maxtime 100, Z 80
                    // and time 50 give W 30.
                    rotatation.W = (rotatation.Z + time) % maxtime;
                }
                else
                {
                    // Tangent of a random angle divided by the tangent of the maximum gives a
                    // value in 0..1 that is biased toward small values. The sign is then
                    // randomised per axis.
                    float ax = Global.RndFloat() * maxspeedangle;
                    float ay = Global.RndFloat() * maxspeedangle;

                    vector.X = (float)Math.Tan(ax) / tanmaxspeedangle;
                    vector.Y = (float)Math.Tan(ay) / tanmaxspeedangle;
                    if (Global.rnd.Next(2) == 0) vector.X = -vector.X;
                    if (Global.rnd.Next(2) == 0) vector.Y = -vector.Y;
                    vector.Z = 0;
                    vector.W = gravity;
                    // Gives lifetimes of mintime..maxtime-1 frames; for example 20 and 40 give 20
                    // to 39.
                    time = mintime + Global.rnd.Next(maxtime - mintime);

                    rotatation.Z = 0;
                    rotatation.W = time;
                }

                float size = minstartsize + (maxstartsize - minstartsize) * Global.RndFloat();
                // Half-extent in 32-pixel units, taken from frame 0. For example, a 64-pixel-wide
                // frame at size 1 gives 64/32/2 = 1.
                sizeinfo.X = texstrip[0].Width * size / 32 / 2;
                sizeinfo.Y = texstrip[0].Height * size / 32 / 2;
                float size2 = minendsize + (maxendsize - minendsize) * Global.RndFloat();
                sizeinfo.Z = texstrip[0].Width * size2 / 32 / 2;
                sizeinfo.W = texstrip[0].Height * size2 / 32 / 2;
                // End half-extents are divided by the particle's lifetime in frames before they
                // are stored.
                sizeinfo.Z /= time;
                sizeinfo.W /= time;

                float startangle = MathHelper.TwoPi * Global.RndFloat();

                // Per-particle spin rate of up to maxrotate either way, plus a random start angle.
                rotatation.Y = maxrotate * Global.RndFloat();
                if (Global.rnd.Next(2) == 0) rotatation.Y = -rotatation.Y;

                int texindex = Global.rnd.Next(texcount);
                Vector2 texc = texstrip[texindex].TexCoordTL;
                Vector2 texd = texstrip[texindex].TexCoordBR;

                for (int j = 0; j < 4; j++)
                {
                    // Angle of the quad's diagonal. The four vertices sit at offsets of ±a and π±a
                    // from the start angle, which are the rectangle's four corners around the
                    // particle centre.
                    float anglesomething = (float)Math.Atan(sizeinfo.X / sizeinfo.Y);

                    if (j == 0) rotatation.X = startangle + anglesomething;
                    if (j == 1) rotatation.X = startangle + (MathHelper.Pi - anglesomething);
                    if (j == 2) rotatation.X = startangle + (MathHelper.Pi + anglesomething);
                    if (j == 3) rotatation.X = startangle - anglesomething;

                    // Corners in order are top-right, bottom-right, bottom-left and top-left of
                    // the chosen strip frame, matching the corner angles above.
                    if (j == 0) texpos = new Vector2(texd.X, texc.Y);
                    if (j == 1) texpos = new Vector2(texd.X, texd.Y);
                    if (j == 2) texpos = new Vector2(texc.X, texd.Y);
                    if (j == 3) texpos = new Vector2(texc.X, texc.Y);

                    verts[i * 4 + j] = new VertexParticle(startrand, texpos, vector, sizeinfo, rotatation);
                }

                // The two triangles are (0,1,2) and (3,0,2), which share the 0-2 diagonal.
                indexes[i * 6] = (short)(i * 4);
                indexes[i * 6 + 1] = (short)(i * 4 + 1);
                indexes[i * 6 + 2] = (short)(i * 4 + 2);
                indexes[i * 6 + 3] = (short)(i * 4 + 3);
                indexes[i * 6 + 4] = (short)(i * 4);
                indexes[i * 6 + 5] = (short)(i * 4 + 2);
            }

            pointbuf = new VertexBuffer(Global.graphics.GraphicsDevice, typeof(VertexParticle), partcount * 4, BufferUsage.WriteOnly);
            pointbuf.SetData(verts);

            indexbuf = new IndexBuffer(Global.graphics.GraphicsDevice, IndexElementSize.SixteenBits, partcount * 6, BufferUsage.WriteOnly);
            indexbuf.SetData(indexes);
        }

        /// <summary>
        /// Update only moves the shared counter forward; the shader does all particle motion.
        /// </summary>
        public override UpdateAction Update(Map map, GameObjects objects)
        {
            if (!running)
            {
                if (die)
                {
                    return UpdateAction.Remove;
                }

                return UpdateAction.None;
            }

            // Wrapping resets the counter to 0 and ends the first-cycle phase.
            if (++time == maxtime)
            {
                starting = 0;
                time = 0;
            }

            // A soft stop matches here once the counter has come all the way round.
            if (time == stoptime)
            {
                running = false;
                if (die)
                {
                    return UpdateAction.Remove;
                }
            }

            // Counts down and triggers a soft, removing stop when it reaches zero.
            if (timer > 0)
            {
                if (--timer == 0)
                {
                    Stop(false, true);
                }
            }

            return UpdateAction.None;
        }

        public override void Draw(RenderOpts render, Map map)
        {
            if (!running) return;

            GraphicsDevice device = Global.graphics.GraphicsDevice;
            device.BlendState = BlendState.NonPremultiplied;
            Effect eff = GfxMain.Effects.particles;

            // The emitter rotates by its own Rotation plus the angle of its Up direction before it
            // is translated to its map position.
            float angle = Global.AngleFromDirn(Up);

            Matrix world = Matrix.CreateRotationZ(-rotation - angle) * map.GetUnitTranslation(pos);
            world *= ModelHelp.view * ModelHelp.projection;

            eff.CurrentTechnique = eff.Techniques["Particle"];

            // The "Projection" parameter receives the full world-view-projection product.
            eff.Parameters["Projection"].SetValue(world);
            eff.Parameters["Texture"].SetValue(texstrip.Tex);
            eff.Parameters["Scale"].SetValue(map.Scale * scale);
            eff.Parameters["Time"].SetValue(time);
            eff.Parameters["MaxTime"].SetValue(maxtime);
            eff.Parameters["Alpha"].SetValue(alpha);
            eff.Parameters["FadeInTime"].SetValue(fadeintime);
            eff.Parameters["FadeOutTime"].SetValue(fadeouttime);
            eff.Parameters["StopTime"].SetValue(stoptime);
            eff.Parameters["Starting"].SetValue(starting);

            foreach (EffectPass pass in eff.CurrentTechnique.Passes)
            {
                pass.Apply();
                device.SetVertexBuffer(pointbuf);
                device.Indices = indexbuf;
                // A single call draws every quad as two triangles.
                device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, partcount * 6, 0, partcount * 2);
                device.SetVertexBuffer(null);
                device.Indices = null;
            }
        }

        /// <summary>
        /// Must run before any Create, because building a vertex buffer of VertexParticle needs the
        /// declaration that this creates.
        /// </summary>
        public static void LoadGraphicsContent()
        {
            VertexParticle.LoadGraphicsContent();
        }

        enum Type
        {
            Explode,
            Pop
        }

        /// <summary>
        /// One vertex of 64 bytes. rotate packs, in order, the corner angle, spin rate, start frame
        /// and end frame.
        /// </summary>
        struct VertexParticle : IVertexType
        {
            Vector2 pos;
            Vector2 texpos;
            Vector4 vector;
            Vector4 sizetime;
            Vector4 rotate;

            static VertexDeclaration vertexdecl;

            public VertexDeclaration VertexDeclaration { get { return vertexdecl; } }

            public VertexParticle(Vector2 pos, Vector2 texpos, Vector4 vector, Vector4 info, Vector4 rotate)
            {
                this.pos = pos;
                this.texpos = texpos;
                this.vector = vector;
                this.sizetime = info;
                this.rotate = rotate;
            }

            public static void LoadGraphicsContent()
            {
                vertexdecl = new VertexDeclaration(Elements);
            }

            /// <summary>
            /// The three Vector4 channels use the PointSize usage with indices 0-2 as generic
            /// slots. Their offsets follow the field order.
            /// </summary>
            public static VertexElement[] Elements = new VertexElement[]
            {
                new VertexElement( 0, VertexElementFormat.Vector2, VertexElementUsage.Position, 0 ),
                new VertexElement( 8, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0 ),
                new VertexElement( 16, VertexElementFormat.Vector4, VertexElementUsage.PointSize, 0 ),
                new VertexElement( 32, VertexElementFormat.Vector4, VertexElementUsage.PointSize, 1 ),
                new VertexElement( 48, VertexElementFormat.Vector4, VertexElementUsage.PointSize, 2 ),
            };

            /// <summary>
            /// Matches the layout: two Vector2 fields and three Vector4 fields make 8+8+16+16+16
            /// bytes.
            /// </summary>
            public static int SizeInBytes = 64;
        }
    }
}
