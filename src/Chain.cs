/*
 * Draws a hanging chain from level data as two interleaved columns of link sprites, optionally
 * swaying. Update advances the sway phase, and Draw turns that phase into a sideways drift that
 * grows link by link.
 */
using System;
using SpriteSheetRuntime;
using Microsoft.Xna.Framework;

namespace Shuggy
{
    class Chain : GameObject
    {
        int links;
        bool swinging;
        /// <summary>
        /// swingpos is a sine phase that starts at a random angle, and swing is its step per
        /// update, 0.01 to 0.02 radians, so chains sway out of step with each other.
        /// </summary>
        float swingpos, swing;
        public override bool Popable
        {
            get
            {
                return false;
            }
        }
        public Chain(LevelReader reader, LevelData levdata)
            : base(reader, levdata)
        {
            ab &= ~Flags.SHOOTABLE;
            ab |= Flags.SHUGGY | Flags.RENDERED1 | Flags.RENDERED2 | Flags.INVISIBLEOBSTACLE;
            depth = 0.3f;
            links = reader.ReadInt32();
            swinging = reader.ReadBoolean();
            if (swinging)
            {
                swingpos = MathHelper.TwoPi * Global.RndFloat();
                swing = 0.01f + 0.01f * Global.RndFloat();
            }

            texstrip = GfxSet0.Map.chain;
        }
        public override UpdateAction Update(Map map, GameObjects objects)
        {
            if (swinging)
                swingpos += swing;
            return base.Update(map, objects);
        }
        public override void Draw(RenderOpts render, Map map)
        {
            Map.RenderArgs a = new Map.RenderArgs(render.masked, texstrip[0], pos, new Vector2(0.5f, 0f));
            // Each link is shifted x further than the one above, so the sway grows down the chain;
            // the first column starts half a step across so it sits between the second column's
            // links.
            float x = (float)(0.01f * Math.Sin(swingpos));
            a.pos.X += x / 2;
            a.pos.Y += 0.6f;
            a.depth = 0.3f;
            // With links = 5 this draws two of sprite 0 at 0.6 and 1.8 below the top, then three
            // of sprite 1 at 0, 1.2 and 2.4.
            for (int i = 0; i < links / 2; i++)
            {
                map.DrawNoRotate(ref a);
                a.pos.X += x;
                a.pos.Y += 1.2f;
            }
            a.shugtex = texstrip[1];
            a.pos = pos;
            a.depth = 0.2f;
            for (int i = 0; i < (links + 1) / 2; i++)
            {
                map.DrawNoRotate(ref a);
                a.pos.X += x;
                a.pos.Y += 1.2f;
            }
        }
    }
}
