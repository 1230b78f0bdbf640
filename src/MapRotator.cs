using System;
using Microsoft.Xna.Framework;

namespace Shuggy
{
    class MapRotator : Activated
    {
        #region TypeEnum
        // Type of rotation - when it is activated (by a player), when it is triggered
        // periodically, or when it is triggered when the player performs an action
        public enum Type
        {
            Activated,
            Automatic,
            ActionKey
        }
        #endregion

        #region Fields
        // Type of the level rotation
        Type type;

        // Top left and bottom right position of the level rotation region
        Vector2 tl;
        Vector2 br;

        // Whether rotation is clockwise or not
        bool clock;
        
        // Counter used if the Type is automatic
        int count;
        int maxcount;
        #endregion

        public override bool Popable
        {
            get { return false; }
        }

        public MapRotator(Type type, float tlx, float tly, float brx, float bry, 
                          bool clock, int maxcount, 
                          LevelData levdata)
            : base(levdata)
        {
            // Mark as unmovable, and take it out of the background
            ab |= Flags.Unmovable;
            // Clears BackGround so the object is not put on the background list.
            ab &= ~Flags.BackGround;

            this.type = type;

            tl.X = tlx;
            tl.Y = tly;
            br.X = brx;
            br.Y = bry;
            this.clock = clock;

            // Starting at maxcount, the first automatic rotation comes after maxcount updates.
            this.count = maxcount;
            this.maxcount = maxcount;
        }

        public override GameObject.UpdateAction Update(Map map, GameObjects objects)
        {
            // Counts down every update for all types. With maxcount N, count is 0 once every N + 1
            // updates; with N = 0 it is 0 every update.
            int i;

            // Do the count regardless of thing type
            if (count-- == 0)
                count = maxcount;

            // If activated type, watch for if the switch is active, then
            // check for players
            if (type == Type.Activated)
            {
                // Check for players within the bounds of the level rotation
                if (active)
                {
                    // Only one rotation at a time: a new one starts only when the list is empty.
                    if (objects.rotates.Count == 0)
                        StartRotate(objects);
                }
            }
            // Automatic timed rotation
            else if (type == Type.Automatic && count == 0)
            {
                StartRotate(objects);
            }
            // On the action key, first handle a rotation triggered over the
            // network, then check for local players pressing the action key
            // within the bounds
            else if (type == Type.ActionKey)
            {
                // A rotation triggered by a remote player arrives as a message,
                // with its sign giving the direction
                if (MultiplayerService.liveMultiPlayer && MultiplayerMessages.RotateTriggerReceived != 0)
                {
                    // A positive message value means clockwise; anything else means
                    // anti-clockwise.
                    clock = false;
                    if (MultiplayerMessages.RotateTriggerReceived > 0)
                    {
                        clock = true;
                    }
                    // Cleared before StartRotate, so the message is used once even if StartRotate
                    // refuses to start.
                    MultiplayerMessages.RotateTriggerReceived = 0;
                    StartRotate(objects);
                }

                for (i = 0; i < objects.players.Count; i++)
                {
                    Player play = objects.players[i];
                    // Each player is checked in turn, but rotates.Count keeps a second player from
                    // starting another rotation in the same update once one is added.
                    if (Input.GameKeyDown(play.PlayerNumber, Input.GameKey.Action, true) && PlayerCompletelyWithin(play) && objects.rotates.Count == 0 && play.CanRotate)
                    {
                        // Facing left turns the region anti-clockwise; any other facing turns it
                        // clockwise.
                        if (play.DirnFacing() == Direction.Left)
                        {
                            clock = false;
                        }
                        else
                        {
                            clock = true;
                        }

                        if (MultiplayerService.liveMultiPlayer)
                        {
                            // Sent before the local start, so the remote side is told even if
                            // StartRotate then refuses.
                            MultiplayerMessages.SendTriggerRotate(play, clock);
                        }

                        StartRotate(objects);
                    }
                }
            }
            
            return base.Update(map, objects);
        }

        // Check whether the player is completely within the rotate zone
        public bool PlayerCompletelyWithin(Player play)
        {
            return FltCmp.GE(play.TopLeft.X, tl.X) && FltCmp.LE(play.BottomRight.X, br.X) &&
                FltCmp.GE(play.TopLeft.Y, tl.Y) && FltCmp.LE(play.BottomRight.Y, br.Y);
        }

        // Check whether the player is completely outside the rotate zone
        public bool PlayerCompletelyOutside(Player play)
        {
            // Touching an edge counts as outside, so a player flush against the region does not
            // block rotation.
            return FltCmp.LE(play.BottomRight.X, tl.X) || FltCmp.GE(play.TopLeft.X, br.X) ||
                FltCmp.LE(play.BottomRight.Y, tl.Y) || FltCmp.GE(play.TopLeft.Y, br.Y);
        }

        // Initialise rotation data if allowed to do so
        public void StartRotate(GameObjects objects)
        {
            // Check all the players are completely within or outside the rotate zone
            for (int i = 0; i < objects.players.Count; i++)
            {
                // A player straddling the border would be split by the turn, so no rotation
                // starts.
                if (!(PlayerCompletelyWithin(objects.players[i]) || PlayerCompletelyOutside(objects.players[i])))
                    return;
            }

            // Done, so add to the objects rotation list
            objects.rotates.Add(new MapRotation(tl, br, clock));
        }


        /// <summary>
        /// Draws nothing; the rotator has no sprite.
        /// </summary>
        public override void Draw(RenderOpts render, Map map)
        {
        }
    }
}
