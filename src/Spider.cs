/*
 * A spider that hangs on a web line from the nearest solid mini square in its Up direction,
 * swaying as it is drawn and killing the player on touch once fully appeared. The constructor
 * finds the attach point, and Update resets the spider on frame zero and moves it. Draw renders
 * the web from its centre to the attach point, then the sprite. Rotate keeps the attach point
 * turning with the map.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace Shuggy
{
  class Spider : GameObject
  {
    /// <summary>
    /// The effect is shared by all spiders, so every constructor reapplies the same settings.
    /// </summary>
    static BasicEffect effect = ModelHelp.CreateBasicEffect();
    ModelLineStrip web;
    Vector2 attachPos;

    float angle;
    VertexPositionColor[] points = new VertexPositionColor[2];

    public Spider(LevelReader reader, Map map, LevelData levdata) :
        base(reader, levdata)
    {
      ab &= ~Flags.Liftable;
      ab |= Flags.CantRotate | Flags.Unmovable;

      texstrip = GfxMain.Objects.spider;
      vector.Y = 0.04f;

      startpos = pos;
      angle = (float)(MathHelper.TwoPi * Global.rnd.NextDouble());

      effect.LightingEnabled = false;
      effect.TextureEnabled = false;
      effect.VertexColorEnabled = true;

      points[0].Color = new Color(255, 255, 255, 64);
      points[1].Color = new Color(0, 0, 0, 128);
      web = new ModelLineStrip(points);

      // Find out what it's hanging from
      int x = (int)(Centre.X * 4);
      int y = (int)(Centre.Y * 4);
      switch (Up)
      {
        case Direction.Up:
          while (!map.SolidMiniSquare(x, y, false))
            y--;
          attachPos.X = TopCentre.X;
          attachPos.Y = (y + 1) / 4.0f;
          break;
        case Direction.Down:
          while (!map.SolidMiniSquare(x, y, false))
            y++;
          attachPos.X = BottomCentre.X;
          attachPos.Y = y / 4.0f;
          break;
        case Direction.Left:
          while (!map.SolidMiniSquare(x, y, false))
            x--;
          attachPos.X = (x + 1) / 4.0f;
          attachPos.Y = CentreLeft.Y;
          break;
        case Direction.Right:
          while (!map.SolidMiniSquare(x, y, false))
            x++;
          attachPos.X = x / 4.0f;
          attachPos.Y = CentreRight.Y;
          break;
      }

      soundeffect = Global.soundman.PlaySound("Spider");
      Global.soundman.SetDistance(soundeffect, null);
    }

    public override UpdateAction Update(Map map, GameObjects objects)
    {
      // On the level's frame zero the spider is put back where the level placed it.
      if (levdata.gameFrame == 0)
      {
        pos = startpos;
        vector.Y = 0.04f;
      }

      Global.soundman.SetDistance(soundeffect, Centre);

      Move(map, objects);

      angle += 0.1f;

      return base.Update(map, objects);
    }

    public override void Draw(RenderOpts render, Map map)
    {
      // Draw web
      Matrix end = map.GetTranslation(attachPos);
      Matrix spider = map.GetTranslation(Centre);

      // Transforming the origin by each translation yields the two end points of the line.
      points[0].Position = Vector3.Transform(Vector3.Zero, spider);
      points[1].Position = Vector3.Transform(Vector3.Zero, end);

      web.UpdatePoints(points);

      foreach (EffectPass pass in effect.CurrentTechnique.Passes)
      {
        pass.Apply();
        web.Render();
      }

      // Draw spider
      Draw(render, map, Color.White, Vector2.One, (float)(0.1 * Math.Sin(angle)));
    }

    public override bool Rotate(MapRotation rotate, bool start)
    {
      if (base.Rotate(rotate, start))
      {
        // Rotate position
        rotate.Rotate(ref attachPos);
        return true;
      }
      return false;
    }

    // The player has touched this object
    public override HitAction PlayerHit()
    {
      // Harmless while still appearing.
      if (appear == 1.0f)
        return HitAction.Death;
      return HitAction.None;
    }
  }
}
