/*
 * Implements a collectable that relaunches from its start point, with a random type and direction,
 * whenever Enabled is set true. When the player touches it, it reports that type as a HitAction.
 * The sprite frame doubles as the power-up type, indexing Type, so frame choice, network sync and
 * PlayerHit all work through it. Once a zap countdown is started, it forces a Zappy after a few
 * relaunches. In live multiplayer, launches, pickups and positions are exchanged with other
 * players, with a short show delay after each launch.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;

namespace Shuggy
{
    class PowerUp : GameObject
    {
        public enum Type
        {
            GemBurst, Rotate, Vacuum, MegaJump, SuperJump, Invulnerable, Zappy, Count
        }

        /// <summary>
        /// Relaunches left before Zappy is forced; zero means no countdown is running.
        /// </summary>
        int zapcount;
        bool enabled;

        /// <summary>
        /// Game frame until which the power-up stays hidden and inert; zero means shown.
        /// </summary>
        int delayMultiPlayerShow;
        public int DelayMultiPlayerShow
        {
            get { return delayMultiPlayerShow; }
        }

        //---------------------------------------------------------------------
        public PowerUp(LevelReader reader, LevelData levdata)
            : base(reader, levdata)
        {
            ab |= Flags.BounceVector;
            ab &= ~Flags.AwardsPushback;
            texstrip = GfxMain.Objects.powerups;
            // The spawn point is kept so every relaunch starts here.
            startpos = pos;
            NormalSize = new Vector2(1.5f);

            MultiPlayerID = MultiplayerMessages.MultiPlayerID;
        }

        //---------------------------------------------------------------------
        public bool FavourZappy
        {
            set
            {
                // Setting true starts a countdown of 3 to 5 relaunches; setting false does
                // nothing.
                if (value)
                    NextZap();
            }
        }

        //---------------------------------------------------------------------
        public bool Enabled
        {
            get
            {
                return enabled;
            }
            set
            {
                enabled = value;

                if (enabled)
                {
                    pos = startpos;
                    frame = Global.rnd.Next((int)PowerUp.Type.Count);

                    // While a Rotate power-up is active in live multiplayer, Rotate (frame 1) is
                    // excluded. Next(Count - 1) gives 0 to 5 and values from 1 up shift by one,
                    // giving 0, 2, 3, 4, 5 or 6.
                    if (MultiplayerService.liveMultiPlayer == true && frame == (int)PowerUp.Type.Rotate && MultiplayerService.activeRotatePowerup > 0)
                    {
                        frame = Global.rnd.Next((int)PowerUp.Type.Count-1);
                        if(frame>=1)
                            frame++;
                    }
                        

                    // Rolling Zappy while a countdown runs restarts the countdown.
                    if (frame == (int)PowerUp.Type.Zappy && zapcount > 0)
                        NextZap();

                    // Each relaunch counts down. At zero the type is forced to Zappy (6) and a new
                    // countdown starts, so with zapcount 3 the third relaunch is a Zappy.
                    if (zapcount > 0)
                    {
                        if (--zapcount == 0)
                        {
                            NextZap();
                            frame = 6;
                        }
                    }

                    // Launch speed is 0.1 in a random direction; sin on X and cos on Y make angle
                    // 0 point along positive Y.
                    double angle = Math.PI * 2.0 * (float)Global.rnd.NextDouble();
                    vector.X = (float)(0.1 * Math.Sin(angle));
                    vector.Y = (float)(0.1 * Math.Cos(angle));

                    if (MultiplayerService.liveMultiPlayer == true)
                    {
                        vector = MultiplayerMessages.MakeVectorHalfCompatible(vector, false);
                        // Stays hidden for 18 game frames after the launch is sent to other
                        // players.
                        delayMultiPlayerShow = levdata.gameFrame + 18;
                        MultiplayerMessages.SendLaunchPowerup(this);

                    }
                }
            }
        }

        public override void ApplyNetworkGameData(MultiplayerMessages.ReceivedMessage incomingMessage)
        {
            switch (incomingMessage.packetType)
            {
                case MultiplayerMessages.PacketTypes.PowerupPickedUp:
                    // Another player took it, so it vanishes here without awarding anything.
                    enabled = false;
                    break;
                case MultiplayerMessages.PacketTypes.LaunchPowerup:
                    enabled = true;

                    startpos = incomingMessage.position;
                    pos = startpos;
                    // The received vector is scaled to 0.3 of its value.
                    vector = incomingMessage.movementVector*0.3f;
                    delayMultiPlayerShow = incomingMessage.timeDelay;
                    frame = incomingMessage.whichPowerup;

                    break;
                case MultiplayerMessages.PacketTypes.GameObjectPosition:
                    // Only messages newer than the last applied one are used, so late or repeated
                    // position packets are ignored.
                    if (incomingMessage.messageID > receivedMessageID)
                    {
                        receivedMessageID = incomingMessage.messageID;

                        pos = incomingMessage.position;
                        Vector2 dif = pos - incomingMessage.position;

                        if(dif.X>-1f && dif.X<1f && dif.Y>-1f && dif.Y<1f)
                        {
                            pos.X = (pos.X + incomingMessage.position.X) * 0.5f;
                            pos.Y = (pos.Y + incomingMessage.position.Y) * 0.5f;
                        }
                        else
                        {
                            pos.X = incomingMessage.position.X;
                            pos.Y = incomingMessage.position.Y;
                        }
                        vector = incomingMessage.movementVector;
                    }
                    break;
                default:
                    break;
            }
        }

        //---------------------------------------------------------------------
        public override UpdateAction Update(Map map, GameObjects objects)
        {
            // Sets the shared rotate value to 900 on every update while a Rotate power-up is out,
            // which keeps relaunches here from picking Rotate.
            if(enabled && frame == 1 && MultiplayerService.liveMultiPlayer == true)
                MultiplayerService.activeRotatePowerup = 900;


            // During the show delay the power-up neither moves nor syncs; the delay clears once
            // gameFrame reaches it.
            if (delayMultiPlayerShow > 0)
            {
                if (levdata.gameFrame < delayMultiPlayerShow)
                    return UpdateAction.None;
                
                delayMultiPlayerShow = 0;

            }

            if (!enabled)
                return UpdateAction.None;

            

            Move(map, objects);

            if (MultiplayerService.liveMultiPlayer == true)
            {
                MultiplayerMessages.SendGameObjectPosition(this, 15);
            }

            return base.Update(map, objects);
        }

        //---------------------------------------------------------------------
        public override void Draw(RenderOpts render, Map map)
        {
            if (delayMultiPlayerShow > 0)
                return;

            if (enabled)
                base.Draw(render, map);
        }

        //---------------------------------------------------------------------
        public override HitAction PlayerHit()
        {
            // It cannot be collected while still hidden.
            if (delayMultiPlayerShow > 0)
                return HitAction.None;


            if (enabled)
            {
                // Disabled before returning, so a repeat hit returns None.
                enabled = false;
                
                if(MultiplayerService.liveMultiPlayer == true)
                    MultiplayerMessages.SendPowerupPickedUp(this);

                if (frame == 0)
                    return HitAction.Pup_GemBurst;
                if (frame == 1)
                    return HitAction.Pup_Rotate;
                if (frame == 2)
                    return HitAction.Pup_Vacuum;
                if (frame == 3)
                    return HitAction.Pup_MegaJump;
                if (frame == 4)
                    return HitAction.Pup_SuperJump;
                if (frame == 5)
                    return HitAction.Pup_Invuln;
                if (frame == 6)
                    return HitAction.Pup_Zappy;
            }
            return HitAction.None;
        }

        //---------------------------------------------------------------------
        public override bool Rotate(MapRotation rotate, bool start)
        {
            bool sent = base.Rotate(rotate, start);
            // Keeps the power-up upright however the map rotates.
            Up = Direction.Up;

            return sent;
        }

        //---------------------------------------------------------------------
        private void NextZap()
        {
            zapcount = 3 + Global.rnd.Next(3);
        }
    }
}
