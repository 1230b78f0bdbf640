/*
 * Fade timing for startup screens and a logo screen built on it. StartupScreen raises alpha by
 * 1/20 per Update up to 1 while fading in, and after FadeOut lowers it by the same step, returning
 * true once it drops below 0; AlphaColor turns alpha into a white tint. PublisherLogo draws one of
 * three statically loaded textures centred with that tint, so LoadGraphicsContent must run before
 * any Draw.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
    

namespace Shuggy
{
    class StartupScreen
    {
        protected bool fadein = true;
        protected float alpha;
        protected Color AlphaColor
        {
            get
            {
                Vector4 v = new Vector4(1, 1, 1, alpha);
                return new Color(v);
            }
        }

        public void FadeOut()
        {
            fadein = false;
        }

        /// <summary>
        /// True if item has finished
        /// </summary>
        public virtual bool Update()
        {
            if (fadein)
            {
                // Fading in never reports completion; the screen holds at full alpha until FadeOut
                // is called, then takes about 20 more updates to finish.
                if ((alpha += 1f/20) > 1)
                    alpha = 1;
            }
            else
            {
                if ((alpha -= 1f / 20) < 0)
                {
                    alpha = 0;
                    return true;
                }
            }
            return false;
        }

        public virtual void Draw()
        {
        }
    }

    class PublisherLogo : StartupScreen
    {
        static Texture2D[] logo;

        SpriteBatch batch;
        int id;
        /// <summary>
        /// id indexes the three textures loaded by LoadGraphicsContent, so it must be 0, 1 or 2.
        /// </summary>
        public PublisherLogo(int id)
        {
            batch = new SpriteBatch(Global.graphics.GraphicsDevice);
            this.id = id;
        }

        public override void Draw()
        {
            Vector2 pos = Global.CentreScreen();
            ShugTex tex = new ShugTex(logo[id]);
            Vector2 centre = tex.Centre;
            float xscale = 1;
            // Only logo 2 on a non-widescreen adapter is stretched horizontally by 1.333; every
            // other case draws at scale 1.
            if (Microsoft.Xna.Framework.Graphics.GraphicsAdapter.DefaultAdapter.IsWideScreen == false && id == 2)
                xscale = 1.333f;
            
            batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            tex.Draw(batch, pos, AlphaColor, 0, centre, xscale, SpriteEffects.None, 0);
            batch.End();
        }

        static public void LoadGraphicsContent(ContentManager content)
        {
            logo = new Texture2D[3];
            logo[0] = content.Load<Texture2D>("gfx/publisherlogo");
            logo[1] = content.Load<Texture2D>("gfx/smudged_logo");
            logo[2] = content.Load<Texture2D>("gfx/esrb");
        }
    }
}
