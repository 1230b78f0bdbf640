/*
 * Provides the shared base for the spiked enemies: a face sprite rotated by angle, plus two hand
 * sprites placed around it whose opacity fades toward shown or hidden. Derived types drive angle,
 * handangle, handdist and handson, while Update here handles the fade and resets the state on the
 * first game frame. Touching the enemy kills the player.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Shuggy
{
    class SpikeyDude : GameObject
    {
        /// <summary>
        /// Joined hands both tilt by handangle; otherwise the second hand mirrors the first.
        /// </summary>
        protected bool joinedhands = true;
        protected bool handson;
        protected float angle;
        protected float handangle;
        protected float handdist;
        protected byte handalpha;

        /// <summary>
        /// Derived types use this for their starting direction choices.
        /// </summary>
        protected Random random;

        public SpikeyDude(LevelReader reader, LevelData levdata) : base(reader, levdata)
        {
            texstrip = GfxMain.Objects.spikeyfaces;
            startpos = pos;
            NormalSize = new Vector2(2, 2);

            SetStartVars();
            random = ConsistentRandom();
        }

        /// <summary>
        /// Puts the object back at its start position, at rest and with hands hidden.
        /// </summary>
        private void SetStartVars()
        {
            pos = startpos;
            handson = false;
            angle = 0;
            handangle = 0;
            handdist = 1;
            handalpha = 0;
            vector = Vector2.Zero;
        }

        public bool AtStart()
        {
            return pos == startpos;
        }

        public override UpdateAction Update(Map map, GameObjects objects)
        {
            if (levdata.gameFrame == 0)
            {
                SetStartVars();
            }

            // Alpha moves 6 per frame toward its target and clamps at the ends, so the byte never
            // wraps. For example, 250 goes to 255 rather than 256, which would wrap to 0.
            if (!handson && handalpha > 0)
            {
                if (handalpha > 6)
                {
                    handalpha -= 6;
                }
                else
                {
                    handalpha = 0;
                }
            }
            if (handson && handalpha < 255)
            {
                if (handalpha < 250)
                {
                    handalpha += 6;
                }
                else
                {
                    handalpha = 255;
                }
            }

            return base.Update(map, objects);
        }

        public override void Draw(RenderOpts render, Map map)
        {
            Vector2 origin = Vector2.Zero;
            Draw(render, map, Color.White, Vector2.One, angle);

            Color c = new Color(255, 255, 255, (int)handalpha);
            Vector2 renderDirn;
            float angle1;
            float angle2;
            float angle3;
            float angle4;
            if (joinedhands)
            {
                // The hands sit a quarter turn either side of handangle, on opposite sides of the
                // face.
                angle3 = angle4 = handangle;
                angle1 = handangle - (float)(Math.PI / 2.0);
                angle2 = handangle + (float)(Math.PI / 2.0);
            }
            else
            {
                angle3 = handangle;
                angle4 = -handangle;
                angle1 = handangle - (float)(Math.PI / 2.0);
                angle2 = -angle1;
            }

            //right shuggy's left hand
            ShugTex tex = GfxMain.Objects.spikeyhands[frame];

            // The hand pivots about the middle of its right edge, so it reaches out from the face.
            origin.X = tex.Width;
            origin.Y = tex.Height / 2f;

            renderDirn = Global.AngleDistToVector(angle1, handdist);
            DrawExtra(render, map, tex, renderDirn, c, Vector2.One, origin, angle3);

            //left shuggy's right hand
            effects = effects | SpriteEffects.FlipHorizontally;

            origin.X = 0;

            renderDirn = Global.AngleDistToVector(angle2, handdist);
            DrawExtra(render, map, tex, renderDirn, c, Vector2.One, origin, angle4);

            effects = effects & ~SpriteEffects.FlipHorizontally;
        }

        public override HitAction PlayerHit()
        {
            return HitAction.Death;
        }
    }
}
