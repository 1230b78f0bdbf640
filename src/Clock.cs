/*
 * Animates a clock with a rotating hand. The clock rests near the top of the screen at quarter
 * scale, zooms toward the screen centre or back on request, and fades its alpha between 0.2 and 1.
 * Zoom sets the state that Update advances each frame, and Update reports when a zoom has
 * finished. Draw applies the current position, scale, alpha and handangle.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Shuggy
{
    class Clock
    {
        enum State { Normal, ZoomIn, ZoomOut };
        Vector2 pos, restpos;
        float scale;
        float NORMAL_SCALE = 0.25f;
        float alpha;
        State state;
        public bool fade;

        public float handangle = 1.0f;
        

        public Clock()
        {
            restpos = new Vector2(Global.screenWidth / 2 + 320, 96);
            pos = restpos;
            scale = NORMAL_SCALE;
            alpha = 1.0f;
        }

        public enum UpdateAction { None, ZoomedIn, ZoomedOut };

        public UpdateAction Update()
        {
            // Zooming in moves an eighth of the remaining distance and grows scale by 5% per
            // update. From 0.25 the scale passes 3 after about 51 updates. ZoomedIn is then
            // returned on every call, skipping the fade step, until Zoom(false) is called.
            if (state == State.ZoomIn)
            {
                pos += (Global.CentreScreen() - pos) / 8;
                scale *= 1.05f;

                if (scale > 3.0f)
                {
                    return UpdateAction.ZoomedIn;
                }
            }
            else if (state == State.ZoomOut)
            {
                // Shrinking by 1.2 per update takes about 14 updates to go from scale 3 back below
                // 0.25. At that point the position snaps to rest and the state returns to Normal.
                pos += (restpos - pos) / 4;
                scale /= 1.2f;

                if (scale < NORMAL_SCALE)
                {
                    state = State.Normal;
                    pos = restpos;
                    return UpdateAction.ZoomedOut;
                }
            }
            if(fade)
            {
                alpha -= 0.1f;

                if (alpha < 0.2f)
                {
                    alpha = 0.2f;
                }
            }
            else
            {
                alpha += 0.1f;

                if (alpha > 1.0f)
                {
                    alpha = 1.0f;
                }
            }
            return UpdateAction.None;
        }

        public void Zoom(bool zoomin)
        {
            if (zoomin)
            {
                state = State.ZoomIn;
            }
            else
            {
                state = State.ZoomOut;
            }
        }

        public void Draw(SpriteBatch batch, Color tint)
        {
            Vector4 tint4 = tint.ToVector4();
            tint4.W = alpha;
            tint = new Color(tint4);

            Vector2 centre = GfxMain.clock[0].Centre;
            GfxMain.clock[0].Draw(batch, pos, tint, 0, centre,
                scale, SpriteEffects.None);

            centre = GfxMain.clock_hand[0].Centre;
            // The hand pivots at a fixed height of 162 texels in its texture rather than at its
            // vertical centre.
            centre.Y = 162;
            GfxMain.clock_hand[0].Draw(batch, pos, tint, handangle, centre, 
                scale, SpriteEffects.None);
        }

        public bool OverlapsClock(Vector2 scrpos)
        {
            // The hit test uses the rest position, not the current zoomed one, with a 64-pixel
            // radius.
            return ((restpos - scrpos).LengthSquared() < 64 * 64);
        }
    }
}
