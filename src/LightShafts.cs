/*
 * Draws two sets of random coloured triangles radiating from a point, turning in opposite
 * directions at different speeds, either placed on the map or positioned in screen pixels. The
 * constructor builds both vertex lists once. Update counts a frame lifetime down, fades alpha in,
 * fades it out over the final 60 frames, and advances the spin. Draw renders each list with its
 * own rotation. Size is the inherited scale field multiplied by the per-axis vecscale, so
 * subclasses animate size through scale.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace Shuggy
{
  class LightShafts : GameObject
  {
    const int SHAFT_COUNT = 64;

    float angle;
    Vector2 vecscale;
    ModelTriList shaft0, shaft1;
    int time;

    bool onmap;

    public override bool Popable { get { return false; } }
    BasicEffect effect = ModelHelp.CreateBasicEffect();

    public LightShafts(Vector2 pos, Vector2 scale, bool onmap, Color color,
        int time, LevelData levdata) : base(levdata)
    {
      this.time = time;
      ab &= ~Flags.Dangerous;
      ab |= Flags.Optional | Flags.PauseDraw | Flags.Unmovable | Flags.NeverDraw;
      alpha = 0;

      effect.TextureEnabled = false;
      effect.LightingEnabled = false;
      effect.VertexColorEnabled = true;

      this.pos = pos;
      vecscale = scale;
      this.onmap = onmap;
      // Off the map, identity view and projection make the world matrix map straight into clip
      // space; see GetWorldMatrix.
      if (!onmap)
      {
        effect.Projection = Matrix.Identity;
        effect.View = Matrix.Identity;
      }

      // Shaft data
      VertexPositionColor[] verts0 = new VertexPositionColor[SHAFT_COUNT * 3];
      VertexPositionColor[] verts1 = new VertexPositionColor[SHAFT_COUNT * 3];

      for (int i = 0; i < SHAFT_COUNT; i++)
      {
        CreateShaft(color, ref verts0, i * 3);
        CreateShaft(color, ref verts1, i * 3);
      }

      shaft0 = new ModelTriList(verts0);
      shaft1 = new ModelTriList(verts1);
    }

    /// <summary>
    /// Fills three vertices from index: a tip at radius 128 to 256 along a random direction and two
    /// far corners at radius 1280 to 1536, 0.01 to 0.05 radians apart. The tip gets alpha 96 to 159
    /// and the far corners alpha 0, so each shaft fades outward.
    /// </summary>
    void CreateShaft(Color color, ref VertexPositionColor[] vertices, int index) {
      float angle = MathHelper.TwoPi * (float)Global.rnd.NextDouble();
      float width = (float)(0.01 + Global.rnd.NextDouble() * 0.04);
      float inner = (float)(128 + 128 * Global.rnd.NextDouble());
      float outer = (float)(1280 + 256 * Global.rnd.NextDouble());

      float in0 = angle - width / 2;
      float in1 = angle + width / 2;
      byte alpha_out = (byte)Global.rnd.Next(96, 160);

      float x0 = (float)(inner * Math.Sin(angle));
      float y0 = (float)(inner * Math.Cos(angle));
      float x1 = (float)(outer * Math.Sin(in0));
      float y1 = (float)(outer * Math.Cos(in0));
      float x2 = (float)(outer * Math.Sin(in1));
      float y2 = (float)(outer * Math.Cos(in1));

      vertices[index].Position = new Vector3(x0, y0, 0);
      vertices[index + 1].Position = new Vector3(x1, y1, 0);
      vertices[index + 2].Position = new Vector3(x2, y2, 0);

      Color color_outer = new Color(color.R, color.G, color.B, alpha_out);
      Color color_inner = new Color((int)color.R, color.G, color.B, 0);
      vertices[index].Color = color_outer;
      vertices[index + 1].Color = color_inner;
      vertices[index + 2].Color = color_inner;
    }

    public override UpdateAction Update(Map map, GameObjects objects)
    {
      // With time 200, the 200th call returns Remove; from 59 down, alpha falls linearly, e.g.
      // time 30 gives 0.5.
      if (--time == 0)
        return UpdateAction.Remove;

      if (time < 60)
      {
        alpha = time / 60.0f;
      }
      else if (alpha < 1)
      {
        alpha += 0.05f;
        if (alpha >= 1)
          alpha = 1;
      }
      effect.Alpha = alpha;

      angle += 0.008f;

      return base.Update(map, objects);
    }

    public override void Draw(RenderOpts render, Map map)
    {
      effect.World = GetWorldMatrix(map, angle);
      foreach (EffectPass pass in effect.CurrentTechnique.Passes)
      {
        pass.Apply();
        shaft0.Render();
      }

      effect.World = GetWorldMatrix(map, -angle * 0.7f);
      foreach (EffectPass pass in effect.CurrentTechnique.Passes)
      {
        pass.Apply();
        shaft1.Render();
      }
    }

    Matrix GetWorldMatrix(Map map, float angle)
    {
      Matrix matrix = Matrix.CreateRotationZ(angle) *
          Matrix.CreateScale(vecscale.X * scale, vecscale.Y * scale, 1);
      if (onmap)
      {
        matrix *= map.GetTranslation(pos);
      }
      else
      {
        // Pixel to clip-space conversion: on a 1280-wide screen X 640 gives 0 and X 0 gives -1; Y
        // is flipped so pixel row 0 becomes +1 at the top.
        float x = 2.0f * ((pos.X / Global.screenWidth) - 0.5f);
        float y = 2.0f * (0.5f - (pos.Y / Global.screenHeight));
        matrix *= Matrix.CreateTranslation(x, y, 0);
      }
      return matrix;
    }
  }
}
