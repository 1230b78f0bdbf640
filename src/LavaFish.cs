using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Shuggy
{
    /// <summary>
    /// Hides in the lava at its placed position, then leaps straight up about 4.5 tiles and
    /// drops back in. Deadly to touch while out of the lava.
    /// </summary>
    class LavaFish : GameObject
    {
        const float LEAP_SPEED = 0.3f;
        const float GRAVITY = 0.01f;
        const int WAIT_TIME = 120;

        int wait;
        int firstwait;

        public LavaFish(LevelReader reader, LevelData levdata) : base(reader, levdata)
        {
            texstrip = GfxMain.Objects.lavafish;
            NormalSize = new Vector2(1, 1);
            // Fish side by side leap out of step, the same way on every time-slip loop.
            firstwait = wait = 1 + ConsistentRandom().Next(WAIT_TIME);
        }

        public override UpdateAction Update(Map map, GameObjects objects)
        {
            if (levdata.gameFrame == 0)
            {
                pos = startpos;
                wait = firstwait;
            }
            if (wait > 0)
            {
                if (--wait == 0)
                    vector.Y = -LEAP_SPEED;
            }
            else
            {
                pos += vector;
                vector.Y += GRAVITY;
                // Back under the lava.
                if (pos.Y >= startpos.Y)
                {
                    pos = startpos;
                    wait = WAIT_TIME;
                }
            }
            frame = (levdata.gameFrame / 6) % 4;
            return base.Update(map, objects);
        }

        public override HitAction PlayerHit()
        {
            return wait > 0 ? HitAction.None : HitAction.Death;
        }

        public override void Draw(RenderOpts render, Map map)
        {
            if (wait > 0)
                return;
            // Nose up on the way out, nose down on the way back.
            ShugTex tex = texstrip[frame];
            Map.RenderArgs args = new Map.RenderArgs(render.masked, tex, Centre, tex.Centre);
            args.scale = new Vector2(scale);
            if (vector.Y > 0)
                args.effect = SpriteEffects.FlipVertically;
            map.DrawOnMap(ref args);
        }
    }
}
