using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Shuggy
{
    /// <summary>
    /// Shared 3D helpers for effects drawn in map space. A map's GetTranslation gives the world
    /// matrix into screen pixels; view and projection then take pixels to the screen, y down.
    /// </summary>
    static class ModelHelp
    {
        public static Matrix view = Matrix.Identity;
        public static Matrix projection = Matrix.CreateOrthographicOffCenter(0, 1280, 720, 0, -1000, 1000);

        public static BasicEffect CreateBasicEffect()
        {
            BasicEffect effect = new BasicEffect(Global.graphics.GraphicsDevice);
            // Textured by default: callers only set Texture, and those drawing plain colours
            // switch it off themselves.
            effect.TextureEnabled = true;
            effect.View = view;
            effect.Projection = projection;
            return effect;
        }

        /// <summary>
        /// Indices drawing count triangles of a strip as a triangle list.
        /// </summary>
        public static short[] CreateTriStripIndices(int count)
        {
            short[] indices = new short[count * 3];
            for (int i = 0; i < count; i++)
            {
                // Every other triangle of a strip is flipped to keep one winding.
                indices[i * 3] = (short)(i + (i & 1));
                indices[i * 3 + 1] = (short)(i + 1 - (i & 1));
                indices[i * 3 + 2] = (short)(i + 2);
            }
            return indices;
        }
    }

    /// <summary>
    /// Position, normal and colour. Map_Theme3's rain carries the drop's world position in the
    /// normal slot.
    /// </summary>
    struct VertexPositionNormalColor : IVertexType
    {
        public Vector3 position;
        public Vector3 normal;
        public Color color;

        public static readonly VertexDeclaration vertexDeclaration = new VertexDeclaration(
            new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
            new VertexElement(12, VertexElementFormat.Vector3, VertexElementUsage.Normal, 0),
            new VertexElement(24, VertexElementFormat.Color, VertexElementUsage.Color, 0));

        public VertexPositionNormalColor(Vector3 position, Vector3 normal, Color color)
        {
            this.position = position;
            this.normal = normal;
            this.color = color;
        }

        VertexDeclaration IVertexType.VertexDeclaration
        {
            get { return vertexDeclaration; }
        }
    }

    /// <summary>
    /// A triangle list drawn with whatever effect pass is applied.
    /// </summary>
    class ModelTriList
    {
        VertexPositionColor[] verts;

        public ModelTriList(VertexPositionColor[] verts)
        {
            this.verts = verts;
        }

        public void Render()
        {
            Global.graphics.GraphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleList, verts, 0, verts.Length / 3);
        }
    }

    class ModelTriListTex
    {
        VertexPositionTexture[] verts;

        public ModelTriListTex(VertexPositionTexture[] verts)
        {
            this.verts = verts;
        }

        public void Render()
        {
            Global.graphics.GraphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleList, verts, 0, verts.Length / 3);
        }
    }

    class ModelLineStrip
    {
        VertexPositionColor[] points;

        public ModelLineStrip(VertexPositionColor[] points)
        {
            this.points = points;
        }

        public void UpdatePoints(VertexPositionColor[] points)
        {
            this.points = points;
        }

        public void Render()
        {
            Global.graphics.GraphicsDevice.DrawUserPrimitives(PrimitiveType.LineStrip, points, 0, points.Length - 1);
        }
    }
}
