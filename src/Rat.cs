/*
 * Walks back and forth along a surface at 0.1 units per frame, playing a looping sound positioned
 * at the rat. It turns around when either bottom corner has no solid mini-square beneath it or
 * when Move reports a collision. Touching it kills the player, and at game frame 0 it returns to
 * its start position.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Shuggy
{
  class Rat : GameObject
  {
    const int RAT_FRAMES = 4;
    const int FRAME_DELAY = 4;


    int framedelay;


    public Rat(LevelReader reader, LevelData levdata)
      : base(reader, levdata)
    {
      this.texstrip = GfxMain.Objects.rat;
      this.NormalSize = new Vector2(1, 0.5f);
      vector.X = 0.1f;

      startpos = pos;
      soundeffect = Global.soundman.PlaySound("Rat");
      Global.soundman.SetDistance(soundeffect, null);
      
    
    }


    public override UpdateAction Update(Map map, GameObjects objects)
    {
      Vector2 pre = this.vector;

      // At game frame 0 the rat is put back at its start position and speed.
      if (levdata.gameFrame == 0)
      {
        this.pos = startpos;
        vector.X = 0.1f;
      }

      Global.soundman.SetDistance(soundeffect, this.Centre);

      // Anim
      if ((++this.framedelay) == FRAME_DELAY)
      {
        this.framedelay = 0;
        if ((++this.frame) == RAT_FRAMES)
          this.frame = 0;
      }

      Direction test = Move(map, objects);
      // Map units are split into 4 mini-squares, so for example pos.X of 2.3 checks mini column 9;
      // both tests look just below the bottom edge, at the left and right corners.
      if(map.SolidMiniSquare((int)(pos.X*4),(int)((pos.Y+scale)*4),false)==false ||
         map.SolidMiniSquare((int)((pos.X+scale)*4),(int)((pos.Y+scale)*4),false)==false ||
        test!=0)
      {
        // Turn
        vector.X = -pre.X;
      }

      if (vector.X<0)
        this.effects = SpriteEffects.FlipHorizontally;
      else
        this.effects = SpriteEffects.None;

      return base.Update(map, objects);
    }

    public override HitAction PlayerHit()
    {
      return HitAction.Death;
    }
  }
}
