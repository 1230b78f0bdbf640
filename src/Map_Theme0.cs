/*
 * Gives levels that use graphics set 0 their look: black base colour, set-0 platform, tendril,
 * border and background textures, and a pair of textured light shafts that sway slowly. The static
 * constructor builds the shaft mesh and effect once, and all instances share them. Each Update
 * advances the shared sway phase, and Draw uses it to turn the mesh about a point next to the
 * right tendril before the base map draws.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Shuggy
{
    
    class Map_Theme0 : Map_Theme
    {
        /// <summary>
        /// Offsets in world units, used in Draw to place the shaft pivot just right of and above
        /// the right tendril.
        /// </summary>
        const float SHAFT_DIST_WORLD   = 10;
        const float SHAFT_LENGTH_WORLD = 128;
        /// <summary>
        /// Model-space distance from the pivot to the near end of each shaft; SHAFT_LENGTH is how
        /// far each shaft reaches beyond it.
        /// </summary>
        const float SHAFT_DIST = 320;
        const float SHAFT_LENGTH = 4096;
        private static ModelTriListTex lightshafts;
        private static BasicEffect     effect;
        /// <summary>
        /// Sway phase in radians; Update adds 0.004 per call, so one full sine swing takes about
        /// 1571 updates.
        /// </summary>
        private float shaftangle = 0;
        public Map_Theme0() { Init(); }
        public Map_Theme0(LevelReader reader, List<MapRotation> rotates) : base(reader, rotates) { Init(); }
        private void Init()
        {
            gfxset = 0;
            basecolor = new Color(77, 8, 147);
            maskalpha = 115;
            
            basecolor = Color.Black;
            maskalpha = 255;
            masktex   = GfxSet0.Map.plattex[0];
            tendriltex = GfxSet0.Map.tendril[0];
            bordertex = GfxSet0.Map.borders; 
        }
        /// <summary>
        /// Runs once for the type and fills two quads of two triangles each, (v0,v1,v2)+(v3,v2,v1)
        /// and the mirrored (v4,v5,v6)+(v7,v6,v5). Both hang from y=-320 down to y=-4416.
        /// </summary>
        static Map_Theme0()
        {
            effect  = ModelHelp.CreateBasicEffect();

            VertexPositionTexture[] alist = new VertexPositionTexture[12];

            // The first shaft spans x -160 to -32 (128 wide) and the second x 64 to 128 (64 wide).
            float x0 = -160;
            float x1 = -32;
            Vector3 v0 = new Vector3(x0, 0 - SHAFT_DIST, 0);
            Vector3 v1 = new Vector3(x1, 0 - SHAFT_DIST, 0);
            Vector3 v2 = new Vector3(x0, -SHAFT_LENGTH - SHAFT_DIST, 0);
            Vector3 v3 = new Vector3(x1, -SHAFT_LENGTH - SHAFT_DIST, 0);

            alist[0] = new VertexPositionTexture(v0, new Vector2(0, 0));
            alist[1] = new VertexPositionTexture(v1, new Vector2(1, 0));
            // A V coordinate above 1 makes the texture repeat along the shaft: 64 times on this
            // one, 128 times on the mirrored one. This depends on the wrap sampler that Draw sets.
            alist[2] = new VertexPositionTexture(v2, new Vector2(0, SHAFT_LENGTH_WORLD / 2));
            alist[3] = new VertexPositionTexture(v3, new Vector2(1, SHAFT_LENGTH_WORLD / 2));
            alist[4] = new VertexPositionTexture(v2, new Vector2(0, SHAFT_LENGTH_WORLD / 2));
            alist[5] = new VertexPositionTexture(v1, new Vector2(1, 0));
            // mirrored
            float x2 = 64;
            float x3 = SHAFT_LENGTH_WORLD;
            Vector3 v4 = new Vector3(x2, 0 - SHAFT_DIST, 0);
            Vector3 v5 = new Vector3(x3, 0 - SHAFT_DIST, 0);
            Vector3 v6 = new Vector3(x2, -SHAFT_LENGTH - SHAFT_DIST, 0);
            Vector3 v7 = new Vector3(x3, -SHAFT_LENGTH - SHAFT_DIST, 0);
            alist[6] = new VertexPositionTexture(v4, new Vector2(0, 0));
            alist[7] = new VertexPositionTexture(v5, new Vector2(1, 0));
            alist[8] = new VertexPositionTexture(v6, new Vector2(0, SHAFT_LENGTH_WORLD));
            alist[9] = new VertexPositionTexture(v7, new Vector2(1, SHAFT_LENGTH_WORLD));
            alist[10] = new VertexPositionTexture(v6, new Vector2(0, SHAFT_LENGTH_WORLD));
            alist[11] = new VertexPositionTexture(v5, new Vector2(1, 0));

            lightshafts = new ModelTriListTex(alist);

            effect.LightingEnabled = false;
        }
        public override void DrawBackGround(RenderOpts render, bool vomit)
        {
            ShugTex backTex = GfxSet0.Map.background[0];
            PasteBackground(render.masked, backTex);

            base.DrawBackGround(render, vomit);
        }
        public override void Draw(RenderOpts render)
        {
            

            Vector2 tpos = new Vector2(RightTendrilPos+SHAFT_DIST_WORLD, 0-SHAFT_DIST_WORLD);
            // The tilt swings between 0.54 and 0.86 radians. For example, a phase of 0 gives 0.7.
            float angle = (float)(0.7 + Math.Sin(shaftangle)*0.16);
            effect.World = GetTranslation(tpos);
            // Multiplying the rotation first spins the mesh about its own origin before
            // GetTranslation moves it to tpos, so the shafts pivot at that point.
            effect.World = Matrix.CreateRotationZ(-angle)*effect.World;
            effect.Texture = GfxSet0.Map.lightshaft;

            // Wrap addressing is required because the shaft V coordinates run far past 1. Clamping
            // would smear the texture's last row along nearly the whole length.
            Global.graphics.GraphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;

            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                lightshafts.Render();
            }
            base.Draw(render);
        }
        public override void Update()
        {
            shaftangle += 0.0040f;
            base.Update();
        }
    }
}
