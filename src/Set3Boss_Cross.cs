/*
 * A carryable cross with two frames: 0 is active and 1 is inactive. Picking it up stops its glow
 * and makes it inactive. Setting it down starts a 120-update countdown, and at the end the cross
 * turns active and spawns three glow particle systems. A fade value eases toward the current frame
 * each Update, and Draw blends both frames by it. The switch is therefore shown as a crossfade of
 * about 34 updates rather than a cut.
 */
#region Using Directives

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

using SpriteSheetRuntime;
#endregion

namespace Shuggy
{
    class Set3Boss_Cross : Collectable
    {
        private const int ACTIVE_DELAY = 120;

        private float alphaframe = 0;
        /// <summary>
        /// This starts at 1, so the first Update reaches zero and creates the glows at once.
        /// </summary>
        private int activetime = 1;
        /// <summary>
        /// References are kept so StartCarry can stop these systems, which are also held in the
        /// object list.
        /// </summary>
        private Particles[] glows = new Particles[3];
        private Vector2 particlepos = new Vector2(0, -0.5f);
        
        public Set3Boss_Cross(Vector2 startpos, LevelData levdata)
            : base(null, levdata)
        {
            pos = startpos;
            texstrip = GfxSet3.Boss.cross;
            renderOffset = new Vector2(0.5f, 1.0f);
            // The origin sits at the horizontal middle and 23/26 of the way down the image.
            origin = new Vector2(texstrip[0].Width / 2, texstrip[0].Height * 23 / 26);

            pickupsound = "Cross_PickUp";
            dropsound = "Cross_Plant";
        }

        public bool Active
        {
            get
            {
                return frame == 0;
            }
        }

        public override UpdateAction Update(Map map, GameObjects objects)
        {
            // The fade steps 0.03 per update toward frame and is clamped to 0..1. Going from 0 to
            // 1 takes 34 steps.
            if (alphaframe < this.frame)
            {
                alphaframe += 0.03f;
                if (alphaframe > 1.0f)
                    alphaframe = 1.0f;
            }
            if (alphaframe > this.frame)
            {
                alphaframe -= 0.03f;
                if (alphaframe < 0.0f)
                    alphaframe = 0.0f;
            }
            // The countdown runs only while above zero. StartCarry sets it to 0, so it stays
            // paused while the cross is carried.
            if (activetime > 0)
            {
                activetime--;
                if (activetime == 0)
                {
                    if (frame == 1)
                        frame = 0;
                    CreateGlows(objects);
                }
            }

            return base.Update(map, objects);
        }

        public override void Draw(RenderOpts render, Map map)
        {
            // Frame 0 is drawn at 1 - fade and frame 1 at the fade, so at a fade of 0.25 they show
            // at 0.75 and 0.25. The real frame is restored afterwards so Active and Update still
            // see it.
            int savedframe = frame;
            alpha = 1.0f - alphaframe;
            frame = 0;
            base.Draw(render, map);
            alpha = alphaframe;
            frame = 1;
            base.Draw(render, map);
            frame = savedframe;
        }
        
        private void CreateGlows(GameObjects objects)
        {
            // The three systems start at the same point, half a unit above TopCentre. The first
            // two use the green blobs with different minimum sizes, and the third uses the cross
            // glow image.
            glows[0] = new Particles(TopCentre + particlepos, GfxMain.Effects.greenblobs[0], levdata);
            glows[0].StartRandomness = new Vector2(0.3f, 0.3f);
            glows[0].ExplodeEm(400, 0.5f, 4.0f, 0.01f, 0.02f);
            glows[0].FadeOutTime = 64;
            glows[0].Alpha = 0.1f;
            glows[0].MinSize = 0.8f;
            glows[0].MaxSize = 3;
            glows[0].MaxRotate = 0.02f;
            glows[0].Create();

            glows[1] = new Particles(TopCentre + particlepos, GfxMain.Effects.greenblobs[1], levdata);
            glows[1].StartRandomness = new Vector2(0.3f, 0.3f);
            glows[1].ExplodeEm(400, 0.5f, 4.0f, 0.01f, 0.02f);
            glows[1].FadeOutTime = 64;
            glows[1].Alpha = 0.1f;
            glows[1].MinSize = 1f;
            glows[1].MaxSize = 3;
            glows[1].MaxRotate = 0.02f;
            glows[1].Create();

            glows[2] = new Particles(TopCentre + particlepos, GfxSet3.Boss.crossglow, 3, levdata);
            glows[2].StartRandomness = new Vector2(0.3f, 0.3f);
            glows[2].ExplodeEm(30, 0.5f, 4.0f, 0.02f, 0.05f);
            glows[2].FadeOutTime = 64;
            glows[2].MinStartSize = 0.2f;
            glows[2].MaxStartSize = 0.5f;
            glows[2].MinEndSize = 1.0f;
            glows[2].MaxEndSize = 1.5f;
            glows[2].MaxRotate = 0.06f;
            glows[2].Create();

            for (int i = 0; i < glows.Length; i++)
                objects.all.Add(glows[i]);
        }

        public override bool StartCarry()
        {
            for (int i = 0; i < glows.Length; ++i)
            {
                if(glows[i] != null)
                {
                    // Each live glow is stopped and dropped, so a later CreateGlows builds new
                    // ones.
                    glows[i].Stop(false, true);
                    glows[i] = null;
                }
            }
            
            frame = 1;
            activetime = 0;
            
            return base.StartCarry();
        }

        public override void EndCarry(Map map, Vector2 unblockpos)
        {
            // The countdown restarts on every drop, so the cross turns active only 120 updates
            // after it was set down.
            activetime = ACTIVE_DELAY;
            
            base.EndCarry(map, unblockpos);
        }
    }
}
