/*
 * A flying enemy that drifts sideways at 0.1 units per frame and bobs vertically, with vertical
 * speed ramping by 0.01 per frame between about -0.1 and 0.1. It turns around only when Move
 * reports a left or right collision. It plays a looping sound positioned at the wasp and resets
 * its motion at game frame 0.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Shuggy
{
  class Wasp : GameObject
  {
    bool right;
    int framecount;
    bool up = true;

    public Wasp(LevelReader reader, LevelData levdata)
      : base(reader, levdata)
    {
      // Pass through
      this.ab |= Flags.Unmovable;

      // Texture
      this.texstrip = GfxMain.Objects.wasp;

      this.vector.Y = 0.1f;

      this.startpos = pos;

      this.soundeffect = Global.soundman.PlaySound("wasp");
      Global.soundman.SetDistance(soundeffect, null);
    }


    public override UpdateAction Update(Map map, GameObjects objects)
    {
      if (levdata.gameFrame == 0)
      {
        this.pos = this.startpos;
        this.vector.Y = 0.1f;
        this.right = false;
        this.up = true;
        this.framecount = 0;
      }

      Global.soundman.SetDistance(soundeffect, this.Centre);

      if (right)
      {
        this.effects |= SpriteEffects.FlipHorizontally;
        this.vector.X = 0.1f;
      }
      else
      {
        this.effects &= ~SpriteEffects.FlipHorizontally;
        this.vector.X = -0.1f;
      }
      if (up)
      {
        // Going up, the speed falls by 0.01 each frame: from 0.1 it passes -0.1 after about 20
        // frames, and then it starts climbing back.
        if (FltCmp.LT(vector.Y -= 0.01f, -0.1f))
          up = !up;
      }
      else
      {
        if (FltCmp.GT(vector.Y += 0.01f, 0.1f))
          up = !up;
      }

      Direction dir = Move(map, objects);
      // Only sideways collisions reverse it; hitting a floor or ceiling leaves the direction
      // unchanged.
      if ((dir & Direction.Left) != 0 || (dir & Direction.Right) != 0)
      {
        right = !right;
      }

      // framecount runs 0 to 7, giving frames 0,0,1,1,2,2,1,1 over eight updates.
      if ((++framecount) == 8)
        framecount = 0;
      if (framecount < 6)
        frame = framecount / 2;
      else
        frame = 1;

      return base.Update(map, objects);
    }

    public override HitAction PlayerHit()
    {
      // Only kills the player when appear equals 1; at any other value, contact does nothing.
      if (this.appear == 1)
        return HitAction.Death;
      else
        return HitAction.None;
    }

  }
}
