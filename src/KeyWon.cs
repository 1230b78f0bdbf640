/*
 * Shows a large key springing up below screen centre with coloured light shafts behind it that
 * grow with its scale, then flies it to a target while shrinking. The owner calls Update and Draw
 * each frame, MoveTo to start the exit and ReachedTarget to learn when it arrives; Enabled fades
 * only the key image.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace Shuggy
{
  class KeyWon : LightShafts
  {
    /// <summary>
    /// The non-zero start makes the key rock before the spring settles angle at zero.
    /// </summary>
    float anglevec = 0.1f;
    float scalevec = 0;
    float angle = 0;

    SpriteBatch batch;

    Vector2? moveto = null;

    bool hide;

    // Get/set
    public bool Hide { set { hide = value; } }

    // Key in/out
    float keyalpha = 1;
    bool enabled = true;
    public bool Enabled { set { enabled = value; } }

    public KeyWon(int area, LevelData levdata) :
        base(Vector2.Zero, new Vector2(0.0004f, 0.0003f), false, Global.AREA_COLORS[area],
        200, levdata)
    {
      ab &= ~Flags.Dangerous;
      ab |= Flags.Optional | Flags.PauseDraw | Flags.Unmovable;

      batch = new SpriteBatch(Global.graphics.GraphicsDevice);
      scale = 0;

      frame = area;

      ShugTex tex = GfxMain.largekeys[area];

      pos = Global.CentreScreen();
      pos.Y += 100;
      scale = 0;
      origin = new Vector2(tex.Width / 2, tex.Height / 2);

      Global.soundman.PlaySound("KeyFound_zoomin");
    }

    public void MoveTo(Vector2 pos)
    {
      moveto = pos;

      Global.soundman.PlaySound("KeyFound_zoomout");
    }

    public bool ReachedTarget()
    {
      if (!moveto.HasValue)
        return false;

      // Arrival means within 4 units, compared squared.
      return (this.pos - moveto.Value).LengthSquared() < 16;
    }

    public void Update()
    {
      if (moveto.HasValue)
      {
        scale *= 0.95f;
        // Moves an eighth of the remaining distance per frame, so the approach slows and ends only
        // through the ReachedTarget threshold.
        pos += (moveto.Value - pos) / 8;
      }
      else
      {
        // Scale
        scalevec += (1.0f - scale) * 0.015f;
        scalevec *= 0.9f;
        scale += scalevec;
        anglevec += -angle * 0.02f;
        anglevec *= 0.95f;
        angle += anglevec;
      }

      if (enabled)
      {
        keyalpha += 0.05f;
        if (keyalpha > 1)
          keyalpha = 1;
      }
      else
      {
        keyalpha -= 0.05f;
        if (keyalpha < 0)
          keyalpha = 0;
      }

      base.Update(null, null);
    }

    public void Draw()
    {
      RenderOpts render = new RenderOpts();

      if (hide)
        return;

      batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
      render.masked = batch;

      // The base renders its shafts at once while the deferred batch holds the key until End, so
      // the key lands on top; onmap is false, so the null map is never read.
      base.Draw(render, null);

      ShugTex tex;

      Color color = new Color(new Vector4(1, 1, 1, keyalpha));

      tex = GfxMain.largekeys[frame];
      tex.Draw(batch, pos, color, angle, origin.Value, scale,
          SpriteEffects.None, 0.45f);

      batch.End();
    }
  }
}
