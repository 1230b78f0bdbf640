/*
 * PathMover carries a background, unmovable object along a precomputed Path, and SpikeBall is a
 * deadly PathMover. Init calculates the path around the object's centre and places it at pathpos.
 * Each Update steps pathpos, wrapping at the end, then turns the step into the object's own
 * gravity frame before calling Move. Kick makes movement depend on the active flag, and a map
 * rotation turns the whole path.
 */
using System;
using Microsoft.Xna.Framework;

namespace Shuggy
{
  class PathMover : Activated
  {
    /// <summary>
    /// Left null by the constructor that reads no stream; Init, Update, Rotate and ShuntDown check
    /// for null before using it.
    /// </summary>
    Path path;
    int pathpos;
    bool activated;

    public PathMover(LevelData levdata)
      : base(levdata)
    {
      ab |= Flags.BackGround | Flags.Unmovable;
      path = null;
    }

    public PathMover(LevelReader reader, LevelData levdata)
      : base(reader, levdata)
    {
      this.ab |= Flags.BackGround | Flags.Unmovable;
      path = new Path(reader);
      pathpos = path.starttime;
    }

    public override void Kick()
    {
      // Until kicked the path always advances; after that it advances only while active is true.
      activated = true;
    }

    protected void SetPath(float[][] actions)
    {
      path = new Path(actions);
    }

    protected bool IsEmpty()
    {
      return path.Length()==0;
    }

    protected void RandomPosition()
    {
      if (path!=null)
      {
        // Picks an index from 0 to Length-1.
        pathpos = Global.rnd.Next(path.Length());
      }
    }

    public override void Init(Map map, GameObjects objects)
    {
      if (path != null)
      {
        // The path is built around the object's centre, and the next line subtracts half the size
        // to turn a centre point back into a top-left position.
        path.Calculate(pos+(Size/2.0f));
        startpos = path[pathpos]-Size/2.0f;
      }
      else
      {
        startpos = this.pos;
      }
      base.Init(map, objects);
    }

    public bool AtStart()
    {
      return pathpos == path.starttime;
    }

    public override UpdateAction Update(Map map, GameObjects objects)
    {
      if (levdata.gameFrame == 0)
      {
        if (path != null)
          pathpos = path.starttime;
        this.pos = startpos;
      }
      if (path != null)
      {
        if (activated == false || active == true)
        {
          // Wraps to 0 rather than to starttime: with length 100, index 99 steps to 0.
          if ((++pathpos) == path.Length())
          {
            pathpos = 0;
          }
        }

        Vector2 newpos = path[pathpos] - Size/2.0f;
        // The step needed to reach the next path point; Move applies it.
        vector = newpos - pos;

        // Rotate the vector - we need gravitity facing up for the path
        Direction dir=this.Up;
        // Each right shift of the direction bit goes one direction further, and each step turns
        // (x, y) into (y, -x), for example (1, 0) into (0, -1).
        while(dir != Direction.Up)
        {
          float tmp=vector.X;
          vector.X = vector.Y;
          vector.Y = -tmp;
          dir=(Direction)(((int)dir)>>1);
        }
        
        Move(map, objects);
      }
      return base.Update(map, objects);
    }

    public override bool Rotate(MapRotation rotate, bool start)
    {
      if (base.Rotate(rotate, start))
      {
        // We need to rotate the whole path.
        if (path != null && IsEmpty() == false)
        {
          // The path is turned with the map and the object snapped onto its current point, so it
          // doesn't jump on the next step.
          path.Rotate(rotate);
          this.pos = path[pathpos]-Size/2;
        }
        return true;
      }
      return false;
    }


    public override void ShuntDown(Map map, float amount)
    {
      // The path moves down by the same amount as the object, so later path points stay lined up.
      if (path != null)
        path.ShuntDown(amount);
      base.ShuntDown(map, amount);
    }

  }


  class SpikeBall : PathMover
  {
    public SpikeBall(LevelReader reader, LevelData levdata)
      : base(reader, levdata)
    {
      ab |= Flags.BackGround;
      this.texstrip = GfxMain.Objects.spikeball;
      this.depth = 0.2f;
    }

    public override UpdateAction Update(Map map, GameObjects objects)
    {
      // An empty path skips PathMover's movement and calls BaseUpdate instead.
      if (IsEmpty() == false)
       return base.Update(map, objects);
      else
       return BaseUpdate(map, objects);
    }

    public override HitAction PlayerHit()
    {
      Global.soundman.PlaySound("Mine_Hit");
      return HitAction.Death;
    }
  }

}
