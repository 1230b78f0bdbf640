/*
 * Animates a flickering torch by stepping its frame back and forth across the strip every few
 * updates. It starts from a random frame, delay and direction, so torches don't flicker in step.
 */
using System;
using SpriteSheetRuntime;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Shuggy
{
    class Torch : GameObject
    {
        /// <summary>
        /// The frame ping-pongs over 0 to 4, one step every 4 updates.
        /// </summary>
        private const int FRAME_TIME = 4;
        private const int MAX_FRAME = 5;
        private int framedelay;
        bool frameup = true;
        public override bool Popable
        {
            get { return false; }
        }
        public Torch(LevelReader reader, LevelData levdata)
            : base(reader, levdata)
        {
            ab &= ~Flags.SHOOTABLE;
            ab |= Flags.SHUGGY | Flags.RENDERED1 | Flags.RENDERED2;
            depth = 0.3f;
            texstrip = GfxSet3.Map.torch;
            frame = Global.rnd.Next(MAX_FRAME);
            framedelay = Global.rnd.Next(FRAME_TIME);
            frameup = Global.rnd.Next(2) == 0;
            // At either end the direction is forced inward, so the first step stays in range:
            // frame 4 always steps to 3.
            if (frame == 0)
                frameup = true;
            if (frame == MAX_FRAME - 1)
                frameup = false;
        }
        public override UpdateAction Update(Map map, GameObjects objects)
        {
            if (++framedelay == FRAME_TIME)
            {
                framedelay = 0;
                if (frameup)
                {
                    // The direction turns on arriving at an end, so the cycle runs
                    // 0,1,2,3,4,3,2,1,0.
                    if (++frame == MAX_FRAME - 1)
                        frameup = false;
                }
                else
                {
                    if (--frame == 0)
                        frameup = true;
                }
            }
            return base.Update(map, objects);
        }
    }
}
