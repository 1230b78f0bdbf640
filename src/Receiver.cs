/*
 * A teleporter receiver block that falls under gravity and damps on collisions. Once it has rested
 * on the ground for five straight frames, it draws a cloud of 4096 shader-animated dust particles
 * in one of several colours. The random particle data is built once into a vertex buffer. Each
 * draw gives the shader only a frame counter, a combined matrix and a texture. Teleport hands back
 * a point on the side opposite its Up direction, together with that direction.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace Shuggy
{
  class Receiver : GameObject
  {
    public const float WIDTH = 0.75f;
    public const float HEIGHT = 0.5f;

    const int DUSTCOUNT = 4096;

    // Dust animation
    struct VertexReceiverDust : IVertexType
    {
      Vector2 pos;
      Vector2 tex;
      Vector2 info, vector;

      readonly static VertexDeclaration vertexdecl;
      public static VertexElement[] Elements = {
              new VertexElement(0, VertexElementFormat.Vector2,
                  VertexElementUsage.Position, 0),
              new VertexElement(8, VertexElementFormat.Vector2,
                  VertexElementUsage.TextureCoordinate, 0),
              new VertexElement(16, VertexElementFormat.Vector2,
                  VertexElementUsage.PointSize, 0),
              new VertexElement(24, VertexElementFormat.Vector2,
                  VertexElementUsage.PointSize, 1)
                  };
      static VertexReceiverDust()
      {
        vertexdecl = new VertexDeclaration(Elements);
      }
      public VertexReceiverDust(Vector2 pos, Vector2 tex, Vector2 info, Vector2 vector)
      {
        this.pos = pos;
        this.tex = tex;
        this.info = info;
        this.vector = vector;
      }

      public VertexDeclaration VertexDeclaration
      {
        get { return vertexdecl; }
      }
    }

    VertexBuffer pointbuf;
    int time;
    int settlecount;

    int color;

    public Receiver(Vector2 pos, int color, Direction up, LevelData levdata) :
        base(up, levdata)
    {
      // The given position is treated as a point half the width across and the full height down in
      // local space, so pos is moved back by that offset.
      this.pos = pos - GetLocalPos(new Vector2(0.75f / 2, 0.5f));
      vector = vector;
      ab |= Flags.CantRotate | Flags.DieOnCrush;
      ab &= ~Flags.Liftable;
      stick = Direction.Down;
      texstrip = GfxMain.Objects.receiver;

      NormalSize = new Vector2(WIDTH, 0.5f);

      this.color = color;

      // Six vertices per particle form a 4 by 4 quad from two triangles, and every corner of a
      // quad carries the same random info and vector.
      VertexReceiverDust[] points = new VertexReceiverDust[DUSTCOUNT * 6];
      for (int i = 0; i < DUSTCOUNT; i++)
      {
        Vector2 info = Vector2.Zero, vector = Vector2.Zero;
        info.X = (float)(64 * Global.rnd.NextDouble());
        info.Y = (float)(64 * Global.rnd.NextDouble());
        // Each velocity component has a magnitude of 0.1 to 0.2 with a random sign.
        vector.X = (float)(0.1 * (Global.rnd.NextDouble() + 1));
        vector.Y = (float)(0.1 * (Global.rnd.NextDouble() + 1));
        if (Global.rnd.Next(2) == 0)
          vector.X = -vector.X;
        if (Global.rnd.Next(2) == 0)
          vector.Y = -vector.Y;

        const float radius = 2;

        points[i * 6 + 0] = new VertexReceiverDust(new Vector2(-radius, -radius),
            new Vector2(0, 0), info, vector);
        points[i * 6 + 1] = new VertexReceiverDust(new Vector2(-radius, radius),
            new Vector2(1, 0), info, vector);
        points[i * 6 + 2] = new VertexReceiverDust(new Vector2(radius, -radius),
            new Vector2(0, 1), info, vector);
        points[i * 6 + 3] = new VertexReceiverDust(new Vector2(radius, radius),
            new Vector2(1, 1), info, vector);
        points[i * 6 + 4] = new VertexReceiverDust(new Vector2(radius, -radius),
            new Vector2(0, 1), info, vector);
        points[i * 6 + 5] = new VertexReceiverDust(new Vector2(-radius, radius),
            new Vector2(1, 0), info, vector);
      }

      pointbuf = new VertexBuffer(Global.graphics.GraphicsDevice,
          typeof(VertexReceiverDust),
          DUSTCOUNT * 6, BufferUsage.WriteOnly);
      pointbuf.SetData(points);
    }

    public Direction Teleport(out Vector2 pos)
    {
      pos = Vector2.Zero;
      switch (Up)
      {
        case Direction.Up:
          pos = BottomCentre;
          break;
        case Direction.Down:
          pos = TopCentre;
          break;

        case Direction.Left:
          pos = CentreRight;
          break;
        case Direction.Right:
          pos = CentreLeft;
          break;
      }
      return Up;
    }

    public override UpdateAction Update(Map map, GameObjects objects)
    {
      Vector2 lastvec = vector;
      // Gravity is 0.01 per frame; a colliding axis keeps 30% of its velocity.
      vector.Y += 0.01f;
      vector.X = Global.TendToZero(vector.X, 0.005f);

      Direction hit = Move(map, objects);
      if ((hit & Direction.Left) != 0 || (hit & Direction.Right) != 0)
        vector.X *= 0.3f;
      if ((hit & Direction.Up) != 0 || (hit & Direction.Down) != 0)
        vector.Y *= 0.3f;

      if ((hit & Direction.Down) != 0)
      {
        // The landing sound plays only if the block was falling faster than two frames of gravity
        // before this hit, so resting contact stays quiet.
        if (lastvec.Y > 0.02f)
          Global.soundman.PlaySound("Teleporter_Plant", Centre);
        ++settlecount;
      }
      else
      {
        settlecount = 0;
      }

      time++;

      return base.Update(map, objects);
    }

    public override void Draw(RenderOpts render, Map map)
    {
      // Dust needs five consecutive frames touching down; any frame in the air resets the count.
      if (settlecount > 4)
      {
        Effect effect = GfxMain.Effects.receiver;

        Matrix matrix = Matrix.Identity;
        Vector2 pos = new Vector2(-0.65f, -0.1f);
        pos = this.pos + GetLocalPos(pos);
        // Rotation, map translation to a point offset from pos, view and projection all go into
        // the single Projection parameter.
        matrix = GetRotateMatrix() * map.GetTranslation(pos);

        matrix *= ModelHelp.view * ModelHelp.projection;
        Texture2D dusttex = GfxMain.Effects.dusttex[color];
        effect.CurrentTechnique = effect.Techniques["Dust"];
        effect.Parameters["Projection"].SetValue(matrix);
        effect.Parameters["Texture"].SetValue(dusttex);
        effect.Parameters["Time"].SetValue(time);
        foreach (EffectPass pass in effect.CurrentTechnique.Passes)
        {
          pass.Apply();
          Global.graphics.GraphicsDevice.SetVertexBuffer(pointbuf);
          // DUSTCOUNT * 2 triangles cover all DUSTCOUNT * 6 vertices; the buffer is unbound
          // afterwards.
          Global.graphics.GraphicsDevice.DrawPrimitives(
                    PrimitiveType.TriangleList, 0, DUSTCOUNT * 2);
          Global.graphics.GraphicsDevice.SetVertexBuffer(null);
        }
      }

      base.Draw(render, map);
    }
  }
}
