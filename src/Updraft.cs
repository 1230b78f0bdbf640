/*
 * Builds a column of rising dust particles once, stores each particle's random parameters in a
 * write-only vertex buffer, and leaves the motion to the updraft shader, which receives a frame
 * count as Time. Update only advances that count, and Draw sets the shader parameters and draws
 * the whole buffer in each pass. The object is not solid and is flagged to hit the player.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Runtime.InteropServices;

namespace Shuggy
{
  class Updraft : GameObject
  {
    VertexBuffer pointbuf;
    /// <summary>
    /// Particles per unit of height.
    /// </summary>
    const int BITCOUNT = 48 * 2;
    float rotation;
    int time;
    int height;
    public override bool Popable { get { return false; } }

    public Updraft(Vector2 pos, int height, LevelData levdata) : base(levdata)
    {
      // Six vertices per particle make two triangles that form one quad.
      var points = new VertexUpdraft[BITCOUNT * height * 6];
      ab |= Flags.AffectOnce | Flags.HitsPlayer;
      ab &= ~Flags.Solid;

      this.pos = pos;
      this.height = height;

      for (int i = 0; i < BITCOUNT * height; i++)
      {
        var bitpos = new Vector3((float)Global.rnd.NextDouble() * 32, 0, 0);
        // The fourth power is never negative, so size is at least 2.
        float size = (float)(Math.Pow(Global.RndFloat(), 4) * 5 + 2);
        // NextDouble is in [0, 1), so speed is in [2, 4) and offset stays below speed.
        float speed = (float)((Global.rnd.NextDouble() + 1) * 2);
        float distance = height * 32;
        float offset = (speed * (float)Global.rnd.NextDouble());
        // distance / speed is the particle's travel time. For example, height 2 gives distance 64,
        // and speed 3 gives about 21.3, so start is 0 to 20.
        int start = Global.rnd.Next((int)(distance / speed));
        // All six vertices share the particle data and differ only in their texture corner.
        points[i * 6 + 0] = new VertexUpdraft(bitpos, new Vector2(0, 0), size, speed, distance, offset, start);
        points[i * 6 + 1] = new VertexUpdraft(bitpos, new Vector2(0, 1), size, speed, distance, offset, start);
        points[i * 6 + 2] = new VertexUpdraft(bitpos, new Vector2(1, 0), size, speed, distance, offset, start);
        points[i * 6 + 3] = new VertexUpdraft(bitpos, new Vector2(1, 0), size, speed, distance, offset, start);
        points[i * 6 + 4] = new VertexUpdraft(bitpos, new Vector2(0, 1), size, speed, distance, offset, start);
        points[i * 6 + 5] = new VertexUpdraft(bitpos, new Vector2(1, 1), size, speed, distance, offset, start);
      }

      pointbuf = new VertexBuffer(Global.graphics.GraphicsDevice, typeof(VertexUpdraft), BITCOUNT * height * 6, BufferUsage.WriteOnly);
      pointbuf.SetData(points);
    }

    public override UpdateAction Update(Map map, GameObjects objects)
    {
      rotation += 0.01f;
      time++;
      return UpdateAction.None;
    }

    public override void Draw(RenderOpts render, Map map)
    {
      var effect = GfxMain.Effects.updraft;
      effect.CurrentTechnique = effect.Techniques["Updraft"];
      effect.Parameters["Projection"].SetValue(map.GetTranslation(pos) * ModelHelp.view * ModelHelp.projection);
      effect.Parameters["Texture"].SetValue(GfxMain.Effects.dust);
      effect.Parameters["Time"].SetValue(time);
      foreach (var efpass in effect.CurrentTechnique.Passes)
      {
        efpass.Apply();
        Global.graphics.GraphicsDevice.SetVertexBuffer(pointbuf);
        // The primitive count is in triangles, two per particle, so height 3 gives 288 particles,
        // 1728 vertices and 576 triangles.
        Global.graphics.GraphicsDevice.DrawPrimitives(PrimitiveType.TriangleList, 0, height * BITCOUNT * 2);
        Global.graphics.GraphicsDevice.SetVertexBuffer(null);
      }
    }

    [StructLayout(LayoutKind.Sequential)]
    private struct VertexUpdraft : IVertexType
    {
      private Vector3 pos;
      private Vector2 tex;
      private float size;
      private float speed;
      private float offset;
      private float time;
      private float start;

      static VertexDeclaration vertexdecl;
      /// <summary>
      /// Offsets follow the sequential field layout: 12 bytes of position, 8 of texture, then five
      /// floats at 20 to 36. PointSize indices 0 to 4 carry size, speed, offset, time and start.
      /// </summary>
      public static readonly VertexElement[] Elements =
      {
        new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
        new VertexElement(12, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0),
        new VertexElement(20, VertexElementFormat.Single, VertexElementUsage.PointSize, 0),
        new VertexElement(24, VertexElementFormat.Single, VertexElementUsage.PointSize, 1),
        new VertexElement(28, VertexElementFormat.Single, VertexElementUsage.PointSize, 2),
        new VertexElement(32, VertexElementFormat.Single, VertexElementUsage.PointSize, 3),
        new VertexElement(36, VertexElementFormat.Single, VertexElementUsage.PointSize, 4),
      };

      public VertexUpdraft(Vector3 position, Vector2 tex, float size, float speed, float distance, float offset, int start)
      {
        this.pos = position;
        this.tex = tex;
        this.size = size;
        this.speed = speed;
        this.offset = offset;
        // Stores travel time rather than distance.
        this.time = distance / speed;
        this.start = start;
      }

      public VertexDeclaration VertexDeclaration { get { return vertexdecl; } }
      static VertexUpdraft()
      {
        vertexdecl = new VertexDeclaration(Elements);
      }
    }
  }
}
