/*
 * Draws a vacuum swirl around a position as 4096 random vertices, which the vacuum shader renders
 * as 2048 lines. The constructor fills a write-only vertex buffer once. Update advances a time
 * counter and ramps a fade value, and Draw passes position, time and fade to the vacuum effect.
 * Finish and NoFinish choose whether the fade falls or rises.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Shuggy
{
    class Vacuum
    {
        static int BITCOUNT = 4096;

        struct VertexVacuum : IVertexType
        {
            /// <summary>
            /// Per-vertex data: X is a random angle from 0 to 2π and Y a random value from 0 to
            /// 320, declared to the device as a Position Vector2.
            /// </summary>
            Vector2 movement;

        static VertexDeclaration vertexdecl;
        public static VertexElement[] Elements;
        public VertexDeclaration VertexDeclaration
        {
            get { return vertexdecl; }
        }
            /// <summary>
            /// The argument is ignored. A parameter is needed because a C# struct of this kind
            /// cannot declare its own parameterless constructor.
            /// </summary>
            public VertexVacuum(int dummy)
            {
                movement = Vector2.Zero;
                movement.X = (float)(Math.PI*2 * Global.rnd.NextDouble());
                movement.Y = (float)(320.0f * Global.rnd.NextDouble());
            }

            static VertexVacuum()
            {
                VertexElement[] elems = { new VertexElement(0,
                    VertexElementFormat.Vector2, VertexElementUsage.Position, 0)};
                VertexVacuum.Elements = elems;
                vertexdecl = new VertexDeclaration(elems);

            }
        };

        VertexBuffer pointbuf;
        int time = 0;
        float fade = 0;
        bool on = true;
        bool posfixed;
        Vector2 pos;

        public Vector2 Pos
        {
            get { return pos; }
            // Once FixPos has run, setting Pos does nothing.
            set { if(!posfixed) pos = value; }
        }

        public Vacuum(Vector2 pos)
        {
            VertexVacuum[] points = new VertexVacuum[BITCOUNT];
            this.pos = pos;
            
            for (int n = 0; n < BITCOUNT; n++)
            {
                points[n] = new VertexVacuum(0);
            }

            pointbuf = new VertexBuffer(Global.graphics.GraphicsDevice, typeof(VertexVacuum), BITCOUNT,
                BufferUsage.WriteOnly);
            pointbuf.SetData(points);
        }

        public bool Update()
        {
            time += 1;
            // Fade rises by 0.01 per update and reaches full strength after 100 updates. After
            // Finish it falls at the same rate, and Update returns true only on the update where
            // it reaches zero.
            if (on && fade < 1.0f)
            {
                fade += 0.01f;
            }
            if (!on && FltCmp.GT(fade, 0.0f))
            {
                fade -= 0.01f;
                if (FltCmp.LE(fade, 0.0f))
                {
                    return true;
                }
            }
            return false;
        }

        public void Finish()
        {
            on = false;
        }

        public void NoFinish()
        {
            on = true;
        }

        public float Strength()
        {
            return fade;
        }

        public void FixPos(Vector2 pos)
        {
            this.pos = pos;
            posfixed = true;
        }

        public void Draw(Map map)
        {
            Effect effect = GfxMain.Effects.vacuum;
            effect.CurrentTechnique = effect.Techniques["Vacuum"];

            effect.Parameters["Projection"].SetValue(
                map.GetTranslation(pos) * ModelHelp.view * ModelHelp.projection);
            effect.Parameters["Texture"].SetValue(GfxMain.Effects.vacuumblob);
            effect.Parameters["Time"].SetValue(time);
            effect.Parameters["Fade"].SetValue(fade);

            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Apply();

                Global.graphics.GraphicsDevice.SetVertexBuffer(pointbuf);
                // LineList pairs consecutive vertices, so 4096 vertices give 2048 lines. The
                // buffer is unbound after each pass.
                Global.graphics.GraphicsDevice.DrawPrimitives(PrimitiveType.LineList, 0, BITCOUNT / 2);
                Global.graphics.GraphicsDevice.SetVertexBuffer(null);
            }
        }
    }
}
