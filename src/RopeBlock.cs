/*
 * A fixed 3 by 2 block drawn with a cog on top, whose rotation is set from outside through
 * CogAngle; Active is only stored here.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace Shuggy
{
  class RopeBlock : GameObject
  {
    Vector2 COG_OFFSET = new Vector2(23, -5);

    float angle;

    bool active = false;

    public float CogAngle { set { angle = value; } }
    public override bool Popable { get { return false; } }
    public bool Active { get { return active; } set { active = value; } }

    public RopeBlock(LevelReader reader, LevelData levdata) :
        base(reader, levdata)
    {
      ab |= Flags.Unmovable;
      NormalSize = new Vector2(3, 2);

      depth = 0.96f;
    }

    public override void Draw(RenderOpts render, Map map)
    {
      // Draw block
      texstrip = GfxMain.Objects.ropeblock;
      base.Draw(render, map);

      // Draw cog
      Vector2 origin = COG_OFFSET / 32;

      // texstrip is swapped during each draw, so the block strip must be set again before the base
      // draw every frame.
      texstrip = GfxMain.Objects.ropeblockcog;
      Vector2 cogorigin = new Vector2(texstrip[0].Width / 2f, texstrip[0].Height / 2f);

      DrawExtra(render, map, origin, Color.White, Vector2.One, cogorigin, angle);
    }
  }
}
