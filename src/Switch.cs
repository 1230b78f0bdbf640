/*
 * Runs a switch that sinks while a heavy object presses on it and activates linked objects
 * according to its trigger type. Collide records the game frame of each qualifying press in a
 * TimeSet. Update reads whether the previous frame was pressed, plays press and release sounds,
 * and moves the switch between three stored positions along its Up axis. It then updates the on
 * state for its action and fires Activate according to the trigger.
 */
using System;
using Microsoft.Xna.Framework;

namespace Shuggy
{
    class Switch : Activator
    {
        public enum TriggerType { Edge, Continual, Repeat, FiveSecond };
        public enum Action { Push, Check, OneOff };
        enum Position { UpPos, DownPos, SinkPos };

        Action action;
        TriggerType trigger;
        TimeSet pushedTimes = new TimeSet();
        /// <summary>
        /// Rest, pressed and fully sunk coordinates along the Up axis, indexed by Position. For Up
        /// facing at scale 1 they are pos.Y, pos.Y + 0.3 and pos.Y + 0.4.
        /// </summary>
        float[] poss = new float[3];
        Vector2 glowpos;

        int counter = 0;
        bool prevpushed = false;
        bool on = false;
        bool prevon = false;
        bool toggled = false;

        public override bool Popable
        {
            get
            {
                return false;
            }
        }

        public Switch(LevelReader reader, LevelData levdata)
            : base(reader, levdata)
        {
            this.ab |= Flags.Draw | Flags.Trigger | Flags.Activated;
            this.texstrip = GfxMain.Objects.swich;
            this.NormalSize = new Vector2(1, 0.5f);
            this.renderOffset = new Vector2(0.5f, 0.5f);
            this.origin = new Vector2(texstrip[0].Width / 2, texstrip[0].Height - 1);
            this.depth = 0.40f;

            // For Down and Right facing the offsets are negative, and the comparisons in
            // SwitchPosGT flip to match, so a true result from SwitchPosGT means further sunk for
            // all four facings.
            switch (Up)
            {
                case Direction.Up:
                    poss[(int)Position.UpPos] = pos.Y;
                    poss[(int)Position.DownPos] = pos.Y + scale * 0.3f;
                    poss[(int)Position.SinkPos] = pos.Y + scale * 0.4f;
                    break;
                case Direction.Down:
                    poss[(int)Position.UpPos] = pos.Y;
                    poss[(int)Position.DownPos] = pos.Y - scale * 0.3f;
                    poss[(int)Position.SinkPos] = pos.Y - scale * 0.4f;
                    break;
                case Direction.Left:
                    poss[(int)Position.UpPos] = pos.X;
                    poss[(int)Position.DownPos] = pos.X + scale * 0.3f;
                    poss[(int)Position.SinkPos] = pos.X + scale * 0.4f;
                    break;
                case Direction.Right:
                    poss[(int)Position.UpPos] = pos.X;
                    poss[(int)Position.DownPos] = pos.X - scale * 0.3f;
                    poss[(int)Position.SinkPos] = pos.X - scale * 0.4f;
                    break;
            }
            action = (Action)reader.ReadInt32();
            trigger = (TriggerType)reader.ReadInt32();

            if (action == Action.Push)
            {
                this.frame = 1;
            }

            // The glow sprite sits half a unit left of the switch and a unit and a half above it,
            // scaled with the switch.
            glowpos = new Vector2(-0.5f, -1.5f);
            glowpos *= this.scale;
            glowpos += this.pos;
        }

        public bool Active()
        {
            return on;
        }

