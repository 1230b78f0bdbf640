/*
 * Visual effects and effect-like objects: a fading dust burst, a full-screen ghosting overlay
 * driven by a decaying strength, a heat-haze quad drawn with a custom shader and vertex format, a
 * three-piece platform that follows a looping path, and a lava area drawn as many shader-fed blob
 * quads. The game objects are advanced by Update each tick and rendered by Draw. Effect_Blur and
 * Effect_HeatHaze instead expose their own Update and Draw for the caller to run each frame.
 * VertexHeatHaze.LoadGraphicsContent must run before heat haze is drawn, because its declaration
 * stays null until then.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Shuggy
{
    /// <summary>
    /// Burst of small dust particles fanned out from a surface; the whole object is removed as soon
    /// as any one particle has faded out.
    /// </summary>
    class KickDust : GameObject
    {
        struct Particle
        {
            public Vector2 pos;
            /// <summary>
            /// angle is in radians and alphachange is always negative, so alpha only falls.
            /// </summary>
            public float angle, speed, alpha, alphachange;
        }

        Particle[] parts;

        /// <summary>
        /// Each particle starts at the centred position, spread along the surface: for Up or Down
        /// its X gets a random offset within plus or minus scale/2, otherwise its Y does. Angles
        /// cover a half circle of PI radians, shifted by subtracting Global.AngleFromDirn(up).
        /// </summary>
        public KickDust(Vector2 pos, float scale, Direction up, int count, LevelData levdata)
            :base(up, levdata)
        {
            this.parts = new Particle[count];

            NormalSize = new Vector2(0.25f, 0.25f);
            this.scale = scale;

            ab |= Flags.Unmovable;

            texstrip = GfxMain.Objects.kickdust;

            this.levdata = levdata;
            // pos is moved back by half of Size so the burst is centred on the given point rather
            // than starting at it.
            this.pos = pos - new Vector2(Size.X / 2, Size.Y / 2);

            for (int count2 = 0; count2 < count; count2++)
            {
                parts[count2].pos = this.pos;

                if (up == Direction.Up || up == Direction.Down)
                    parts[count2].pos.X += (float)((Global.rnd.NextDouble() - 0.5) * (float)scale);
                else
                    parts[count2].pos.Y += (float)((Global.rnd.NextDouble() - 0.5) * (float)scale);

                parts[count2].angle = (float)(Global.rnd.NextDouble() * Math.PI);
                parts[count2].angle -= Global.AngleFromDirn(up);
                // Speed lies in [0.4, 1.4) * 0.025 * scale; with scale 2 that is 0.02 up to 0.07
                // per update.
                parts[count2].speed = (float)((Global.rnd.NextDouble() + 0.4) * 0.025 * scale);

                parts[count2].alpha = 1;
                // (NextDouble + 1) * 0.02 gives a fade of 0.02 to 0.04 per update, so a particle
                // goes from 1 to below 0 in roughly 25 to 50 updates.
                parts[count2].alphachange = (float)-((Global.rnd.NextDouble() + 1) * 0.02);
            }
        }

        public override bool Popable
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Moves each particle along its angle, slows it by 0.0005 per update with a floor of zero,
        /// and fades it. The first particle whose alpha drops below zero returns Remove, before the
        /// remaining particles or the base update run.
        /// </summary>
        public override UpdateAction Update(Map map, GameObjects objects)
        {
            for (int count = 0; count < this.parts.Length; count++)
            {
                vector.X = (float)(parts[count].speed * Math.Cos(parts[count].angle));
                // Y grows downward in this game's coordinates (Shmoo gravity adds to Y), so the
                // sine term is negated to make positive angles point up.
                vector.Y = (float)(-parts[count].speed * Math.Sin(parts[count].angle));

                parts[count].pos += vector;

                parts[count].speed -= 0.02f / 40;

                if (this.parts[count].speed < 0)
                    this.parts[count].speed = 0;

                this.parts[count].alpha += parts[count].alphachange;

                if (this.parts[count].alpha < 0)
                    return UpdateAction.Remove;
            }

            return base.Update(map, objects);
        }

        /// <summary>
        /// Every particle uses the first texture frame, scaled by scale and tinted white with its
        /// own alpha.
        /// </summary>
        public override void Draw(RenderOpts render, Map map)
        {
            Map.RenderArgs args = new Map.RenderArgs(render.masked);

            args.shugtex = this.texstrip[0];

            for (int count = 0; count < this.parts.Length; count++)
            {
                args.pos = this.parts[count].pos;
                args.tint = new Color(new Vector4(1, 1, 1, this.parts[count].alpha));
                args.scale = new Vector2(scale);

                map.DrawOnMap(ref args);
            }
        }
    }

    /// <summary>
    /// Ghosting overlay: Boost raises a strength value, Update lets it decay, and Draw blends the
    /// previous frame over the screen with that strength as alpha.
    /// </summary>
    class Effect_Blur
    {
        SpriteBatch batch;
        float blurcount;
        float blurboost = 0.38f;

        public float BlurBoost
        {
            set { blurboost = value; }
        }

        float blurdecay = 0.01f;

        public float BlurDecay
        {
            set { blurdecay = value; }
        }

        public Effect_Blur()
        {
            batch = new SpriteBatch(Global.graphics.GraphicsDevice);
        }

        public void Boost()
        {
            // Caps the strength at 0.88: with the default boost 0.38, a strength of 0.6 jumps to
            // 0.88, while 0.3 becomes 0.68.
            if (blurcount > 0.88f - blurboost)
                blurcount = 0.88f;
            else
                blurcount += blurboost;
        }

        //must use forcealpha when fading
        public void Draw(Texture2D lastframe, byte forcealpha)
        {
            // Nothing is drawn once the blur has decayed and no alpha is forced.
            if (blurcount == 0 && forcealpha == 0)
                return;

            Color alpha;

            // A non-zero forcealpha overrides the blur strength. Otherwise the strength maps to
            // 0..255, at most 224, because Boost caps it at 0.88.
            if (forcealpha > 0)
                alpha = new Color(255, 255, 255, (int)forcealpha);
            else
                alpha = new Color(255, 255, 255, (int)(byte)(255 * blurcount));

            batch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
            batch.Draw(lastframe, Vector2.Zero, alpha);
            batch.End();
        }

        /// <summary>
        /// Subtracts blurdecay per call with a floor of zero; with the default 0.01, a full 0.88
        /// decays in about 88 calls.
        /// </summary>
        public void Update()
        {
            if (blurcount > 0)
                if ((blurcount = blurcount - blurdecay) <= 0)
                    blurcount = 0;
        }
    }

    /// <summary>
    /// Heat-haze vertex: a position, a coordinate into the background texture, and a second
    /// coordinate (channel 1) into the displacement map, laid out at byte offsets 0, 8 and 16 for
    /// 24 bytes in total. Only disptex is public, so Draw sets it after construction.
    /// </summary>
    struct VertexHeatHaze : IVertexType
    {
        Vector2 pos;
        Vector2 texture0;
        public Vector2 disptex;

        static VertexDeclaration vertexdecl;

        public static VertexElement[] Elements = new VertexElement[]
        {
            new VertexElement(0, VertexElementFormat.Vector2, VertexElementUsage.Position, 0),
            new VertexElement(sizeof(float) * 2, VertexElementFormat.Vector2,
              VertexElementUsage.TextureCoordinate, 0),
			  new VertexElement(sizeof(float) * 4, VertexElementFormat.Vector2,
              VertexElementUsage.TextureCoordinate, 1)
        };

        public static int SizeInBytes = sizeof(float) * 6;

        public VertexHeatHaze(Vector2 pos, Vector2 tex0)
        {
            this.pos = pos;
            this.texture0 = tex0;
            this.disptex = Vector2.Zero;
        }

        /// <summary>
        /// Returns null until LoadGraphicsContent has built the declaration from Elements.
        /// </summary>
        public VertexDeclaration VertexDeclaration
        {
            get
            {
                return vertexdecl;
            }
        }

        public static void LoadGraphicsContent()
        {
            vertexdecl = new VertexDeclaration(Elements);
        }
    }

    /// <summary>
    /// Draws a world rectangle as a shader quad, fed with the background texture, the displacement
    /// map, fade bounds and a vertical offset that grows on each Update.
    /// </summary>
    class Effect_HeatHaze
    {
        /// <summary>
        /// The effect is static and reconfigured by every constructor, so all instances share one
        /// technique and one displacement map.
        /// </summary>
        static Effect effect;
        VertexHeatHaze[] hazepos;

        //vars
        float hazeupoffset;

        public Effect_HeatHaze()
        {
            effect = GfxMain.Effects.heathaze;
            effect.CurrentTechnique = effect.Techniques["HeatHaze"];

            effect.Parameters["DispMap"].SetValue(GfxMain.Map.heathazemap);

            hazepos = new VertexHeatHaze[4];
        }

        public void Update()
        {
            // Advances by 0.002 per call and is passed to the shader as UpOffset on each Draw.
            hazeupoffset += 0.002f;
        }

        public void Draw(Texture2D tex, Map map, Rectangle rect)
        {
            //get coords
            Vector2 a = new Vector2(rect.Left, rect.Top);
            // rect is in map tiles. Its corners are converted to screen positions and divided by
            // the screen size to give normalised coordinates into tex. The vertex positions are
            // the rect's size in 32-unit tiles, relative to its top-left corner, which the
            // Projection matrix translates into place.
            Vector2 b = new Vector2(rect.Right, rect.Bottom);
            // The bottom edge is pushed half a tile lower, so a rect 3 tiles high covers 3.5.
            b.Y += 0.5f;

            Vector2 al = map.WorldToScreen(a);
            Vector2 bl = map.WorldToScreen(b);

            al.X /= (float)Global.screenWidth;
            bl.X /= (float)Global.screenWidth;

            al.Y /= (float)Global.screenHeight;
            bl.Y /= (float)Global.screenHeight;

            //texture size
            float x = (b.X - a.X) * 32;
            // Example: a rect 5 tiles wide and 2 high (2.5 after the extension) gives a quad of
            // 160 by 80 units.
            float y = (b.Y - a.Y) * 32;

            //set map
            Matrix mat = map.GetTranslation(a) * ModelHelp.view * ModelHelp.projection;
            effect.Parameters["Projection"].SetValue(mat);
            effect.Parameters["Background"].SetValue(tex);
            effect.Parameters["UpOffset"].SetValue(hazeupoffset);

            //set coords
            hazepos[0] = new VertexHeatHaze(new Vector2(0, 0), new Vector2(al.X, al.Y));
            // The order top-left, top-right, bottom-left, bottom-right lets a two-triangle strip
            // cover the rectangle; y is negated so the quad extends along negative model Y from
            // the top-left corner.
            hazepos[1] = new VertexHeatHaze(new Vector2(x, 0), new Vector2(bl.X, al.Y));
            hazepos[2] = new VertexHeatHaze(new Vector2(0, -y), new Vector2(al.X, bl.Y));
            hazepos[3] = new VertexHeatHaze(new Vector2(x, -y), new Vector2(bl.X, bl.Y));

            //disp coords

            float texturesize = (float)GfxMain.Map.heathazemap.Width / 32;

            // Displacement coordinates are world tile positions divided by the number of tiles the
            // displacement map spans at 32 pixels per tile, so the pattern is tied to the level
            // rather than to the screen. A 256-pixel-wide map spans 8 tiles, so tile X 20 maps to
            // 2.5.
            hazepos[0].disptex = new Vector2(a.X / texturesize, a.Y / texturesize);
            hazepos[1].disptex = new Vector2(b.X / texturesize, a.Y / texturesize);
            hazepos[2].disptex = new Vector2(a.X / texturesize, b.Y / texturesize);
            hazepos[3].disptex = new Vector2(b.X / texturesize, b.Y / texturesize);

            // Fade bounds use the same units as disptex: a band four tiles down from the top edge
            // and a band one tile in from each side edge.
            effect.Parameters["Fadey0"].SetValue((a.Y + 0) / texturesize);
            effect.Parameters["Fadey1"].SetValue((a.Y + 4) / texturesize);

            effect.Parameters["Fadexl0"].SetValue((a.X + 0) / texturesize);
            effect.Parameters["Fadexl1"].SetValue((a.X + 1) / texturesize);
            effect.Parameters["Fadexr0"].SetValue((b.X - 1) / texturesize);
            effect.Parameters["Fadexr1"].SetValue((b.X + 0) / texturesize);

            // The pass is applied only after every parameter is set, so the shader uses this
            // call's values.
            effect.CurrentTechnique.Passes[0].Apply();

            Global.graphics.GraphicsDevice.BlendState = BlendState.NonPremultiplied;

            //draw
            Global.graphics.GraphicsDevice.DrawUserPrimitives<VertexHeatHaze>(PrimitiveType.TriangleStrip, hazepos, 0, 2);
        }
    }

    //shared textures
    class Level25CoOp_Platform : PathMover
    {
        protected static Texture2D[] imgs = new Texture2D[3];

        /// <summary>
        /// Builds one of three pieces: section selects the texture frame and, for sections 1 and 2,
        /// offsets the position and changes the size relative to section 0 at pos.
        /// </summary>
        public Level25CoOp_Platform(Vector2 pos, int section, LevelData levdata)
            : base(levdata)
        {
            ab |= Flags.OneWayUp | Flags.Hard;
            texstrip = GfxMain.Objects.coop25platform;

            this.frame = section;
            if (section == 0)
                NormalSize = new Vector2(7, 2);

            if (section == 1)
            {
                pos += new Vector2(2, 2);
                NormalSize = new Vector2(3, 3);
            }

            if (section == 2)
            {
                pos += new Vector2(-1, 5);
                NormalSize = new Vector2(9, 2);
            }

            this.pos = pos;

            float[][] path = new float[8][];

            // Each row holds four values. The first two values of the eight rows sum to zero in X
            // (0+4+21+4+0-4-21-4) and in Y (-42-4+0+4+42+4+0-4), so the legs close into a loop,
            // and every section is given identical rows.
            path[0] = new float[] { 0, -42, 0, -0.05f };
            path[1] = new float[] { 4, -4, 0.05f, 0 }; //diag
            path[2] = new float[] { 21, 0, 0.05f, 0 }; //hor
            path[3] = new float[] { 4, 4, 0, 0.05f }; //diag
            path[4] = new float[] { 0, 42, 0, 0.05f };
            path[5] = new float[] { -4, 4, -0.05f, 0 }; //diag
            path[6] = new float[] { -21, 0, -0.05f, 0 };
            path[7] = new float[] { -4, -4, 0, -0.05f };

            SetPath(path);
        }

        public override bool Popable
        {
            get
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Lava area drawn as BLOBCOUNT blob quads per tile cell, with a frame counter passed to the
    /// shader each Draw.
    /// </summary>
    class Lava : GameObject
    {
        static int BLOBCOUNT = 16;

        /// <summary>
        /// 28-byte vertex: a position at offset 0, a Vector2 at 12 tagged PointSize that carries
        /// per-blob data, and a texture corner at 20.
        /// </summary>
        struct VertexLava : IVertexType
        {
            Vector3 pos;
            Vector2 info;
            Vector2 tex;

            static VertexDeclaration vertexdecl;

            public static VertexElement[] Elements =
            {
                new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
			    new VertexElement(12,VertexElementFormat.Vector2,VertexElementUsage.PointSize, 0),
                new VertexElement(20,VertexElementFormat.Vector2,VertexElementUsage.TextureCoordinate, 0), 
            };

            public VertexLava(Vector3 pos, Vector2 info, Vector2 tex)
            {
                this.pos = pos;
                this.info = info;
                this.tex = tex;
            }

            public VertexDeclaration VertexDeclaration
            {
                get
                {
                    return vertexdecl;
                }
            }

            /// <summary>
            /// The static constructor builds the declaration on first use of the type, so no
            /// separate load call is needed, unlike VertexHeatHaze.
            /// </summary>
            static VertexLava()
            {
                vertexdecl = new VertexDeclaration(Elements);
            }
        }

        VertexBuffer pointbuf;

        int time;
        int width, height;

        /// <summary>
        /// pos moves down 2 tiles and height shrinks by one before either is stored. Width 3 and
        /// height 2 give 3*1*16 = 48 blobs, 288 vertices and 96 triangles.
        /// </summary>
        public Lava(Vector2 pos, int width, int height, LevelData levdata)
            : base(levdata)
        {
            pos.Y += 2;

            height--;

            depth = 0.9f;

            VertexLava[] points = new VertexLava[BLOBCOUNT * width * height * 6];

            ab |= Flags.Unmovable | Flags.NoRender;
            ab &= ~Flags.InWater;
            this.pos = pos;
            this.width = width;
            this.height = height;

            // Each blob's six vertices share one random position inside the area (X in
            // 0..32*width, Y in 0..-32*height) and one random integer 0..139 in info.X. Only the
            // texture corners differ, forming the triangles (0,0),(0,1),(1,0) and
            // (1,0),(0,1),(1,1).
            for (int count = 0; count < BLOBCOUNT * width * height; count++)
            {
                Vector3 info = Vector3.Zero;
                info.X = (float)(32 * width * Global.rnd.NextDouble());
                info.Y = -(float)(32 * height * Global.rnd.NextDouble());
                info.Z = 0;

                Vector2 speed = Vector2.Zero;
                speed.X = Global.rnd.Next(140);

                points[count * 6] = new VertexLava(info, speed, new Vector2(0,0));
                points[count * 6 + 1] = new VertexLava(info, speed, new Vector2(0, 1));
                points[count * 6 + 2] = new VertexLava(info, speed, new Vector2(1, 0));
                points[count * 6 + 3] = new VertexLava(info, speed, new Vector2(1, 0));
                points[count * 6 + 4] = new VertexLava(info, speed, new Vector2(0, 1));
                points[count * 6 + 5] = new VertexLava(info, speed, new Vector2(1, 1));
            }

            // The buffer is filled once and the CPU never rewrites the blobs; per-frame change
            // reaches the shader only through Time.
            pointbuf = new VertexBuffer(Global.graphics.GraphicsDevice, 
                typeof(VertexLava), BLOBCOUNT * width * height * 6, BufferUsage.WriteOnly);

            pointbuf.SetData(points);
        }

        public override UpdateAction Update(Map map, GameObjects objects)
        {

            // Counts updates for the Time parameter; UpdateAction.None is returned without calling
            // the base update.
            time += 1;

            return UpdateAction.None;
        }

        public override void Draw(RenderOpts render, Map map)
        {
            Effect effect = GfxMain.Effects.lava;
            effect.CurrentTechnique = effect.Techniques["Lava"];

            Matrix mat = map.GetTranslation(pos) * ModelHelp.view * ModelHelp.projection;
            effect.Parameters["Projection"].SetValue(mat);
            effect.Parameters["Texture"].SetValue(GfxMain.Effects.lavablob);
            effect.Parameters["Time"].SetValue(time);

            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Apply();

                Global.graphics.GraphicsDevice.BlendState = BlendState.NonPremultiplied;
                Global.graphics.GraphicsDevice.SetVertexBuffer(pointbuf);

                // Two triangles per blob, matching the six vertices per blob written in the
                // constructor; the buffer is unbound after each pass.
                Global.graphics.GraphicsDevice.DrawPrimitives(PrimitiveType.TriangleList, 0, width * height * BLOBCOUNT * 2);

                Global.graphics.GraphicsDevice.SetVertexBuffer(null);
            }
        }

        public override bool Popable
        {
            get
            {
                return false;
            }
        }
    }
}
