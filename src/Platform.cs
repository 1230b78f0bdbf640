/*
 * CurvePath is an invisible object holding two XNA curves, one for x and one for y, and GetPos
 * evaluates both at a common time to give a point. Platform is a solid, player-hitting object. It
 * follows one of four built-in patterns passed to SetPath, or, once given a CurvePath and speed,
 * steps along that curve each frame. Generated platforms carry frame 1, which makes Init place
 * them randomly, and they flag themselves to die after being shunted below the map.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Linq;

namespace Shuggy
{
  class CurvePath : GameObject
  {
    Curve xcurve;
    Curve ycurve;
    public override bool Popable { get { return false; } }

    public CurvePath(LevelReader reader, LevelData levdata) : base(reader, levdata)
    {
      xcurve = new Curve();
      ycurve = new Curve();
      int count = reader.ReadInt32();
      for (int i = 0; i < count; i++)
      {
        float x = reader.ReadSingle();
        float y = reader.ReadSingle();
        // Keys are spaced evenly over [0, 1). For example, 4 points sit at 0, 0.25, 0.5 and 0.75,
        // so time 1 lies past the last point.
        float pos = (float)i / count;
        var keyx = new CurveKey(pos, x);
        var keyy = new CurveKey(pos, y);
        xcurve.Keys.Add(keyx);
        ycurve.Keys.Add(keyy);
      }
      xcurve.ComputeTangents(CurveTangent.Smooth);
      ycurve.ComputeTangents(CurveTangent.Smooth);
    }

    public CurvePath(Vector2 from, Vector2 to, LevelData levdata) : base(levdata)
    {
      // Experimental - for moving platforms or whatever
      xcurve = new Curve();
      ycurve = new Curve();

      // Time 0 gives from and time 1 gives to.
      xcurve.Keys.Add(new CurveKey(0, from.X));
      ycurve.Keys.Add(new CurveKey(0, from.Y));
      xcurve.Keys.Add(new CurveKey(1, to.X));
      ycurve.Keys.Add(new CurveKey(1, to.Y));
      xcurve.ComputeTangents(CurveTangent.Smooth);
      ycurve.ComputeTangents(CurveTangent.Smooth);
    }

    public Vector2 GetPos(float time)
    {
      float x = xcurve.Evaluate(time);
      float y = ycurve.Evaluate(time);
      return new Vector2(x, y);
    }

    public override void Draw(RenderOpts render, Map map)
    {
    }
  }

  class Platform : PathMover
  {
    public enum CreateType
    {
      Static,
      UpDown,
      LeftRight,
      Clockwise,
      AntiClock
    }

    const float CREATE_PLAT_DIST = 5.0f;
    const float CREATE_PLAT_SPEED = 0.07f;

    CurvePath path;
    float time;
    float speed;
    public override bool Popable { get { return false; } }

    public Platform(LevelReader reader, LevelData levdata) : base(reader, levdata)
    {
      ab |= Flags.Solid | Flags.HitsPlayer;
      texstrip = GfxMain.Objects.platform;
      NormalSize = new Vector2(5, 1);
    }

    public Platform(Vector2 pos, CreateType type, LevelData levdata) : base(levdata)
    {
      this.pos = pos;
      ab |= Flags.Solid | Flags.HitsPlayer;
      texstrip = GfxMain.Objects.platform;
      ab |= Flags.PlatformHitType;
      NormalSize = new Vector2(6, 1);
      frame = 1;
      // Shifts left by half the width so that the pos passed in is the platform's horizontal
      // centre.
      this.pos.X -= Size.X / 2;

      if(type == CreateType.UpDown)
      {
        // Each row holds four numbers for one leg, and in every pattern the first two columns sum
        // to zero, here -5 + 5 + 5 - 5 on y.
        float[][] actions = new float[][] { new float[] {0, -CREATE_PLAT_DIST, 0, 0},
                                            new float[] {0, CREATE_PLAT_DIST, 0, CREATE_PLAT_SPEED},
                                            new float[] {0, CREATE_PLAT_DIST, 0, 0},
                                            new float[] {0, -CREATE_PLAT_DIST, 0, -CREATE_PLAT_SPEED}};
        SetPath(actions); 
      }

      if(type == CreateType.LeftRight)
      {
        float[][] actions = new float[][] { new float[] {-CREATE_PLAT_DIST, 0, 0, 0},
                                            new float[] {CREATE_PLAT_DIST, 0, CREATE_PLAT_SPEED, 0},
                                            new float[] {CREATE_PLAT_DIST, 0, 0, 0},
                                            new float[] {-CREATE_PLAT_DIST, 0, -CREATE_PLAT_SPEED, 0}};
        SetPath(actions); 
      }

      if(type == CreateType.Clockwise)
      {
        float[][] actions = new float[][] { new float[] {-CREATE_PLAT_DIST, -CREATE_PLAT_DIST, 0, -CREATE_PLAT_SPEED},
                                            new float[] {CREATE_PLAT_DIST, -CREATE_PLAT_DIST, CREATE_PLAT_SPEED, 0},
                                            new float[] {CREATE_PLAT_DIST, CREATE_PLAT_DIST, 0, CREATE_PLAT_SPEED},
                                            new float[] {-CREATE_PLAT_DIST, CREATE_PLAT_DIST, -CREATE_PLAT_SPEED, 0}};
        SetPath(actions);
      }

      if(type == CreateType.AntiClock)
      {
        // The Clockwise pattern with every x value negated.
        float[][] actions = new float[][] { new float[] {CREATE_PLAT_DIST, -CREATE_PLAT_DIST, 0, -CREATE_PLAT_SPEED},
                                            new float[] {-CREATE_PLAT_DIST, -CREATE_PLAT_DIST, -CREATE_PLAT_SPEED, 0},
                                            new float[] {-CREATE_PLAT_DIST, CREATE_PLAT_DIST, 0, CREATE_PLAT_SPEED},
                                            new float[] {CREATE_PLAT_DIST, CREATE_PLAT_DIST, CREATE_PLAT_SPEED, 0}};
        SetPath(actions);
      }
    }

    public void SetPath(CurvePath path, float speed)
    {
      this.path = path;
      this.speed = speed;
      time = 0;
    }

    public override UpdateAction Update(Map map, GameObjects objects)
    {
      // Without a CurvePath, movement is left to the base class.
      if (path == null)
        return base.Update(map, objects);

      // time advances by speed each frame, so speed 0.01 reaches curve time 1 after 100 frames.
      time += speed;
      Vector2 newpos = path.GetPos(time);
      // The curve gives a centre, which is turned into pos by subtracting half the size.
      newpos -= Size / 2;
      // vector holds the whole step to the curve point for Move to apply.
      vector = newpos - pos;
      Move(map, objects);
      return BaseUpdate(map, objects);
    }

    public override void Init(Map map, GameObjects objects)
    {
      base.Init(map, objects);
      // Only the generating constructor sets frame 1.
      if (frame == 1)
        RandomPosition();
    }

    public override void ShuntDown(Map map, float amount)
    {
      base.ShuntDown(map, amount);
      // Marks the platform to die once pos.Y passes one unit beyond the map height.
      if (pos.Y > map.MapHeight + 1)
        ab |= Flags.ShouldDie;
    }
  }
}
