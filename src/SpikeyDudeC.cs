/*
 * A spiked enemy that climbs in hand strokes, drops after striking a ceiling and lands with a
 * distance-scaled screen shake before climbing again. A four-state machine drives it: Rising does
 * the strokes, Settle lowers the hands after a ceiling hit, FreeFall adds gravity and GetHands
 * waits for handalpha to reach 255.
 */
using System;
using Microsoft.Xna.Framework;

namespace Shuggy
{
    class SpikeyDudeC : SpikeyDude
    {
        enum State { FreeFall, GetHands, Rising, Settle };
        State state = State.Rising;
        bool handsup = true;

        public SpikeyDudeC(LevelReader reader, LevelData levdata) : base(reader, levdata)
        {
            frame = startframe = 2;
            handson = true;
            joinedhands = false;
            ab |= Flags.Unmovable;

        }

        public override Shuggy.GameObject.UpdateAction Update(Map map, GameObjects objects)
        {
            base.Update(map, objects);

            // At level start (gameFrame 0) it returns to its initial rising state.
            if(levdata.gameFrame == 0)
            {
                state = State.Rising;
                handsup = true;
                handson = true;
                joinedhands = false;
            }
            switch (state)
            {
                case State.FreeFall:
                    vector.Y += 0.01f;
                    break;
                case State.GetHands:
                    if(handalpha == 255)
                    {
                        state = State.Rising;
                        handsup = true;
                    }
                    break;
                case State.Rising:
                    // Speed decays by 0.005 per update. The angle climbs 0.05 per update and past
                    // 1 gives a -0.15 kick, then drops 0.1 per update below -1, about 60 updates
                    // per stroke.
                    vector.Y = Global.TendToZero(vector.Y, 0.005f);
                    if (handsup)
                    {
                        if((handangle += 0.05f) > 1)
                        {
                            vector.Y = -0.15f;
                            handsup = false;
                        }
                    }
                    else if((handangle -= 0.1f) < -1)
                    {
                        handsup = true;
                    }

                    break;
                case State.Settle:
                    handangle = Global.TendToZero(handangle, 0.01f);
                    if(handangle == 0 && handalpha == 0)
                    {
                        state = State.FreeFall;
                    }

                    break;
            }

            Direction hit = Move(map, objects);
            if ((hit & Shuggy.Direction.Up) != 0)
            {
                state = State.Settle;
                handson = false;
            }

            if ((hit & Shuggy.Direction.Down) != 0)
            {
                // With scale 1, min is 30: landing 10 away shakes at 30, 25 away at 3*(30-25)=15,
                // 30 or more not at all; the two formulas meet at 20.
                float dist = Vector2.Distance(map.Centre, Centre);
                float min = 30 * scale;

                if (dist < min)
                {
                    if (dist < (min * (2f / 3f)))
                    {
                        map.ShakeIt((int)((1f / scale) * (min)), scale * 0.5f);
                    }
                    else
                        map.ShakeIt((int)((1 / scale) * (3f * (min - dist))), scale * 0.5f);
                }
                Global.soundman.PlaySound("Spikey_Fall", Centre);
                Input.SetVibration(0.5f);
                state = State.GetHands;
                handson = true;
            }

            // The base update's result is discarded.
            return GameObject.UpdateAction.None;

        }
    }
}
