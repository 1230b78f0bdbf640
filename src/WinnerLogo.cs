/*
 * A head-to-head winner banner: white light shafts at screen centre, with a language-specific
 * backing, the player number and the winning character's head drawn on top. All of it is scaled by
 * a spring and faded by the inherited alpha.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace Shuggy
{
  class WinnerLogo : LightShafts
  {
    /// <summary>
    /// Starts at 0.05 so growth begins on the first frame.
    /// </summary>
    float scalevec = 0.05f;

    int winplay;

    public WinnerLogo(int player, LevelData levdata) :
        base(Global.CentreScreen(), new Vector2(0.0004f, 0.0003f), false, Color.White,
        200, levdata)
    {
      ab &= ~Flags.Dangerous;
      ab |= Flags.Optional | Flags.PauseDraw | Flags.Unmovable;

      winplay = player;
      ShugTex tex = GfxSetHeadToHead.winner_back[0];

      pos = Global.CentreScreen();
      scale = 0;
      origin = new Vector2(tex.Width / 2, tex.Height / 2);
    }

    public override UpdateAction Update(Map map, GameObjects objects)
    {
      // Scale
      scalevec += (1.0f - scale) * 0.015f;
      scalevec *= 0.9f;
      scale += scalevec;

      return base.Update(map, objects);
    }

    public override void Draw(RenderOpts render, Map map)
    {
      Color color = new Color(new Vector4(1, 1, 1, alpha));

      base.Draw(render, map);

      // Drawn into render.masked, so the caller must have begun that batch; all three images use
      // the origin measured from the first backing texture.
      GfxSetHeadToHead.winner_back[TextMan.LangID].Draw(render.masked,
          pos, color, 0, origin.Value, scale, SpriteEffects.None, 0.45f);
      GfxSetHeadToHead.winner_num[winplay].Draw(render.masked,
          pos, color, 0, origin.Value, scale, SpriteEffects.None, 0.4f);
      GfxSetHeadToHead.winner_head[Global.playchars[winplay]].Draw(render.masked,
          pos, color, 0, origin.Value, scale, SpriteEffects.None, 0.4f);
    }
  }
}
