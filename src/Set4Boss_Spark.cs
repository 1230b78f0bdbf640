using System;
using Microsoft.Xna.Framework;

namespace Shuggy
{
    /// <summary>
    /// A spark thrown out by the boiler: it runs along the floor trailing flame blobs, turns back
    /// at walls and kills on touch. The hotter the boiler, the faster it runs, and from half
    /// pressure (or from the start if made as fire) it burns as a fire head.
    /// </summary>
    class Set4Boss_Spark : GameObject
    {
        const float SPEED = 0.06f;
        const float GRAVITY = 0.02f;
        const int TRAIL_LENGTH = 6;

        bool left;
        bool fire;
        float heat;
        Vector2[] trail = new Vector2[TRAIL_LENGTH];

        /// <summary>
        /// The boiler's pressure, 0 to 1.
        /// </summary>
        public float Heat { set { heat = value; } }

        public Set4Boss_Spark(Vector2 pos, bool left, bool fire, LevelData levdata) : base(levdata)
        {
            this.pos = pos;
            this.left = left;
            this.fire = fire;
            texstrip = GfxSet4.Boss.spark;
            NormalSize = new Vector2(0.75f);
            for (int i = 0; i < TRAIL_LENGTH; i++)
                trail[i] = Centre;
        }

        public override UpdateAction Update(Map map, GameObjects objects)
        {
            // The boiler puts its sparks out when it bursts.
            if (Die)
                return UpdateAction.Remove;

            vector.X = (left ? -SPEED : SPEED) * (1 + heat);
            vector.Y += GRAVITY;
            if ((Move(map, objects) & (Direction.Left | Direction.Right)) != 0)
                left = !left;

            Array.Copy(trail, 0, trail, 1, TRAIL_LENGTH - 1);
            trail[0] = Centre;

            if (fire || heat >= 0.5f)
            {
                texstrip = GfxSet4.Boss.firehead;
                frame = (levdata.gameFrame / 3) % 6;
            }
            else
            {
                frame = (levdata.gameFrame / 2) % 12;
            }
            return base.Update(map, objects);
        }

        public override HitAction PlayerHit()
        {
            return HitAction.Death;
        }

        public override void Draw(RenderOpts render, Map map)
        {
            ShugTex blob = GfxSet4.Boss.flameblob[0];
            for (int i = TRAIL_LENGTH - 1; i > 0; i--)
            {
                // Older blobs are smaller and fainter.
                float fade = (float)(TRAIL_LENGTH - i) / TRAIL_LENGTH;
                Map.RenderArgs trailargs = new Map.RenderArgs(render.masked, blob, trail[i], blob.Centre);
                trailargs.scale = new Vector2(scale * fade);
                trailargs.tint = Color.White * fade;
                map.DrawOnMap(ref trailargs);
            }
            ShugTex tex = texstrip[frame];
            Map.RenderArgs args = new Map.RenderArgs(render.masked, tex, Centre, tex.Centre);
            args.scale = new Vector2(scale);
            map.DrawOnMap(ref args);
        }
    }
}
