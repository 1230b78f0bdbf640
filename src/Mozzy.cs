/*
 * A flying enemy that drifts with a slowly changing random acceleration, faces and animates along
 * its travel, and kills the player on contact once fully appeared. Its sound is placed at its
 * centre each update. In live multiplayer only the host picks new directions during updates and
 * broadcasts them, and peers merge incoming state in ApplyNetworkGameData.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Shuggy
{
    class Mozzy : GameObject
    {
        Vector2 vectorChange = new Vector2();

        int fullframe = 0;

        const int FRAME_DELAY = 3;

        System.Random rnd;

        public Mozzy(LevelReader reader, LevelData levdata)
            : base(reader, levdata)
        {
            texstrip = GfxMain.Objects.mozzy;
            ab &= ~Flags.IgnoreMapPosition;
            ab |= Flags.BounceVector;
            rnd = ConsistentRandom();
            NewDirection();
            this.MultiPlayerID = MultiplayerMessages.MultiPlayerID;
            soundeffect = Global.soundman.PlaySound("mozzy");
            Global.soundman.SetDistance(soundeffect, null);
        }

        public override GameObject.UpdateAction Update(Map map, GameObjects objects)
        {
            Global.soundman.SetDistance(soundeffect, Centre);
            vector += vectorChange;
            // Clamping each axis to ±0.1 caps drift speed so small repeated changes cannot build
            // unbounded velocity.
            vector.X = MathHelper.Clamp(vector.X, -0.1f, 0.1f);
            vector.Y = MathHelper.Clamp(vector.Y, -0.1f, 0.1f);
            if (vector.X < 0)
                effects = SpriteEffects.FlipHorizontally;
            else
                effects = SpriteEffects.None;

            if (++fullframe == 12)
                fullframe = 0;

            // Frames run 0,1,2,1, each held three updates: fullframe 9 to 11 gives 3, which folds
            // back to 1.
            frame = fullframe / 3;
            if (frame == 3)
                frame = 1;

            bool setdir = false;
            // Offline, a new direction comes about once in thirty updates. Online, only the host
            // chooses, about one in three once its ticker has run down.
            if (!MultiplayerService.liveMultiPlayer)
            {
                if (rnd.Next(30) == 16)
                {
                    setdir = true;
                }
            }
            else if(MultiplayerService.AmITheHost() && this.UpdateMultiPlayerTicker < 1 && Global.rnd.Next(3) == 2)
                setdir = true;

            if (setdir)
                NewDirection();
            Move(map, objects);

            if (MultiplayerService.liveMultiPlayer)
                MultiplayerMessages.SendGameObjectPositionExtra(this, vectorChange, 10);

            return base.Update(map, objects);
        }

        public override GameObject.HitAction PlayerHit()
        {
            // While appear is below 1.0, contact does nothing.
            if (appear == 1.0f)
                return HitAction.Death;

            return HitAction.None;
        }

        void NewDirection()
        {
            // Each axis gets a change in [-0.005, 0.005), so reaching the 0.1 cap takes at least
            // 20 steady updates.
            vectorChange.X = (float)(rnd.NextDouble() - 0.5) * 0.01f;
            vectorChange.Y = (float)(rnd.NextDouble() - 0.5) * 0.01f;
            if (MultiplayerService.liveMultiPlayer)
            {
                vectorChange = MultiplayerMessages.MakeVectorHalfCompatible(vectorChange, false);
            }
        }
        public override void ApplyNetworkGameData(MultiplayerMessages.ReceivedMessage incomingMessage)
        {
            // Stale or repeated message IDs are dropped so late packets cannot pull it back.
            if (incomingMessage.messageID > this.receivedMessageID)
            {
                this.receivedMessageID = incomingMessage.messageID;
                Vector2 sod = pos - incomingMessage.position;
                // Gaps under one unit on both axes are averaged, e.g. local (10,10) and received
                // (10.5,9.6) give (10.25,9.8); larger gaps snap to the received position.
                if(sod.X > -1.0f && sod.X < 1.0f && sod.Y > -1.0f && sod.Y < 1.0f)
                {
                sod.X = (pos.X + incomingMessage.position.X)/2.0f;
                    sod.Y = (pos.Y + incomingMessage.position.Y) / 2.0f;
                    pos.X = sod.X;
                    pos.Y = sod.Y;

                }
                else
                {
                pos.X = incomingMessage.position.X;
                pos.Y = incomingMessage.position.Y;
                }
                vector = incomingMessage.movementVector;
                vectorChange = incomingMessage.movementVectorChange;
            }
        }
    }
}
