/*
 * Pool of four screen-sized render targets. The last target is kept for effects, and the first
 * three are handed out in rotation, skipping the one marked as the last finished scene so it can
 * still be read. UpdateTargets must run before GetTarget and again whenever the viewport size
 * changes.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Shuggy
{
    class RenderTargetMan
    {
        static int NUM_TARGETS = 4;
        static int lastscene;
        static int currenttarget;

        static RenderTarget2D[] rendertargets = new RenderTarget2D[NUM_TARGETS];

        public static void UpdateTargets()
        {
            for (int count = 0; count < NUM_TARGETS; count++)
            {
                // Old targets are disposed before they are replaced, and the index reset below
                // leaves no current target and no last scene.
                if (rendertargets[count] != null)
                    rendertargets[count].Dispose();
                rendertargets[count] = new RenderTarget2D
                    (Global.graphics.GraphicsDevice, Global.graphics.GraphicsDevice.Viewport.Width, Global.graphics.GraphicsDevice.Viewport.Height,
                    false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
            }

            lastscene = -1;
            currenttarget = -1;
        }

        public enum Type
        {
            Current,
            NextFree, //get me a new one
            Unused, //doesnt get support
            LastScene, //null if none
            Other //generic rendertarget for effects.
        }

        public static RenderTarget2D GetTarget(Type type)
        {
            if (type == Type.LastScene)
            {
                if (lastscene == -1)
                    return null;
                return rendertargets[lastscene];
            }
            else if (type == Type.Other)
            {
                return rendertargets[NUM_TARGETS - 1];
            }
            else if (type == Type.NextFree || type == Type.Unused)
            {
                // Walks forward from the current index through 0..2, skipping lastscene. From
                // current 1 with lastscene 2, it tries 2, wraps 3 to 0 and picks target 0. Unused
                // returns that target without making it current.
                int newindex = currenttarget;

                do
                {
                    newindex++;

                    if (newindex == NUM_TARGETS - 1) //we dont want last target
                        newindex = 0;
                }
                while (newindex == lastscene);

                if (type == Type.Unused)
                    return rendertargets[newindex];

                currenttarget = newindex;
            }

            // Asking for Current before any NextFree returns null.
            if (currenttarget == -1)
                return null;

            return rendertargets[currenttarget];
        }

        public static void MarkCurrentAsScene()
        {
            lastscene = currenttarget;
        }
    }
}
