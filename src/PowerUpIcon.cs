/*
 * Animates a power-up icon that pops in, wobbles on a damped spring about its base and fades out,
 * reporting itself finished after 300 updates.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Shuggy
{
    class PowerUpIcon
    {
        ShugTex image;
        Vector2 origin = new Vector2();
        float angle = (float)(Math.PI * 1.5 / 10.0);
        float anglespeed;
        float scale = 0.0f;
        float alpha = 1.0f;
        int lifetime = 300;

        //---------------------------------------------------------------------
        public PowerUpIcon(PowerUp.Type type) : this((int)type) { }

        public PowerUpIcon(int type)
        {
            image = GfxMain.Objects.powerupicons[type];
            origin.X = image.Width / 2;
            // Bottom-centre origin makes the icon swing about its base.
            origin.Y = image.Height;
        }

        //---------------------------------------------------------------------
        public bool Update()
        {
            // Scale eases toward 1 by a tenth of the remaining gap: 0, 0.1, 0.19, 0.271 ...
            if (scale < 1.0f)
                scale += (1.0f - scale) * 0.1f;

            angle += anglespeed;
            // The angle is pulled toward zero in proportion to its size, and speed loses 3% per
            // update, so the starting tilt of 0.15π swings and settles.
            anglespeed -= angle * 0.01f;
            anglespeed -= anglespeed * 0.03f;

            // Fully opaque until lifetime drops below 100, then fades linearly; Update returns
            // true when lifetime reaches 0.
            if (--lifetime < 100)
                alpha = lifetime / 100.0f;

            return lifetime == 0;
        }

        //---------------------------------------------------------------------
        public void Draw(SpriteBatch batch, Map map, Vector2 pos)
        {
            // Alpha peaks at 192 of 255.
            Color col = new Color(255, 255, 255, (int)(alpha * 192));
            Map.RenderArgs args = new Map.RenderArgs(
                batch,
                image,
                pos,
                col,
                angle,
                origin,
                new Vector2(scale),
                SpriteEffects.None,
                0.5f
                );
            map.DrawOnMap(ref args);
        }
    }
}