        public override GameObject.UpdateAction Update(Map map, GameObjects objects)
        {
            // Collide stores the current frame, so reading gameFrame - 1 picks up presses recorded
            // during the frame before.
            bool pressing = pushedTimes.IsSet(levdata.gameFrame-1);

            //play sounds whenever it is pushed/released
            if(pressing && !prevpushed)
            {
                Global.soundman.PlaySound("SwitchDown", Centre);
            }
            if(!pressing && prevpushed)
            {
                Global.soundman.PlaySound("SwitchUp", Centre);
            }

            prevpushed = pressing;

            vector.Y = 0;
            // While pressed, the switch sinks by 0.05 per update until it is past the sink
            // position.
            if (pressing && !SwitchPosGT(Position.SinkPos))
            {
                vector.Y = 0.05f;
            }

            if (action == Action.Push)
            {
                if (pressing)
                {
                    on = true;
                }
                else
                {
                    on = false;
                    if (SwitchPosGT(Position.UpPos))
                    {
                        // A released FiveSecond push switch rises at 0.002 per update instead of
                        // 0.05. From the sink position at scale 1 it takes 200 updates to reach
                        // rest, and it keeps activating all that time.
                        if (trigger == TriggerType.FiveSecond)
                        {
                            vector.Y = -0.002f;
                        }
                        else
                        {
                            vector.Y = -0.05f;
                        }
                    }
                }
            }

            if (action == Action.Check || action == Action.OneOff)
            {
                // The toggled flag blocks a second toggle while the switch stays sunk. A Check
                // switch clears the flag only after rising back fully while released. A OneOff
                // switch never clears it, so it toggles once. When on, the switch rests at the
                // pressed position; when off, at full height.
                if (SwitchPosEQ(Position.SinkPos) && !toggled)
                {
                    on = !on;
                    toggled = true;
                }

                if (!pressing)
                {
                    if (on && SwitchPosGT(Position.DownPos))
                    {
                        vector.Y = -0.05f;
                    }
                    else if (!on && SwitchPosGT(Position.UpPos))
                    {
                        vector.Y = -0.05f;
                    }
                    else if (action == Action.Check)
                    {
                        toggled = false;
                    }
                }

            }

            // Triggers run only when id is not -1. Edge fires once when the switch turns on.
            // Continual fires on every update while the switch is on or pressed.
            if (id != -1)
            {
                if (trigger == TriggerType.Edge)
                {
                    if (!prevon && on)
                    {
                        this.Activate(objects);
                    }
                }

                if (trigger == TriggerType.Continual)
                {
                    if (on || pressing)
                    {
                        this.Activate(objects);
                    }
                }

                if (trigger == TriggerType.Repeat)
                {
                    if (pressing)
                    {
                        // Repeat fires on the first pressed update, then every 121 updates while
                        // held, because the counter restarts at 120 and fires on reaching 0.
                        // Release resets the counter, so the next press fires at once.
                        if (counter-- == 0)
                        {
                            this.Activate(objects);
                            counter = 120;
                        }
                    }
                    else
                    {
                        counter = 0;
                    }
                }

                if (trigger == TriggerType.FiveSecond)
                {
                    if (SwitchPosGT(Position.UpPos))
                    {
                        this.Activate(objects);
                    }
                }
            }

            Move(map, objects);

            prevon = on;

            return base.Update(map, objects);
        }

        bool SwitchPosGT(Position switchpos)
        {
            switch (Up)
            {
                // A larger coordinate counts as further sunk for Up and Left, and a smaller one
                // for Down and Right.
                case Direction.Up: return FltCmp.GT(pos.Y, poss[(int)switchpos]);
                case Direction.Down: return FltCmp.LT(pos.Y, poss[(int)switchpos]);
                case Direction.Left: return FltCmp.GT(pos.X, poss[(int)switchpos]);
                case Direction.Right: return FltCmp.LT(pos.X, poss[(int)switchpos]);
            }

            return false;
        }
        bool SwitchPosEQ(Position switchpos)
        {
            switch (Up)
            {
                case Direction.Up:
                case Direction.Down:
                    return FltCmp.EQ(pos.Y, poss[(int)switchpos]);
                case Direction.Right:
                case Direction.Left:
                    return FltCmp.EQ(pos.X, poss[(int)switchpos]);
            }

            return false;
        }

        public override void Draw(RenderOpts render, Map map)
        {
            Map.RenderArgs glowargs = new Map.RenderArgs(
                render.masked, GfxMain.Objects.swichglow[0], glowpos);
            glowargs.scale = new Vector2(scale);
            map.DrawOnMap(ref glowargs);
            Color tint = Color.White;

            base.Draw(render, map, tint);
        }

        public override bool Collide(GameObject obj,
                                     Vector2 pos, Vector2 size,
                                     Direction dirn,
                                     out float newpos)
        {
            // A press counts only for a heavy object at least as large as the switch, moving
            // against the switch's Up direction, with both above/below checks passing.
            if(obj.CheckAboveBelow(this.Pos, this.Size, true) && 
                this.CheckAboveBelow(pos, size, false)
                && obj.Heavy && obj.Scale >= this.scale
                && Global.Opposite(this.Up) == dirn)
            {
                this.pushedTimes.AddValue(levdata.gameFrame);
            }
            return base.Collide(obj, pos, size, dirn, out newpos);
        }
    }
}
