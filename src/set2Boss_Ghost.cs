/*
 * Drives the ghost boss through hiding behind a painting, peeking out of it, rushing to another
 * painting and being zapped. While the ghost is hidden or peeking, Update checks its painting's
 * Zap flag each tick and switches to the zapped state when it is set. The zapper object calls
 * StopZap to send the ghost rushing instead, and reads CheckHit to learn of a kill. Paintings are
 * chosen from rows of four in Set2Boss_Zapper.FRAMES by the current row. Each kill moves one row
 * on, and the third kill drops sixteen gems and removes the ghost.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace Shuggy
{
    /// <summary>
    /// A disembodied ghost head thats chasing Shuggy.
    /// </summary>
    class Set2Boss_Ghost : GameObject
    {
        enum State
        {
            Hiding,
            Peeking,
            Rushing,
            Zapped,
            Falling,
            Dead
        }
        /// <summary>
        /// Frame delays count down to zero and then reset, so each animation step lasts one update
        /// longer than its constant.
        /// </summary>
        const int PEEKING_FRAME_DELAY = 4;
        const int RUSHING_FRAME_DELAY = 3;
        const int ZAP_FRAME_DELAY = 4;
        /// <summary>
        /// Hiding and peeking updates before the painting behind the ghost falls, shortened by 20
        /// per row: 150, 130, then 110.
        /// </summary>
        const int DROP_TIME = 150;
        const int ZAP_TIME = 200;

        int peekingDelay = PEEKING_FRAME_DELAY;
        int rushingDelay = RUSHING_FRAME_DELAY;
        int zapDelay = ZAP_FRAME_DELAY;
        /// <summary>
        /// First drop countdown; later ones come from DROP_TIME.
        /// </summary>
        int dropcount = ZAP_TIME;
        /// <summary>
        /// Updates of zapping needed to kill the ghost. StopZap does not reset it, so progress
        /// carries over between zaps.
        /// </summary>
        int zapcount = ZAP_TIME;

        /// <summary>
        /// Zero-based row of paintings the ghost is using, which is also the number of kills so
        /// far.
        /// </summary>
        int row;
        State state;
        /// <summary>
        /// Updates to wait after a kill before hiding resumes.
        /// </summary>
        int hidedelay;
        /// <summary>
        /// Direction of the peek animation: true while the frames climb.
        /// </summary>
        bool peekup = true;

        /// <summary>
        /// Toggled by ZapUpdate; when on, DrawForeGround adds an extra layer.
        /// </summary>
        bool flashon;
        int flashDelay;

        /// <summary>
        /// When set at the fully-out frame, the peek carries on to frame 7 and back instead of
        /// retreating.
        /// </summary>
        bool blink;

        public int Row
        {
            get { return row; }
        }

        Set2Boss_Painting painting;
        /// <summary>
        /// Set on a kill and cleared by CheckHit, so each kill is reported once.
        /// </summary>
        bool justhit;
        System.Random rnd;

        public Set2Boss_Ghost(LevelData levdata) : base(levdata)
        {
            ab |= Flags.FACEOVERLAY|Flags.FINDRAW;
            texstrip = GfxSet2.Boss.ghost_peekup;
            depth = 0.8f;
            NormalSize = new Vector2(2f); //ghost has an outer glow to cover up the edges
            rnd = ConsistentRandom();
        }

        public override void Init(Map map, GameObjects objects)
        {
            // Picks the painting before base.Init so the ghost starts on it.
            PickPainting(objects);
            pos = painting.Pos;
            base.Init(map, objects);
        }

        public override UpdateAction Update(Map map, GameObjects objects)
        {
            if (state == State.Hiding || state == State.Peeking)
            {
                // The hide delay after a kill also pauses the drop countdown and zap detection.
                if (hidedelay == 0)
                {
                    if (dropcount > 0)
                        dropcount--;

                    // The ghost only notices a zap while it is at its painting. Zapped frames
                    // start at 1 so that ZapUpdate steps through the odd frames.
                    if (painting.Zap)
                    {
                        Global.soundman.PlaySound("GhostZapped");
                        state = State.Zapped;
                        frame = 1;
                        NewStrip(GfxSet2.Boss.ghost_zapped);
                    }
                }
            }


            // The state checks run in sequence rather than exclusively, so a state set earlier in
            // this update (such as Zapped above) is handled in the same update.
            if (state == State.Hiding)
                HideUpdate(objects);

            if (state == State.Peeking)
                PeekUpdate();

            if (state == State.Rushing)
                RushUpdate(map,objects);

            // A true result means the third kill, and the ghost is removed.
            if (state == State.Zapped && ZapUpdate(objects))
                return UpdateAction.Remove;

            return base.Update(map, objects);
        }

        void HideUpdate(GameObjects objects)
        {
            if (hidedelay > 0)
            {
                hidedelay--;
                return;
            }

            // Countdown finished: the current painting falls, the ghost shrinks to 0.2 and rushes
            // to another painting in the same row, and the next countdown starts afresh.
            if (dropcount == 0)
            {
                painting.Falling = true;
                dropcount = DROP_TIME - row * 20 ;

                pos.Y += 1f;
                scale = 0.2f;
                RushToPainting(objects);
            }

            // A 1-in-100 chance each update to start peeking, with the up or down animation picked
            // at random.
            if (rnd.Next(100) == 50)
            {
                state = State.Peeking;
                peekup = true;
                frame = 0;
                if (rnd.Next(2) == 0)
                    NewStrip(GfxSet2.Boss.ghost_peekup);
                else
                    NewStrip(GfxSet2.Boss.ghost_peekdown);
            }
        }

        void PeekUpdate()
        {
            // Post-decrement: the step fires when the counter was already 0, giving one step every
            // 5 updates.
            if (peekingDelay-- == 0)
            {
                peekingDelay = PEEKING_FRAME_DELAY;
                if (peekup)
                {
                    frame++;
                    
                    // Frame 4 is the fully-out pose and is held for 10 to 49 extra updates. The
                    // peek then retreats, unless the 1-in-5 blink roll carries it on up to frame
                    // 7.
                    if (frame == 4)
                    {
                        peekingDelay = 10+rnd.Next(40);
                        blink = rnd.Next(5) == 0;
                        if(!blink)
                            peekup = false;
                    }

                    if (frame == 7)
                    {
                        peekup = false;
                        return;
                    }
                    return;
                }

                frame--;
                
                // Frame 4 is held again on the way down after a blink.
                if (frame == 4)
                    peekingDelay = 10 + rnd.Next(40);

                // Below frame 0 the peek is over; Draw hides the ghost in this state.
                if (frame == -1)
                    state = State.Hiding;
            }
        }

        void RushUpdate(Map map, GameObjects objects)
        {
            // Within 3 units of the painting the ghost shrinks toward 0.2; otherwise it grows
            // toward 0.8.
            float xdif = Math.Abs(painting.Pos.X - pos.X);
            if (xdif < 3f)
            {
                if ((scale -= .05f) < 0.2f)
                    scale = .2f;
            }
            else
                if ((scale += .05f) > 0.8f)
                    scale = 0.8f;

            if (painting.Pos.X > pos.X)
            {
                // Speed is inverse to scale: 0.25 units per update at 0.8 and 1.0 at 0.2.
                vector.X = 0.2f / scale;
                effects = SpriteEffects.FlipHorizontally;
            }
            else
            {
                vector.X = -0.2f / scale;
                effects = SpriteEffects.None;
            }

            Move(map, objects);

            //prevents ghost drifting past painting
            if (painting.Pos.X > pos.X && vector.X < 0 || painting.Pos.X <= pos.X && vector.X > 0)
            {
                // Once the painting lies behind the direction of travel, the ghost snaps onto it
                // and hides at full size.
                pos = painting.Pos;
                state = State.Hiding;
                scale = 1f;
            }

            if (rushingDelay-- == 0)
            {
                rushingDelay = RUSHING_FRAME_DELAY;
                // The rush animation loops over frames 0 to 9.
                if (++frame == 10)
                    frame = 0;
            }
        }

        bool ZapUpdate(GameObjects objects)
        {
            //zap the ghost
            if (zapDelay-- == 0)
            {
                zapDelay = ZAP_FRAME_DELAY;
                // Steps through frames 1, 3, 5 and 7; the even frame before each one is drawn as
                // the flash layer in DrawForeGround.
                frame += 2;

                if (frame == 9)
                    frame = 1;
            }

            if (flashDelay-- == 0)
            {
                // The flash interval shrinks with zapcount, from every 11 updates at the start to
                // every update near the end, so the flashing speeds up.
                flashDelay = zapcount / 20;
                flashon = !flashon;
            }

            if (rnd.Next(40) == 10)
            {
                Global.soundman.PlaySound("GhostZapped");
            }

            //kill the ghost
            if (zapcount-- == 0)
            {

                // Death puff of steam; zapcount then resets for the next row.
                Particles dud = new Particles(Centre, GfxMain.Effects.steam, 6, levdata);
                dud.StartRandomness = new Vector2(1f, 1f);
                dud.ExplodeEm(500, 1f, 10f, 0.1f, 0.15f);
                dud.FadeOutTime = 128;
                dud.MinStartSize = 0.2f;
                dud.MaxStartSize = 0.5f;
                dud.MinEndSize = 1f;
                dud.MaxEndSize = 1.5f;
                dud.MaxRotate = 0.06f;
                dud.Timer = 30;
                dud.Create(false);
                objects.all.Add(dud);

                zapcount = ZAP_TIME;

                justhit = true;

                // The third kill drops 16 gems in a line from x 24 to 39 at y 20 and ends the
                // fight.
                if (++row == 3)
                {
                    for (int i = 0; i < 16; i++)
                    {
                        Vector2 pos = new Vector2(24 + i, 20);
                        Gem gem = new Gem(pos, Direction.Up,false,levdata);
                        objects.all.Add(gem);
                    }
                    state = State.Dead;
                    return true;
                }

                // Moves to the next row's paintings. Because dropcount is 0, the new painting
                // falls as soon as the 100-update hidedelay runs out.
                PickPainting(objects);
                state = State.Hiding;
                hidedelay = 100;
                dropcount = 0;
                pos = painting.Pos;

            }
            return false;
        }

        void RushToPainting(GameObjects objects)
        {
            PickPainting(objects);
            state = State.Rushing;
            frame = 0;
            NewStrip(GfxSet2.Boss.ghost_rush);
        }

        void PickPainting(GameObjects objects)
        {
            do
            {
                // Row r uses FRAMES entries 4r to 4r+3; the pick repeats while the chosen painting
                // is falling.
                int paintp = row * 4 + rnd.Next(4);
                GameObject p = objects.GetObj(Set2Boss_Zapper.FRAMES[paintp]);
                painting = p as Set2Boss_Painting;
            } while (painting.Falling);
        }

        void NewStrip(SpriteSheetStrip strip)
        {
            texstrip = strip;
            // Centres the origin on the new strip's first frame, so scaling and flipping pivot on
            // the middle.
            origin = new Vector2(strip[0].Width / 2f, strip[0].Height / 2f);
        }

        public void StopZap(GameObjects objects)
        {
            // Only a zap in progress is interrupted; the ghost then rushes to a fresh painting in
            // its row.
            if (state != State.Zapped)
                return;
            RushToPainting(objects);
        }

        public bool CheckHit()
        {
            bool result = justhit;
            justhit = false;
            return result;
        }

        public bool IsDead()
        {
            return state == State.Dead;
        }

        public override void Draw(RenderOpts render, Map map)
        {
            // Hiding ghosts are invisible, and zapped ones are drawn by DrawForeGround instead.
            if (state == State.Hiding || state == State.Zapped)
                return;
            base.Draw(render, map);
        }

        public override void DrawForeGround(RenderOpts render,Map map,bool overlay)
        {
            if (state != State.Zapped)
                return;

            // When the flash is on, the previous even frame is also drawn at a slightly greater
            // depth, and then frame and depth are restored.
            if (flashon)
            {
                frame--;
                depth += 0.1f;
                base.Draw(render,map);
                depth -= 0.1f;
                frame++;
            }
            
            base.Draw(render, map);
        }
    }
}
