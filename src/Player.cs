namespace Shuggy {
    using System;
    using System.Collections.Generic;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using System.Diagnostics;

    class Player : GameCharacter {
        // Different frames for current character animation:
        protected const int IDLE_FRAME = 0;
        protected const int IDLE_FRAME_COUNT = 5;
        protected const int WALK_FRAME = 5;
        protected const int WALK_FRAME_COUNT = 8;
        protected const int BLINK_FRAME = 13;
        protected const int BLINK_FRAME_COUNT = 4;
        protected const int ZOMBIE_FRAME = 17;
        protected const int JUMP_FRAME = 25;
        protected const int FALL_FRAME = 26;       // Free fall, in the air from anything but a jump.
        protected const int TURN_FRAME = 27;       // Heel turn before wave animations change, 8 frames.
        protected const int TURN_FRAME_COUNT = 8;
        protected const int WAVE0_FRAME = 35;      // Normal wave animation.
        protected const int WAVE0_FRAME_COUNT = 16;
        protected const int WAVE1_FRAME = 51;      // The strange bouncing wave animation.
        protected const int WAVE1_FRAME_COUNT = 20;
        protected const int HITWALL_FRAME = 71;    // Hit a wall with 'jump' power up.
        protected const int HITWALL_FRAME_COUNT = 13;
        protected const int SWING_ABSEIL = 84;     // Start of 8 frames of hanging from top of player.
        protected const int SWING_PUSH = 92;       // Start of 3 frames going faster
        protected const int SWING_PULL = 96;       // Start of 3 frames going slower

        const float PLAYER_DECEL = 0.02f;
        const float PLAYER_ACCEL = 0.008f;
        const float PLAYER_MAX_SPEED = 0.35f;
        const float PLAYER_SIZE = 1.25f;
        const float PLAYER_JUMP = 0.25f;    // In 'normal' scale.
        const float PLAYER_GRAVITY = 0.01f;

        const float PLAYER_IMAGE = 4.0f;    // image is 4 times the size
        const float RENDER_OFFSET = 0.4f;   // render offset for why players 'left' doesn't match frame 'left'
        const float RENDER_OFFSET_DIFF = (0.6f - 0.4f);
        const int PUP_BLOB_COUNT = 128;     // Number of segments (triangle pairs)
        const int BATFORM_FADE = 64;        // Number of frames fade in/out at start/end of bat form.
        const float SWING_SLIDE = 0.1f;     // This is used for the edge gliding and jump angle.
        const float BAR_WIDTH = 6f;
        const float BAR_HEIGHT = 48f;       // 50 is too high, just off the screen.

        // Flags, one of...
        enum Flags {
            None = 0x0000,
            GoSmall = 0x0001,     // Grow player: this, or one after is a thing to do.
            GoBig = 0x0002,

            Teleport = 0x0004,  // Set this player on the teleport and put here.
            TeleportOut = 0x0008,  // Start teleport animation out.
            TeleportIn = 0x0010,  // Start teleport animation in.
            TeleportMain = 0x0020,  // Which teleport radius at when teleporting out.
            TeleportDual = 0x0040,  // Whether to create an additonal set of radius with secondary action.

            GoingLeft = 0x0080,   // Going left
            Active = 0x0100,   // Active player in game, false until game state has real counter.
            RopeBroken = 0x0200,   // Rope broken this frame
            RotateOn = 0x0400,  // Set when they can rotate into a new map position.
            KillEnemies = 0x0800,  // Whether can kill opponents.
            ShowAccruing = 0x1000,  // Show score accrue.
            BlockInput = 0x2000,  // Ignore input for this frame.
            Abseiling
                    = 0x4000,  // They're bouncing up/down the abseil wire.

            // Values created while in play.
            HasTeleported = 0x8000,
            UsedRope = 0x00010000,
        };

        static VertexBuffer powerupBuffer;
        static VertexBuffer teleportBuffer;
        static VertexPositionTexture[] teleportVertices;

        Flags flags = Flags.RotateOn;
        int playnum;

        BasicEffect effect;
        bool barup = true;
        List<PlayerSnapshot[]> echoes;

        Receiver receiver;
        Receiver receiverSec;
        Collectable carrying;
        MagicRope rope;
        Vacuum vacuum;
        bool prevaction;
        int[] poweredup = new int[7];               // countdown time for each powerup
        List<PowerUpIcon> powerupicons = new List<PowerUpIcon>();
        bool swinging;
        float swingspeed;
        Direction swinghit;

        float teleportWidth;
        float teleportAlpha;
        float teleportWave;
        float barpower;
        int wavedelay = 100;         // Start count for the long wave/peer/etc animation.
        int batformcount;
        public Vector2 NetworkFlyToPos;
        KeyRecording recording;
        KeyRecording playback;
        int scoredispdelay;
        int scoreaccrue;
        int score;
        bool idleup = true;
        int idlecount;
        bool waveout;
        int recordId;
        int abseilchange;

        VertexPositionNormalColor[] bar;
        VertexPositionNormalColor[] top;

        public Player(LevelReader reader, LevelData levdata) :
                base(reader, PLAYER_DECEL, PLAYER_ACCEL, PLAYER_MAX_SPEED, PLAYER_JUMP, PLAYER_GRAVITY, levdata) {
            this.startpos = this.pos;

            // A level-set scale keeps its matching size flag, so UpdateScale does not pull the
            // size back to 1.
            if (this.scale < 1.0f)
                flags |= Flags.GoSmall;

            if (this.scale > 1.0f)
                flags |= Flags.GoBig;

            if (levdata.timeslipping)
                echoes = new List<PlayerSnapshot[]>();   // Time echoes.

            effect = ModelHelp.CreateBasicEffect();
            effect.TextureEnabled = false;
            effect.VertexColorEnabled = true;
            effect.AmbientLightColor = new Vector3(1f, 1f, 1f);

            Init();
        }

        public Player(Vector2 pos, int playnum, LevelData levdata) :
                base(null, PLAYER_DECEL, PLAYER_ACCEL, PLAYER_MAX_SPEED, PLAYER_JUMP, PLAYER_GRAVITY, levdata) {
            this.pos = pos;
            this.playnum = playnum;
            // A player made at run time starts with 200 updates of invulnerability and cannot
            // rotate.
            poweredup[(int)PowerUp.Type.Invulnerable] = 200; // Initial invulnerable count down.

            this.flags &= ~Flags.RotateOn;

            Init();
        }

        /// <summary>
        /// Echo image constructor: half transparent, with its sprite strip taken from the snapshot
        /// after Init has set it from playnum.
        /// </summary>
        Player(PlayerSnapshot snap, LevelData levdata) :
                base(snap.flags, snap.turnAngle, levdata) {
            this.pos = snap.pos;
            this.frame = snap.frame;
            this.scale = snap.scale;
            this.alpha = 0.5f;

            Init();

            texstrip = snap.images;
        }

        void Init() {
            this.PlayerImage = playnum;
            NormalSize = new Vector2(PLAYER_SIZE);
            // On_Solid is cleared so the first update treats the player as in the air until Move
            // finds ground.
            charflags &= ~GameCharacter.Flags.On_Solid;  // seems to default to being on the ground!
            depth = 0.9f;
            RotateKeepUp = true;
            renderOffset = new Vector2((0.625f), PLAYER_SIZE);

            startOrigin = FindOrigin();
        }

        static Player() {
            float w = 128f;
            teleportVertices = new VertexPositionTexture[4];
            Vector3 tl = new Vector3(-1f * w, 0, 0);
            Vector3 bl = new Vector3(-1f * w, -w, 0);
            Vector3 tr = new Vector3(2f * w, 0, 0);
            Vector3 br = new Vector3(2f * w, -w, 0);
            teleportVertices[0] = new VertexPositionTexture(tl, new Vector2(-1, 0));
            teleportVertices[1] = new VertexPositionTexture(tr, new Vector2(2, 0));
            teleportVertices[2] = new VertexPositionTexture(bl, new Vector2(-1, 1));
            teleportVertices[3] = new VertexPositionTexture(br, new Vector2(2, 1));
            teleportBuffer = new VertexBuffer(Global.graphics.GraphicsDevice, typeof(VertexPositionTexture), 4, BufferUsage.WriteOnly);

            // Create a set of points using PUP_BLOB_COUNT (which has to be even for triangle strip to work).
            // z coord is the angle, the x coord is the height.
            Debug.Assert(PUP_BLOB_COUNT % 2 == 0);
            VertexPositionColor[] pupPoints = new VertexPositionColor[PUP_BLOB_COUNT];
            const float STEP = (float)(Math.PI / PUP_BLOB_COUNT);
            for (int i = 0; i < PUP_BLOB_COUNT; i++) {
                float angle = STEP * i;

                if ((i & 1) == 1)           // Odd, start below and step back up.
                    angle = -(angle + STEP);

                Vector3 pos = new Vector3(BAR_HEIGHT * (float)Math.Sin(angle), 0, angle);
                pupPoints[i] = new VertexPositionColor(pos, Color.White);
            }
            powerupBuffer = new VertexBuffer(Global.graphics.GraphicsDevice, typeof(VertexPositionColor), PUP_BLOB_COUNT,
                BufferUsage.WriteOnly);
            powerupBuffer.SetData<VertexPositionColor>(pupPoints);
        }

        /// <summary>
        /// While Power_Jump is set, the ZOMBIE_FRAME..JUMP_FRAME-1 frames (8 frames) loop. Progress
        /// is distance divided by scale, so a half-size player steps frames twice as fast for the
        /// same distance.
        /// </summary>
        protected override void UpdateFrame(float distance) {
            if ((charflags & GameCharacter.Flags.Power_Jump) != 0) {
                if (frame < ZOMBIE_FRAME || frame >= JUMP_FRAME) {
                    frame = ZOMBIE_FRAME;
                    frameChange = 0;
                    return;
                }
                frameChange += (1.0f / scale) * distance;
                while (frameChange > 1.0f) {
                    if (++frame == JUMP_FRAME)
                        frame = ZOMBIE_FRAME;
                    frameChange -= 1.0f;
                }
                return;
            }

            // In the air the frame depends only on the vertical direction: negative Y (rising)
            // shows the jump frame, anything else the fall frame.
            if ((charflags & GameCharacter.Flags.On_Solid) == 0) {
                if (this.vector.Y < 0)
                    frame = JUMP_FRAME;
                else
                    frame = FALL_FRAME;
                return;
            }

            // Short turn anim turns into idle anim.
            if (frame >= TURN_FRAME && frame < WAVE0_FRAME) {
                if (++this.idlecount == 3) {
                    this.idlecount = 0;
                    if (++frame == WAVE0_FRAME)
                        frame = IDLE_FRAME;
                }
                return;
            }

            // If moving, then switch to walking animation.
            if (FltCmp.NE(this.vector.X, 0f)) {
                if (frame < WALK_FRAME || frame >= BLINK_FRAME) {
                    frame = WALK_FRAME;
                    frameChange = 0;
                    return;
                }
                frameChange += (1.0f / scale) * distance;
                while (frameChange > 1.0f) {
                    if (++frame == BLINK_FRAME)
                        frame = WALK_FRAME;
                    frameChange -= 1.0f;
                }
                return;
            }

            // Blink runs up to ZOMBIE_FRAME - 1, restarts at ZOMBIE_FRAME - 2 and then runs back
            // down. Reaching BLINK_FRAME on the way down ends it at the idle frame.
            if (frame >= BLINK_FRAME && frame < ZOMBIE_FRAME) {
                if (this.idlecount++ == 2) {
                    this.idlecount = 0;
                    if (idleup) {
                        if (++frame == ZOMBIE_FRAME) {
                            frame = ZOMBIE_FRAME - 2;   // Step one toward the end (also where the "idle" bounce goes).
                            idleup = false;
                        }
                    } else {
                        if (frame-- == BLINK_FRAME)
                            frame = IDLE_FRAME;       // Back to the idle/wait animation.
                    }
                }
                return;
            }

            // Long wave anims.
            if (frame >= WAVE0_FRAME && frame < WAVE1_FRAME) {
                if (this.idlecount++ == 1) {
                    this.idlecount = 0;
                    if (this.waveout) {
                        if (frame-- == WAVE0_FRAME)
                            frame = IDLE_FRAME;       // Back to idle/wait animation.
                        return;
                    }
                    if (this.idleup) {
                        if (++frame == WAVE1_FRAME) {
                            frame = WAVE1_FRAME - 2;  // Step one toward the end (also where the "idle" bounce goes).
                            this.idleup = false;
                        }
                    } else {
                        if (frame-- == WAVE0_FRAME + 9) {   // Part way into this animation.
                            this.idleup = true;
                            if (Global.rnd.Next(2) == 1) {
                                waveout = true;
                                return;
                            }
                        }
                    }
                }
                return;
            }

            // Frames of other wave anim
            if (frame >= WAVE1_FRAME && frame < HITWALL_FRAME) {
                if (this.idlecount++ == 2) {
                    this.idlecount = 0;
                    // This anim is a one out thing; always ends at idle/wait anim.
                    if (++frame == HITWALL_FRAME)
                        frame = IDLE_FRAME;
                }
                return;
            }

            // Short idle/wait animation.
            if (frame >= IDLE_FRAME && frame < WALK_FRAME) {
                if (this.idlecount++ == 3) {
                    this.idlecount = 0;
                    if (idleup) {
                        if (++frame == WALK_FRAME) {
                            frame = IDLE_FRAME + 3;
                            idleup = false;
                        }
                    } else {
                        if (frame-- == IDLE_FRAME) {
                            frame = IDLE_FRAME + 1;
                            idleup = true;
                        }
                    }

                    // RND to go into a blink
                    if (Global.rnd.Next(WAVE0_FRAME_COUNT) == 0) {
                        frame = BLINK_FRAME;
                        idleup = true;
                        return;
                    }

                    // Add an RND long wave animation after a bit.  If not, then maybe the other one.
                    if (wavedelay-- < 0) {
                        if (Global.rnd.Next(100) == 0) {
                            frame = WAVE0_FRAME;
                            idleup = true;
                            this.waveout = false;
                            return;
                        }

                        if (Global.rnd.Next(100) == 0) {
                            frame = WAVE1_FRAME;
                            idleup = true;
                            return;
                        }
                    }
                }
                return;
            }

            // Any frame outside the known ranges resets to idle and restarts the wave delay.
            // idlecount is set to IDLE_FRAME, which is 0.
            frame = IDLE_FRAME;
            wavedelay = 100;
            idleup = true;
            idlecount = IDLE_FRAME;
        }
        /// <summary>
        /// Loose the current rope attached to the player ie when rope breaks.
        /// </summary>
        public MagicRope LoseRope(bool force) {
            // The rope is only returned, and cleared, when it is broken or force is set. Clearing
            // it restores Heavy and stops the pull sound.
            MagicRope ropeend = rope;

            // Testing and then calling this loses all the time.
            if (!force && (flags & Flags.RopeBroken) == 0)
                return null;
            // And only plays sound if now really lost.
            if ((flags & Flags.RopeBroken) != 0)
                Global.soundman.PlaySound("Rope_Burst");

            if (soundeffect != null)
                soundeffect.Stop(true);

            flags &= ~(Player.Flags.RopeBroken);
            rope = null;
            swinging = false;
            ab |= GameObject.Flags.Heavy;

            return ropeend;
        }
        /// <summary>
        /// Breaks the rope next update.
        /// </summary>
        public void BreakRope() {
            flags |= Flags.RopeBroken;
        }
        /// <summary>
        /// Whether one of the points specified is crossed by the rope. And if so,
        /// which end of the point list.
        /// </summary>
        public MagicRope.WrapType CheckRopeWrap(Vector2[] pts) {
            if (rope == null)
                return MagicRope.WrapType.None;

            return rope.CheckWrap(pts);
        }
        /// <summary>
        /// Returns the length of any player attached magic rope.
        /// </summary>
        public float RopeLength() {
            if (rope == null)
                return 0f;

            return rope.RopeLength();
        }
        /// <summary>
        /// Initialise fly back animation.
        /// </summary>
        public void FlyToPos(Vector2 pos) {
            poweredup[(int)PowerUp.Type.Invulnerable] = 200;
            FinishPowerUp(PowerUp.Type.Vacuum, true);
            FinishPowerUp(PowerUp.Type.MegaJump, true);
            FinishPowerUp(PowerUp.Type.SuperJump, true);
            FinishPowerUp(PowerUp.Type.Rotate, true);
            powerupicons.Clear();

            this.pos = pos;
            this.vector = Vector2.Zero;
            this.alpha = 0;
            batformcount = Bat.FlyToFrames + 40;
        }
        /// <summary>
        /// Lose one of the gold coins - if only 10 left, return the last one to lose.
        /// </summary>
        public int LosePoints() {
            if (this.score < 100) {
                int lost = this.score / 10;
                this.score = 0;
                return lost;
            }

            this.score -= 100;
            return 10;
        }
        /// <summary>
        /// Boosts the player upwards irrespective of gravity. Used for vampire kill.
        /// </summary>
        public void BoostAway() {
            // The current vertical move is undone first, so the boost starts from this position
            // rather than one step further along.
            pos.Y -= vector.Y;
            vector.Y = -0.8f;
        }
        /// <summary>
        /// Return what should be done to this object following the update ie remove etc.
        /// Mostly, this is about being hit by this player, or not.
        /// </summary>
        public override GameObject.UpdateAction Update(Map map, GameObjects objects) {
            Movement move = Movement.None;
            bool update = true;      // False when got absolute position from network.

            if (MultiplayerService.liveMultiPlayer) {
                update = MultiplayerMessages.PickupPlayerInfo(this, out bool death);
                
                if(!update && death) {
                    return UpdateAction.NetworkDeathMessageReceived;
                }
            }

            // Add one echo snapshot to the end second game frame.
            if (levdata.gameFrame == 0 && levdata.timeslipping)
                echoes.Add(new PlayerSnapshot[Global.TIMESLIP_LENGTH]);

            // If already MAX echoes, then suicide.
            if (echoes != null && echoes.Count == Global.TIMESLIP_MAX && levdata.gameFrame == Global.TIMESLIP_LENGTH-1)
                return UpdateAction.Death;

            if (vacuum != null)
                UpdateVacuum(objects);

            // While batformcount is above BATFORM_FADE, the update stops here. Over the last 64
            // counts alpha ramps from 0 to 1; a count of 32 gives alpha 0.5.
            if (batformcount > 0) {                // Flying to bat form animation.
                batformcount--;
                if (batformcount > BATFORM_FADE)    // In final 'fade in' state, else just waiting for animation finish.
                    return UpdateAction.None;

                alpha = (BATFORM_FADE - batformcount) * (1f / BATFORM_FADE);
            }

            // Do hit object checks before moving, so that ordering isn't unimportant.
            if (update) {
                var act = CheckObjects(map, objects);
                if (act != 0)
                    return act;
            }

            // While floating, the upward speed grows by 0.02 per update up to a cap of 0.2.
            if (map.AmIFloating(pos, Size)) {
                vector.Y -= PLAYER_DECEL;
                if (vector.Y < -0.2f)
                    vector.Y = -0.2f;
            }

            UpdateScale(map);
            UpdateTeleport();
            UpdatePowerUp();

            if (scoredispdelay > 0) {
                if (--scoredispdelay == 0) {
                    Vector2 pos = TopCentre - new Vector2(0f, 1f);
                    string value = scoreaccrue.ToString();
                    var fx = new GlowBlobText(TextEffectBase.Type.OnMap, pos, value, 3f, 0.05f, levdata);
                    fx.Create(GlowBlobText.TextColorType.Specified, 84f, 0.04f);
                    fx.Start(WAVE1_FRAME_COUNT);
                    objects.all.Add(fx);
                    scoreaccrue = 0;
                }
            }

            // Need to deal with different power move controls first.
            if ((charflags & GameCharacter.Flags.Power_Jump) != 0) {
                // One button pogo stick
                if ((flags & Flags.GoingLeft) != 0)
                    move |= Movement.Left;
                else
                    move |= Movement.Right;

                // Bar that goes acros and fills vertically.  The space bar 
                // controls jump power.  When letting go, that's the jump.
                if (update) {
                    // Simple increase of power while the space key is down.
                    if (Input.GameKeyUp(playnum, Input.GameKey.Jump) && barpower > 0f) {
                        if (barpower > 0.05f) {
                            jumpspeed = barpower * 0.5f;

                            move |= Movement.Jump;
                        }
                        barpower = 0f;
                    }

                    // While jump is held, the bar sweeps between 0 and 1 in steps of 0.02, about
                    // 50 updates each way, and reverses at each end.
                    if (Input.GameKeyDown(playnum, Input.GameKey.Jump)) {
                        if (barup) {
                            if ((barpower += PLAYER_DECEL) >= 1f)
                                barup = false;
                        } else {
                            if ((barpower -= PLAYER_DECEL) <= 0f)
                                barup = true;
                        }
                    }
                }
            } else if ((flags & Flags.Active) != 0) {
                if (update && (flags & Flags.BlockInput) == 0) {
                    bool left = Input.GameKeyDown(playnum, Input.GameKey.Left);
                    bool right = Input.GameKeyDown(playnum, Input.GameKey.Right);
                    bool up = Input.GameKeyDown(playnum, Input.GameKey.Up);
                    bool down = Input.GameKeyDown(playnum, Input.GameKey.Down);

                    // Keys are mapped through the current Up direction, so the controls follow the
                    // rotated map. For example, with Up = Left, pressing left means up for the
                    // character.
                    if (left && Up == Direction.Left || right && Up == Direction.Right ||
                        up && Up == Direction.Up || down && Up == Direction.Down) {
                        move |= Movement.Up;
                    }
                    if (left && Up == Direction.Right || right && Up == Direction.Left ||
                        up && Up == Direction.Down || down && Up == Direction.Up) {
                        move |= Movement.Down;
                    }
                    if (left && Up == Direction.Up || right && Up == Direction.Down ||
                        up && Up == Direction.Right || down && Up == Direction.Left) {
                        move |= Movement.Left;
                    }
                    if (left && Up == Direction.Down || right && Up == Direction.Up ||
                        up && Up == Direction.Left || down && Up == Direction.Right) {
                        move |= Movement.Right;
                    }
                    if (Input.GameKeyDown(playnum, Input.GameKey.Jump))
                        move |= Movement.Jump;
                    if (Input.GameKeyDown(playnum, Input.GameKey.ActionPrimary))
                        move |= Movement.ActionPrimary;
                    if (Input.GameKeyDown(playnum, Input.GameKey.ActionSecondary))
                        move |= Movement.ActionSecondary;

                    // A playback recording replaces all live input for this update.
                    if (playback != null)
                        move = playback.GetNext();
                }
            }

            // The turn anim for movement starts when the facing direction changes.
            if (!UpdateRope(map, objects, move)) {
                Vector2 startPos = pos;
                bool wasleft = (charflags & GameCharacter.Flags.Face_Left) != 0;
                Move(map, objects, move);
                bool isleft = (charflags & GameCharacter.Flags.Face_Left) != 0;

                // A facing change starts the turn animation, unless a turn is already playing, so
                // that one is not restarted.
                if ((wasleft && !isleft) || (!wasleft && isleft))    // New facing direction, new animation unless already mid-way thru.
                    if (frame < TURN_FRAME || frame >= WAVE0_FRAME) {
                        frame = TURN_FRAME;
                        idlecount = 0;
                    }

                // In power-jump mode an update with no X progress counts as hitting a wall, and
                // the direction is reversed.
                if ((charflags & GameCharacter.Flags.Power_Jump) != 0 && FltCmp.EQ(startPos.X, pos.X))
                    flags ^= Flags.GoingLeft;       // Bounce off wall.
            }

            // This is some current vector (eg gravity).
            if (FltCmp.GT(vector.Y, PLAYER_DECEL))
                barpower = 0f;                  // If you've dropped then reset power.

            // If carrying something, then update position of it.  It's always below the player in the same x pos.
            if (carrying != null) {
                // The carry point is local (0.5, -0.4), turned into world space by GetLocalPos so
                // it follows the rotation.
                Vector2 trans = new Vector2(0.5f, -0.4f);
                trans = GetLocalPos(trans);
                carrying.Carry(map, objects, pos + trans, this);
            }
            // Hit button (only once).
            if (update && (move & Movement.ActionPrimary) != 0 && !prevaction)
                UpdateHitAction(map, objects);

            prevaction = (move & Movement.ActionPrimary) != 0;

            // If has a rope stub, then update it.
            if (rope != null) {
                float oldLen = rope.RopeLength();

                // SetEndPos returning true marks the rope broken; it is only dropped later, when
                // LoseRope is called.
                if (rope.SetEndPos(map, Centre))
                    flags |= Flags.RopeBroken;

                // The pulling sound plays only while the rope length changes by more than 0.08 in
                // one update.
                if (soundeffect != null) {
                    if (Math.Abs(rope.RopeLength() - oldLen) > 0.08f)
                        soundeffect.Resume();
                    else
                        soundeffect.Pause();
                }
            }

            // Update sound tracker - setting listener pos.
            if ((flags & Flags.Active) != 0)
                Global.soundman.SetEarPos(playnum, Centre);

            // Input blocking only lasts for one frame.
            flags &= ~(Flags.BlockInput);

            if (MultiplayerService.liveMultiPlayer)
                MultiplayerMessages.SendPlayerInfo(this);

            return base.Update(map, objects);
        }

        UpdateAction CheckObjects(Map map, GameObjects objects) {
            // Check for hit on blocks, pickups or logoff's.
            for (int i = 0; i < objects.all.Count; i++) {
                GameObject ob = objects.all[i];

                // The object's PlayerHit decides the response. Several flags can be combined and
                // are applied in this order.
                if (ob != this && Hit(ob)) {
                    // Act depending on HitAction return flags.
                    GameObject.HitAction act = ob.PlayerHit();
                    if ((act & GameObject.HitAction.Remove) != 0)
                        objects.all.RemoveAt(i);

                    // Death is not applied for an object that was already bitten by a Zappy
                    // player.
                    if ((act & GameObject.HitAction.Death) != 0 && !ob.ShuggyBites)
                        if (ShugDeath(ob) == UpdateAction.Death)
                            return UpdateAction.Death;

                    // Shrink and Grow cancel each other out: a big player who shrinks returns to
                    // normal size and does not become small.
                    if ((act & GameObject.HitAction.Shrink) != 0) {
                        if ((flags & Flags.GoBig) != 0)
                            flags &= ~Flags.GoBig;
                        else
                            flags |= Flags.GoSmall;
                    }
                    if ((act & GameObject.HitAction.Grow) != 0) {
                        if ((flags & Flags.GoSmall) != 0)
                            flags &= ~Flags.GoSmall;
                        else
                            flags |= Flags.GoBig;
                    }
                    if ((act & GameObject.HitAction.Score) != 0)
                        AddScore(10);
                    if ((act & GameObject.HitAction.Pup_GemBurst) != 0) {
                        objects.all.Add(new GemBurst(this, GemBurst.Type.BigBurst, levdata));

                        // send the gem burst message to other players on the network.
                        if(MultiplayerService.liveMultiPlayer) {
                            MultiplayerMessages.SendLaunchGemBurst(12, objects, TopCentre, levdata);
                        } else {
                            // In single player we go our own way with a bunch of gems.
                            for(int bgem = 0; bgem < 12; bgem++)
                                objects.all.Add(new Gem(TopCentre, Direction.Up, true, levdata));
                        }
                    }
                    if ((act & GameObject.HitAction.Pup_Vacuum) != 0) {
                        if (vacuum == null)
                            vacuum = new Vacuum(Centre);
                        else
                            vacuum.NoFinish();
                        poweredup[(int)PowerUp.Type.Vacuum] += 500;
                        powerupicons.Add(new PowerUpIcon(PowerUp.Type.Vacuum));
                    }
                    if ((act & GameObject.HitAction.Pup_SuperJump) != 0) {
                        charflags |= GameCharacter.Flags.Super_Jump;
                        poweredup[(int)PowerUp.Type.SuperJump] += 1500;
                        powerupicons.Add(new PowerUpIcon(PowerUp.Type.SuperJump));
                    }
                    if ((act & GameObject.HitAction.Pup_MegaJump) != 0) {
                        charflags |= GameCharacter.Flags.Mega_Jump;
                        poweredup[(int)PowerUp.Type.MegaJump] += 1500;
                        powerupicons.Add(new PowerUpIcon(PowerUp.Type.MegaJump));
                    }
                    // Get longer invulnerable time than the start 200.
                    if ((act & GameObject.HitAction.Pup_Invuln) != 0) {
                        poweredup[(int)PowerUp.Type.Invulnerable] += 1000;
                        powerupicons.Add(new PowerUpIcon(PowerUp.Type.Invulnerable));
                    }
                    if ((act & GameObject.HitAction.Pup_Rotate) != 0) {
                        flags |= Flags.RotateOn;
                        poweredup[(int)PowerUp.Type.Rotate] += 800;
                        powerupicons.Add(new PowerUpIcon(PowerUp.Type.Rotate));
                    }
                    if ((act & GameObject.HitAction.Pup_Zappy) != 0) {
                        poweredup[(int)PowerUp.Type.Zappy] += 500;
                        powerupicons.Add(new PowerUpIcon(PowerUp.Type.Zappy));
                    }
                }
            }

            // Time slip blobs.
            if (echoes != null) {
                // The last echo is the one being recorded now, so it is left out of the collision
                // check.
                for (int i = 0; i < echoes.Count - 1; i++) {
                    if (Hit(echoes[i][levdata.gameFrame].pos, Size))
                        if (ShugDeath(null) == UpdateAction.Death)
                            return UpdateAction.Death;
                }
            }

            // Fell off level etc.
            if (map.AmIDead(pos, Size))
                if (ShugDeath(null) == UpdateAction.Death)
                    return UpdateAction.Death;

            return UpdateAction.None;
        }

        /// <summary>
        /// Packs the animation frame, character flags and active power ups into one value for sending
        /// to the other players of a network game.
        /// </summary>
        public uint CombinedFrameAndFlags() {
            // Network packing: bits 24-31 hold the frame, bits 16-23 the low byte of charflags,
            // bit 0 the facing and bits 1-6 one bit per running power up, so bits 8-15 stay zero.
            // For example, frame 27 facing left with only Vacuum running gives (27 << 24) +
            // charflags << 16 + 1 + 2. The bit order must match ApplyNetworkedGameData, and frame
            // and charflags must each fit in 8 bits or they spill into the bits above.
            uint result = (uint)frame << 24;
            result += (uint)charflags << 16;                  // Bits 16->23 are the character flags
            if ((flags & Flags.GoingLeft) != 0)
                result += 1;                                  // Bit 0 is the facing direction of moving Shuggy
            if(this.poweredup[(int)PowerUp.Type.Vacuum] > 0)
                result += 2;
            if (this.poweredup[(int)PowerUp.Type.SuperJump] > 0)
                result += 4;
            if (this.poweredup[(int)PowerUp.Type.MegaJump] > 0)
                result += 8;
            if (this.poweredup[(int)PowerUp.Type.Invulnerable] > 0)
                result += 16;
            if (this.poweredup[(int)PowerUp.Type.Rotate] > 0)
                result += 32;
            if (this.poweredup[(int)PowerUp.Type.Zappy] > 0)
                result += 64;
            return result;
        }

        public void ApplyNetworkedGameData(MultiplayerMessages.PlayerPosition NewPlayerData) {
            // Only half of the X correction is applied to the position and the other half goes
            // into the velocity. Old X 10 and received X 12 give pos 11, posdiff (12 - 11) / 2 =
            // 0.5 added to vector.X, which is then clamped to ±0.35. Y and the vector are taken as
            // received.
            pos.X = (pos.X + NewPlayerData.Position.X) / 2.0f;        // Average with old position
            pos.Y = NewPlayerData.Position.Y;
            vector = NewPlayerData.MovementVector;

            float posdiff = NewPlayerData.Position.X - pos.X;
            posdiff /= 2.0f;
            vector.X += posdiff;

            if (vector.X > PLAYER_MAX_SPEED)
                vector.X = PLAYER_MAX_SPEED;
            if (vector.X < -PLAYER_MAX_SPEED)
                vector.X = -PLAYER_MAX_SPEED;

            // Unpacks the value built by CombinedFrameAndFlags; the shifts and masks must stay in
            // step with it.
            frame = (int)(NewPlayerData.FrameAndFlags >> 24);
            charflags = (GameCharacter.Flags)((NewPlayerData.FrameAndFlags >> 16) & 0xFF);
            uint powerflags = NewPlayerData.FrameAndFlags & 0xFF;
 
            // GoingLeft is toggled only when the received bit differs, so the flag ends up equal
            // to bit 0.
            if((flags & Flags.GoingLeft) != 0) {
                if((powerflags & 1) == 0)
                    flags ^= Flags.GoingLeft;
            } else {
                if((powerflags & 1) != 0)
                    flags ^= Flags.GoingLeft;
            }
            if((powerflags & 2) != 0) {
                if(vacuum == null)
                    vacuum = new Vacuum(Centre);
                else
                    vacuum.NoFinish();
                // An icon is added only when the timer was zero, so a repeated message does not
                // stack icons. The timer is reset to full on every message, so it does not run
                // down while the other side keeps reporting the power up.
                if (poweredup[(int)PowerUp.Type.Vacuum] == 0)
                    powerupicons.Add(new PowerUpIcon(PowerUp.Type.Vacuum));
                poweredup[(int)PowerUp.Type.Vacuum] = 500;
            } else {
                if (vacuum != null)
                    vacuum.Finish();
                poweredup[(int)PowerUp.Type.Vacuum] = 0;
            }
            if((powerflags & 4) != 0) {
                if (poweredup[(int)PowerUp.Type.SuperJump] == 0)
                    powerupicons.Add(new PowerUpIcon(PowerUp.Type.SuperJump));
                poweredup[(int)PowerUp.Type.SuperJump] = 1500;
            } else
                poweredup[(int)PowerUp.Type.SuperJump] = 0;
            if((powerflags & 8) != 0) {
                if (poweredup[(int)PowerUp.Type.MegaJump] == 0)
                    powerupicons.Add(new PowerUpIcon(PowerUp.Type.MegaJump));
                poweredup[(int)PowerUp.Type.MegaJump] = 1500;
            } else
                poweredup[(int)PowerUp.Type.MegaJump] = 0;
            if((powerflags & 16) != 0) {
                if (poweredup[(int)PowerUp.Type.Invulnerable] == 0)
                    powerupicons.Add(new PowerUpIcon(PowerUp.Type.Invulnerable));
                poweredup[(int)PowerUp.Type.Invulnerable] = 1000;
            } else
                poweredup[(int)PowerUp.Type.Invulnerable] = 0;
            if((powerflags & 32) != 0) {
                flags |= Flags.RotateOn;
                if (poweredup[(int)PowerUp.Type.Rotate] == 0)
                    powerupicons.Add(new PowerUpIcon(PowerUp.Type.Rotate));
                poweredup[(int)PowerUp.Type.Rotate] = 800;
            } else {
                flags &= ~Flags.RotateOn;
                poweredup[(int)PowerUp.Type.Rotate] = 0;
            }
            if((powerflags & 64) != 0) {
                if (poweredup[(int)PowerUp.Type.Zappy] == 0)
                    powerupicons.Add(new PowerUpIcon(PowerUp.Type.Zappy));
                poweredup[(int)PowerUp.Type.Zappy] = 500;
            } else
                poweredup[(int)PowerUp.Type.Zappy] = 0;
        }

        void UpdateDebug(Map map, GameObjects objects) {
            if (recording != null)
                recording.Save("record" + recordId); // Save current, in case enequal lengths.

            // Start new record by pressing F1.
            if (Input.KeyUp(Keys.F1, true)) {
                if (recording == null)
                    recording = new KeyRecording(null);
                else {
                    recordId++;
                    recording = null;
                }
            }

            if (recording != null)
                recording.Snap();
        }

        /// <summary>
        /// A swing starts on a fresh press of the primary action, or when the rope length passes
        /// 500. On the ground with the hook below the centre, walking toward the hook side seeds
        /// the swing at -2.2 times the walk speed; otherwise swing speed is 0.
        /// </summary>
        bool UpdateRope(Map map, GameObjects objects, Movement movement) {
            // Will be a problem in multiplayer with keydown - rope of one player is not visible to another.
            if (rope != null && !swinging) { // Not already swinging anyway.
                bool primdown = (movement & Movement.ActionPrimary) != 0;
                if ((primdown && !prevaction) || rope.RopeLength() > 500) {
                    // If on the ground and started from below, then swing back and forth else use current vector.
                    if ((charflags & GameCharacter.Flags.On_Solid) != 0) {
                        if (rope.LastHookPoint().Y > Centre.Y) {
                            if (rope.LastHookPoint().X < Centre.X && vector.X < 0)
                                swingspeed = -(this.vector.X * 2.2f);
                            else if (rope.LastHookPoint().X > Centre.X && vector.X > 0)
                                swingspeed = -(this.vector.X * 2.2f);
                            else swingspeed = 0;
                        }
                    } else
                        swingspeed = rope.CalcSwingVector(vector);

                    frame = SWING_PUSH;
                    // Heavy is cleared while swinging, and set again when the swing or rope ends.
                    ab &= ~GameObject.Flags.Heavy;

                    flags &= ~Flags.Abseiling;
                    swinging = true;
                }
            }

            if (swinging) {
                UpdateSwing(map, objects, movement);
                return true;
            }
            return false;
        }

        void UpdateVacuum(GameObjects objects) {
            vacuum.Pos = Centre;
            for (int i = 0; i < objects.all.Count; i++) {
                GameObject ob = objects.all[i];
                ob.Vacuum(vacuum.Pos, vacuum.Strength());
            }
            // Vacuum.Update returning true ends the vacuum, and the object is dropped.
            if (vacuum.Update())
                vacuum = null;
        }

        void UpdateSwing(Map map, GameObjects objects, Movement movement) {
            Direction move = Direction.None;
            bool arc = (rope.LastHookPoint().Y > Centre.Y);

            if ((movement & Movement.Up) != 0)
                move |= Direction.Up;
            if ((movement & Movement.Down) != 0)
                move |= Direction.Down;
            if ((movement & Movement.Left) != 0)
                move |= Direction.Left;
            if ((movement & Movement.Right) != 0)
                move |= Direction.Right;


            // Need to let them wall push (ie?) A/D and sliding off a corner.  Only if 'on the ground'
            if (swinghit == Direction.Left || swinghit == Direction.Right || swinghit == Direction.Down) {
                float slide = 0f;
                if ((move & Direction.Up) != 0 || (move & Direction.Down) != 0)
                    slide = SWING_SLIDE;

                // jump slide - only if not moving vertical anyway.
                if ((movement & Movement.Jump) != 0)
                    slide = 0.4f;

                if (slide != 0) {
                    if ((swinghit & Direction.Down) != 0) {
                        if (rope.LastHookPoint().X < Centre.X)
                            swingspeed = slide;
                        else
                            swingspeed = -slide;
                    } else {
                        // When the hook is below, the swing direction is mirrored, so the slide
                        // sign flips.
                        if (arc)
                            slide = -slide; // As the swing flips, the slide/add is reversed
                        if ((swinghit & Direction.Right) != 0)
                            swingspeed = -slide; // In left side swing, right wall, then +ve to let go
                        else
                            swingspeed = slide;
                    }
                }
            }

            float oldspeed = this.swingspeed;

            Vector2 prevPos = pos;
            // SwingRound works on the centre and may change swingspeed. The difference from the
            // old position becomes the vector that Move uses.
            Vector2 newpos = rope.SwingRound(Centre, move, ref swingspeed) - Size / 2.0f;
            vector = newpos - pos;

            // Don't update frame anim until abseil down is complete.
            if ((flags & Flags.Abseiling) == 0) {
                // Facing changes only above a speed of 0.04, so the sprite does not flicker near
                // the top of the arc.
                if (Math.Abs(swingspeed) > 0.04f) {
                    if (swingspeed > 0)
                        charflags &= ~GameCharacter.Flags.Face_Left;
                    else
                        charflags |= GameCharacter.Flags.Face_Left;
                }

                // Select frame from animation using swing speed.
                // Scale frame distribution over speed.
                int sframe = (int)(Math.Abs(swingspeed) * 10f);
                if (sframe >= 4)
                    sframe = 3;
                if (swingspeed > oldspeed)
                    frame = SWING_PUSH + sframe;
                else
                    frame = (99 - sframe);

                if (arc) {                      // Use magic hanging animation.
                    flags |= Flags.Abseiling;
                    frame = SWING_ABSEIL;
                }
            } else {
                // Abseiling ends when the hook moves to the side the player faces.
                if (!arc) {                     // Check if pointless unless flip around beyond a vertex.
                    if ((charflags & GameCharacter.Flags.Face_Left) != 0 && rope.LastHookPoint().X > Centre.X)
                        flags &= ~Flags.Abseiling;
                    if ((charflags & GameCharacter.Flags.Face_Left) == 0 && rope.LastHookPoint().X < Centre.X)
                        flags &= ~Flags.Abseiling;
                }

                // Each abseil frame step is held for 7 updates. Up steps forward and down steps
                // back through the 8 SWING_ABSEIL frames, wrapping at both ends.
                if (abseilchange > 0)
                    abseilchange--;
                else {  // Anim changed at new arc, idle with control keys.
                    if ((move & Direction.Up) != 0) {
                        abseilchange = 6;
                        if (frame++ == SWING_ABSEIL + 7)
                            frame = SWING_ABSEIL;
                    }
                    if ((move & Direction.Down) != 0) {
                        abseilchange = 6;
                        if (frame-- == SWING_ABSEIL)
                            frame = SWING_ABSEIL + 7;
                    }
                }
            }
            swinghit = Move(map, objects);      // Change pos and maybe the spead.
            // On a hit the swing bounces back at 60% speed, and below 0.06 it stops, so the player
            // does not jitter in corners.
            if (swinghit != 0) {            // Stop movement due to rotation.
                if (FltCmp.EQ(prevPos.X, pos.X) || FltCmp.EQ(prevPos.Y, pos.Y))
                    pos = prevPos;          // If forgot velocity (not blocked for x+y case), then use rotated pos.
                this.swingspeed = -0.6f * this.swingspeed;
                if (Math.Abs(this.swingspeed) < 0.06f)
                    this.swingspeed = 0;    // Stop things bouncing/jitter in corners.

                // If 'hit' the wall rather than the roof, then cancel the abseil thing (else roof bounces as well).
                if ((swinghit & Direction.Left) != 0 && rope.LastHookPoint().X < Centre.X) {
                    flags |= Flags.Abseiling;
                    frame = SWING_ABSEIL;
                }
                if ((swinghit & Direction.Right) != 0 && rope.LastHookPoint().X > Centre.X) {
                    flags |= Flags.Abseiling;
                    frame = SWING_ABSEIL;
                }

                // Holding up against a surface walks round it: a 0.1 step away from the hook along
                // the main axis, plus a sideways step toward an open square.
                if ((move & Direction.Up) != 0) {
                    Vector2 vertex = rope.LastHookPoint();
                    bool arcvertical = Math.Abs(vertex.X - Centre.X) > Math.Abs(vertex.Y - Centre.Y);

                    vector = Vector2.Zero;  // Position only wanted - as have new pos, just need a good walk direction.

                    if (!arcvertical && vertex.Y < Centre.Y) {
                        this.vector.Y = -SWING_SLIDE;
                        if (!map.SolidSquare((int)(this.pos.X - SWING_SLIDE), (int)(this.pos.Y - SWING_SLIDE)))
                            this.vector.X = -SWING_SLIDE;
                        if (!map.SolidSquare((int)(this.pos.X + Size.X + SWING_SLIDE), (int)(this.pos.Y - SWING_SLIDE)))
                            this.vector.X = SWING_SLIDE;
                        Move(map, objects);
                    }
                    if (!arcvertical && vertex.Y > Centre.Y) {
                        this.vector.Y = SWING_SLIDE;
                        if (!map.SolidSquare((int)(this.pos.X - SWING_SLIDE), (int)(this.pos.Y + Size.Y + SWING_SLIDE)))
                            this.vector.X = -SWING_SLIDE;
                        if (!map.SolidSquare((int)(this.pos.X + Size.X + SWING_SLIDE), (int)(this.pos.Y + Size.Y + SWING_SLIDE)))
                            this.vector.X = SWING_SLIDE;
                        Move(map, objects);
                    }
                    if (arcvertical && vertex.X < Centre.X) {
                        this.vector.X = -SWING_SLIDE;
                        if (!map.SolidSquare((int)(this.pos.X - SWING_SLIDE), (int)(this.pos.Y - SWING_SLIDE)))
                            this.vector.Y = -SWING_SLIDE;
                        if (!map.SolidSquare((int)(this.pos.X - SWING_SLIDE), (int)(this.pos.Y + Size.Y + SWING_SLIDE)))
                            this.vector.Y = SWING_SLIDE;
                        Move(map, objects);
                    }
                    if (arcvertical && vertex.X > Centre.X) {
                        this.vector.X = SWING_SLIDE;
                        if (!map.SolidSquare((int)(this.pos.X + Size.X + SWING_SLIDE), (int)(this.pos.Y - SWING_SLIDE)))
                            this.vector.Y = -SWING_SLIDE;
                        if (!map.SolidSquare((int)(this.pos.X + Size.X + SWING_SLIDE), (int)(this.pos.Y + Size.Y + SWING_SLIDE)))
                            this.vector.Y = SWING_SLIDE;
                        Move(map, objects);
                    }
                }
            }

            // Letting go of the action only releases the swing below a rope length of 499. The
            // start threshold is 500, so the two lengths must not cross.
            if ((movement & Movement.ActionPrimary) == 0 && rope.RopeLength() < 499f) {
                ab |= (GameObject.Flags.Heavy);
                swinging = false;
            }
        }

        void UpdateTeleport() {
            // Teleport out: alpha drops from 2 by 0.1 per update (20 updates), and the width grows
            // by 0.025 up to 0.625. At alpha 0 the player moves to the receiver and fades back in
            // over another 20 updates.
            if ((flags & Flags.TeleportOut) != 0) {
                teleportAlpha -= 0.1f;
                teleportWave += 0.2f;
                teleportWidth += 0.025f;
                if (teleportWidth > 0.625f)
                    teleportWidth = 0.625f;

                if (teleportAlpha <= 0f) {
                    flags &= ~Flags.TeleportOut;
                    flags |= Flags.TeleportIn;
                    if ((flags & Flags.TeleportMain) != 0)
                        FinishTeleport(ref receiver);
                    else
                        FinishTeleport(ref receiverSec);
                }
            }

            if ((flags & Flags.TeleportIn) != 0) {
                teleportAlpha += 0.1f;
                teleportWave += 0.2f;
                teleportWidth -= 0.025f;
                if (teleportWidth < 0f)
                    teleportWidth = 0f;

                if (teleportAlpha >= 2f)
                    flags &= ~Flags.TeleportIn;
            }
        }

        void FinishTeleport(ref Receiver r) {
            base.Up = r.Teleport(out pos);

            // Reposition depending on direction of in/out from top/left.
            switch (Up) {
                // The receiver returns a centre point, and these offsets of half and full
                // PLAYER_SIZE (0.625, 1.25) turn it into the top-left position for the new Up.
                case Direction.Up:
                    pos += new Vector2(-0.625f, -1.25f);
                    break;
                case Direction.Down:
                    pos += new Vector2(-0.625f, 0);
                    break;
                case Direction.Left:
                    pos += new Vector2(-1.25f, -0.625f);
                    break;
                case Direction.Right:
                    pos += new Vector2(0, -0.625f);
                    break;
            }

            // Each receiver is used up by the teleport, so the next action places a new one.
            r.Die = true;
            r = null;
        }

        void UpdatePowerUp() {
            // Power up icons are just animations above the player, not in effect.
            for (int i = 0; i < powerupicons.Count; i++)
                if (powerupicons[i].Update())
                    powerupicons.RemoveAt(i--);

            for (int i = 0; i < poweredup.Length; i++) {
                if (poweredup[i] != 0) {
                    // FinishPowerUp runs once, on the update a timer reaches zero.
                    if (--poweredup[i] == 0) {
                        FinishPowerUp((PowerUp.Type)i, false);
                    }
                }
            }
        }

        void FinishPowerUp(PowerUp.Type type, bool lost) {
            poweredup[(int)type] = 0;
            switch (type) {
                case PowerUp.Type.Vacuum:
                    if (vacuum != null) {
                        vacuum.Finish();
                        // When the power up is lost rather than expired, the vacuum is pinned at
                        // the current centre while it finishes.
                        if (lost)
                            vacuum.FixPos(Centre);
                    }
                    break;
                case PowerUp.Type.SuperJump:
                    charflags &= ~GameCharacter.Flags.Super_Jump;
                    break;
                case PowerUp.Type.MegaJump:
                    charflags &= ~GameCharacter.Flags.Mega_Jump;
                    break;
                case PowerUp.Type.Rotate:
                    flags &= ~Flags.RotateOn;
                    break;
                default:
                    return;
            }
        }

        // This is very dodgy; collision detection system does not detect when to rotate into squeezing space.
        void UpdateScale(Map map) {
            Vector2 TCEl = new Vector2();
            Vector2 size = this.Size;
            float target;
            float col;
            bool grow = false;

            // The small target reuses PLAYER_JUMP, so it is 0.25 scale. Big is 2.0 and normal is
            // 1.0.
            if ((flags & Flags.GoSmall) != 0)
                target = PLAYER_JUMP;
            else if ((flags & Flags.GoBig) != 0)
                target = 2.0f;
            else
                target = 1.0f;

            if (FltCmp.EQ(scale, target))
                return;

            // TCEl keeps the bottom centre fixed while the size changes. When growing under a
            // ceiling it is moved down so the new top sits at the collision point.
            TCEl.X = pos.X + Size.X / 2;
            TCEl.Y = pos.Y + Size.Y;
            if (scale < target) {
                float x = PLAYER_SIZE * (scale * 1.02f);
                float upNeeded = x - size.Y;

                if (map.Collide(new Vector2(pos.X, pos.Y - upNeeded), new Vector2(Size.X, upNeeded), Direction.Up, out col))
                    TCEl.Y = col + x;
            }

            if (scale < target) {
                grow = true;
                // Growth is 2% per update, clamped at the target: from 1.0 to 2.0 takes about 35
                // updates.
                scale *= 1.02f;
                if (scale > target)
                    scale = target;
            } else if (scale > target) {
                scale *= 0.98f;
                if (scale < target)
                    scale = target;
            }

            // A player smaller than the carried object drops it.
            if (carrying != null && scale < carrying.Scale)
                DropCarrying(map);

            float x1 = TCEl.X - Size.X / 2;
            float y1 = TCEl.Y - Size.Y;
            pos.Y = y1;

            // When growing, the extra width is checked on each side. A wall on one side pushes the
            // player flush against it instead of centring.
            if (grow) {
                // Grow/move to guaranteed free space  and bounce off walls if no horizontal free space.
                if (map.Collide(new Vector2(pos.X + size.X, y1), new Vector2((Size.X - size.X) / 2, Size.Y), Direction.Right, out col)) {
                    pos.X = col - Size.X;
                    return;
                }

                if (map.Collide(new Vector2(x1, y1), new Vector2((Size.X - size.X) / 2, Size.Y), Direction.Left, out col)) {
                    pos.X = col;
                    return;
                }
            }

            pos.X = x1;
        }

        /// <summary>
        /// When hit by the "kick" key, determine what the response is from
        /// anything that is beneath the player.
        /// </summary>
        void UpdateHitAction(Map map, GameObjects objects) {
            float len2;
            // Only collectables within a distance of 10 (squared 100) count, and the closest one
            // is picked.
            float shortestlen2 = 100f;      // Temp shortest item.
            Collectable shortestcol = null;

            // Having a rope blocks all hit actions, and carrying something makes the action a
            // drop.
            if (rope != null)
                return;
            if (carrying != null) {
                DropCarrying(map);
                return;
            }

            foreach (GameObject ob in objects.all) {
                Block b = ob as Block;
                // A kick needs a block no bigger than the player, lined up horizontally, with its
                // top exactly at the player's feet. It pushes the player away and flicks the block
                // the other way.
                if (b != null && b.Scale <= scale &&
                    VerLineUp(ob.Pos, ob.Size) && FltCmp.EQ(Pos.Y + Size.Y, ob.Pos.Y)) {
                    Global.soundman.PlaySound("kick_box");

                    if ((charflags & GameCharacter.Flags.Face_Left) != 0) {
                        this.vector.X -= 0.2f;
                        this.vector.Y -= 0.1f;
                        b.Flick(0.2f);
                    } else {
                        this.vector.X += 0.2f;
                        this.vector.Y -= 0.1f;
                        b.Flick(-0.2f);
                    }
                }

                // Check for carry - test whether directly under feet, then pick up closest object.
                Collectable col = ob as Collectable;
                if (col != null) {
                    if (Hit(col) || CheckAboveBelow(col.Pos, col.Size, true)) {
                        if (FltCmp.GE(scale, col.Scale)) {
                            len2 = Vector2.DistanceSquared(Centre, col.Centre);
                            if (shortestlen2 > len2) {
                                shortestlen2 = len2;
                                shortestcol = col;
                            }
                        }
                    }
                }

                // Check for picking up magic ropes 
                RopeBlock rs = ob as RopeBlock;
                // Picking up a rope ends the action, so no carry or teleport happens in the same
                // press.
                if (rs != null && !rs.Active && Hit(ob)) {
                    Vector2 ropepos = ob.BottomCentre;
                    ropepos.Y -= 0.2f;
                    rope = new MagicRope(ropepos, rs);
                    flags |= Flags.UsedRope;
                    Global.soundman.PlaySound("Rope_PickUp");

                    // Sound for the rope being pulled, paused until the rope length changes.
                    soundeffect = Global.soundman.PlaySound("RopePulled");
                    if (soundeffect != null)
                        soundeffect.Pause();

                    // Make cogwheels flash while the rope is used.
                    for (int i = 0; i < objects.all.Count; i++) {
                        GameObject src = objects.all[i];
                        CogWheel cog = src as CogWheel;
                        if (cog != null)
                            cog.Flash = true;
                    }

                    return;
                }
            }

            // The kicks and teleporter are exclusive of the others.
            if (shortestcol != null && shortestcol.StartCarry())
                carrying = shortestcol;

            TeleportAction(objects, true);
        }

        void DropCarrying(Map map) {
            Vector2 p = pos;
            // The dropped object is placed 0.5 below the player in the direction opposite the
            // current Up.
            if (Up == Direction.Up)
                p.Y += 0.5f;
            if (Up == Direction.Down)
                p.Y -= 0.5f;
            if (Up == Direction.Left)
                p.X += 0.5f;
            if (Up == Direction.Right)
                p.X -= 0.5f;
            carrying.EndCarry(map, p);
            carrying = null;
        }


        void UpdateHitActionSec(Map map, GameObjects objects) {
            if ((flags & Flags.TeleportDual) != 0)
                TeleportAction(objects, false);
        }

        void TeleportAction(GameObjects objects, bool main) {
            if ((flags & Flags.Teleport) == 0 || this.Teleporting)
                return;

            // The first use places a receiver at the player's centre. The next use teleports to
            // it. A teleport breaks any rope.
            if ((receiver == null && main == true) || (receiverSec == null && main == false)) {
                Vector2 renderpos = new Vector2(0.625f, 0.625f);
                Receiver r = new Receiver(pos + GetLocalPos(renderpos), (main ? 0 : 1), Up, levdata);
                objects.all.Add(r);
                if (main) receiver = r; else receiverSec = r;
            } else {
                teleportAlpha = 2f;
                teleportWidth = 0f;
                flags |= Flags.TeleportOut;
                if (main) flags |= Flags.TeleportMain; else flags &= ~Flags.TeleportMain;
                flags |= Flags.HasTeleported;
                Global.soundman.PlaySound("teleport");

                if (rope != null)
                    BreakRope();
            }
        }

        /// <summary>
        /// Record this frame's snapshot of the player for the time slip echoes.
        /// </summary>
        public override void PostUpdate(Map map, GameObjects objects) {
            // Writes this update's state into the newest echo slot at the current loop frame.
            if (levdata.timeslipping)
                echoes[echoes.Count-1][levdata.gameFrame].Set(this.pos, this.frame, this.charflags, this.scale, this.turnAngle, this.texstrip);
        }

        public override GameObject.HitAction PlayerHit() {
            // A Zappy player is deadly to whatever touches it.
            if (poweredup[(int)PowerUp.Type.Zappy] > 0)
                return GameObject.HitAction.Death;
            return GameObject.HitAction.None;
        }

        struct PlayerSnapshot {
            public SpriteSheetStrip images;
            public Vector2 pos;
            public int frame;
            public GameCharacter.Flags flags;
            public float turnAngle;
            public float scale;

            public void Set(Vector2 pos, int frame, GameCharacter.Flags flags, float scale, float turnAngle, SpriteSheetStrip images) {
                this.pos = pos;
                this.frame = frame;
                this.flags = flags;
                this.scale = scale;
                this.turnAngle = turnAngle;
                this.images = images;
            }
        }

        /// <summary>
        /// Draw player, mode dependent on powers.
        /// </summary>
        public override void Draw(RenderOpts render, Map map) {
            // Echoes, rope and vacuum are drawn even while the bat animation hides the player.
            Global.graphics.GraphicsDevice.BlendState = BlendState.NonPremultiplied;
            DrawEchoes(render, map);
            if (rope != null)
                rope.Draw(map);
            if (vacuum != null)
                vacuum.Draw(map);

            if (batformcount > BATFORM_FADE)                 // Not showing at all, whilst doing animation.
                return;

            DrawPowerUps(render.masked, map, false);

            // Adjust drawing origin for different facings ie think of 'left' in same world pos as 'right', else wobbles rather than rotates.
            origin = FindOrigin();
            Vector2 originInTiles = origin.Value / 32f;

            // The teleport quad is three sprite widths wide (-w to 2w), and the texture
            // coordinates extend one sprite width past each side to match, so the wobble can
            // spread beyond the frame.
            if (Teleporting) {      // Special 'bubbles across top' effect cause of the teleporter.  Complete replacement of Player draw frame.
                bool flip = (charflags & GameCharacter.Flags.Face_Left) != 0;
                float scale = 1f;

                Vector2 transl = renderOffset.Value - originInTiles;
                Matrix world = GetRotateMatrix() * map.GetTranslation(pos + GetLocalPos(transl));
                world *= ModelHelp.view * ModelHelp.projection;

                ShugTex ttex = texstrip[frame];

                float minX = (float)ttex.Rect.Value.Left / (float)ttex.Tex.Width;
                float minY = (float)ttex.Rect.Value.Top / (float)ttex.Tex.Height;
                float maxX = (float)ttex.Rect.Value.Right / (float)ttex.Tex.Width;
                float maxY = (float)ttex.Rect.Value.Bottom / (float)ttex.Tex.Height;
                teleportVertices[0].TextureCoordinate = new Vector2(minX - (maxX - minX), minY);
                teleportVertices[1].TextureCoordinate = new Vector2(maxX + (maxX - minX), minY);
                teleportVertices[2].TextureCoordinate = new Vector2(minX - (maxX - minX), maxY);
                teleportVertices[3].TextureCoordinate = new Vector2(maxX + (maxX - minX), maxY);
                teleportBuffer.SetData<VertexPositionTexture>(teleportVertices);

                Effect effect = GfxMain.Effects.teleport;
                effect.CurrentTechnique = effect.Techniques["Wobble"];
                effect.Parameters["Projection"].SetValue(world);
                effect.Parameters["Texture"].SetValue(ttex.Tex);
                effect.Parameters["Rotation"].SetValue(teleportWave);
                effect.Parameters["Width"].SetValue(teleportWidth);
                effect.Parameters["Alpha"].SetValue(teleportAlpha);
                effect.Parameters["TexMinX"].SetValue(minX);
                effect.Parameters["TexMaxX"].SetValue(maxX);
                effect.Parameters["TexMinY"].SetValue(minY);
                effect.Parameters["TexMaxY"].SetValue(maxY);
                // During a turn the image is the mirrored one, so the flip is inverted.
                if (Turning)
                    flip = !flip;
                if (flip)
                    scale = -1f;
                effect.Parameters["HorScale"].SetValue(scale);
                foreach (EffectPass pass in effect.CurrentTechnique.Passes) {
                    pass.Apply();
                    Global.graphics.GraphicsDevice.SetVertexBuffer(teleportBuffer);
                    Global.graphics.GraphicsDevice.DrawPrimitives(PrimitiveType.TriangleStrip, 0, 2);
                    Global.graphics.GraphicsDevice.SetVertexBuffer(null);
                }
            } else {        // All the 'normal' power ups and not teleporting.
                // The turn frames are drawn facing the old way, so the facing flag is flipped just
                // for base.Draw and restored straight after.
                if (Turning)                // Temporary change direction during 8 turn frames.
                    charflags = charflags ^ GameCharacter.Flags.Face_Left;
                base.Draw(render, map);
                if (Turning)
                    charflags = charflags ^ GameCharacter.Flags.Face_Left;  // Restore real setting, too late in frame for logic update.
            }

            if ((charflags & GameCharacter.Flags.Power_Jump) != 0)     // Keep 'power bar' until last thing to draw.
                DrawPowerBar(map, render);
        }

        void DrawEchoes(RenderOpts render, Map map) {
            Map.RenderArgs args = new Map.RenderArgs(render.masked);
            if (echoes == null)
                return;

            // I tried using opacity of the player sprite, but it doesn't show up at all - just draws the background.
            // So - render a little ball of Shuggy - but will size adjusting to jumps be too confusing?
            args.shugtex = new ShugTex(GfxMain.Effects.timeblob);
            for (int k = 0; k < echoes.Count; k++) {
                int thisframe = levdata.gameFrame;          // The latest frame - maybe part way thru.
                int blobno = 0;
                int blobcount = PUP_BLOB_COUNT;
                int circlecount = WAVE0_FRAME_COUNT;

                // The newest echo only draws the frames recorded so far: blobno starts at
                // TIMESLIP_LENGTH - gameFrame, so the loop stops at the blob count.
                if (k == echoes.Count - 1) {
                    // Last echo - catching up.
                    blobno = Global.TIMESLIP_LENGTH - thisframe;
                    thisframe = 0;
                }

                while (blobno < blobcount && thisframe < Global.TIMESLIP_LENGTH) {
                    Vector2 pos = echoes[k][thisframe].pos;
                    Vector2 nextpos = pos;
                    if (thisframe == Global.TIMESLIP_LENGTH - 1) {
                        if (k < echoes.Count-1)
                            nextpos = echoes[k + 1][0].pos;
                    } else {
                        nextpos = echoes[k][thisframe + 1].pos;
                    }

                    pos += new Vector2(RENDER_OFFSET, PLAYER_JUMP);
                    nextpos += new Vector2(RENDER_OFFSET, PLAYER_JUMP);
                    // Dots are spaced at 24 per unit of distance between frames, and there is
                    // always at least one.
                    circlecount = (int)((nextpos - pos).Length() * 24);
                    if (circlecount == 0)
                        circlecount = 1;

                    // The tint runs from half of player colour 0 toward full colour along the
                    // trail, in integer steps. With R = 200, blob 0 gives 100 and blob 64 gives
                    // 100 + 64*200/2/128 = 150.
                    float r = Global.PLAYER_COLORS[0].R / 2 + blobno * Global.PLAYER_COLORS[0].R / 2 / blobcount;
                    float g = Global.PLAYER_COLORS[0].G / 2 + blobno * Global.PLAYER_COLORS[0].G / 2 / blobcount;
                    float b = Global.PLAYER_COLORS[0].B / 2 + blobno * Global.PLAYER_COLORS[0].B / 2 / blobcount;
                    args.tint = new Color((byte)r, (byte)g, (byte)b, (byte)(BATFORM_FADE/2));   // Draw vec
                    for (int j = 0; j < circlecount; j++) {
                        float perc = (float)j / (float)circlecount;
                        args.pos = pos + (nextpos - pos) * perc;
                        map.DrawNoRotate(ref args);
                    }

                    if (++thisframe == Global.TIMESLIP_LENGTH)
                        thisframe = 0;
                    blobno++;
                }

                // Draw the echo's player image at the current frame.
                if (k < echoes.Count - 1 && levdata.gameFrame < Global.TIMESLIP_LENGTH) { 
                    Player p = new Player(echoes[k][levdata.gameFrame], levdata);
                    p.Draw(render, map);
                }
            }
        }
        
        /// <summary>
        /// Find origin for player to make it turn around nicely.
        /// </summary>
        Vector2 FindOrigin() {
            float otmp = 0.5f;

            // Jitter slightly during wave animations
            float jitter = 0f;
            if ((frame >= WAVE0_FRAME && frame < WAVE1_FRAME) || (frame >= WAVE1_FRAME && frame < HITWALL_FRAME))
                jitter = 0.08f;

            // The origin runs from 0.6 to 0.4 of the width across the 8 turn frames. Facing left
            // at frame 31 gives 0.6 - 0.5*0.2 = 0.5, so turning pivots rather than jumps. Waving
            // offsets it by 0.08 as a jitter.
            if ((charflags & GameCharacter.Flags.Face_Left) != 0) {
                if (Turning) {       // Halfway through turn (which is 8 frames long).
                    otmp = 0.6f;
                    float turn = (frame - TURN_FRAME) / (float)TURN_FRAME_COUNT;
                    otmp -= turn * RENDER_OFFSET_DIFF;
                } else
                    otmp = RENDER_OFFSET;
                otmp += jitter;
            } else {
                if (Turning) {      // Halfway through turn (which is 8 frames long).
                    otmp = RENDER_OFFSET;
                    float turn = (frame - TURN_FRAME) / (float)TURN_FRAME_COUNT;
                    otmp += turn * RENDER_OFFSET_DIFF;
                } else
                    otmp = 0.6f;
                otmp -= jitter;
            }

            ShugTex tcheck = texstrip[0];
            // so that the anchor point for bitmap objects is calculated correctly each frame.
            Vector2 newOrigin = new Vector2(tcheck.Width * otmp, (float)texstrip[0].Height * 0.78f);

            return newOrigin;
        }

        bool Turning { get { return frame >= TURN_FRAME && frame < WAVE0_FRAME; } }

        public override void DrawForeGround(RenderOpts render, Map map, bool overlay) {
            if (!overlay) {
                DrawPowerUps(render.masked, map, true);
                if (recording != null)
                    render.masked.Draw(GfxMain.Debug.recordImg, Vector2.Zero, Color.White);
            }
        }

        /// <summary>
        /// Bar for downwards jump power - kept until last second - extended everything in drawing process ie sprites/map draws.
        /// </summary>
        void DrawPowerBar(Map map, RenderOpts render) {
            effect.World = map.GetTranslation(pos - new Vector2(0.2f, 0.5f));       // Centre, but not shaky
            // The bar height is BAR_HEIGHT times the 0..1 power. The top quad fills the remaining
            // part up to BAR_HEIGHT, drawn in a faint colour.
            float height = BAR_HEIGHT * barpower;

            if (bar == null) {
                // bar is a two side by side w/ height by BAR_HEIGHT (normalised 0-1).
                Color c = new Color(255, 161, 00);
                bar = new VertexPositionNormalColor[4];
                bar[0] = new VertexPositionNormalColor(Vector3.Zero, Vector3.Zero, c);
                bar[1] = new VertexPositionNormalColor(Vector3.Zero, Vector3.Zero, c);
                bar[2] = new VertexPositionNormalColor(Vector3.Zero, Vector3.Zero, c);
                bar[3] = new VertexPositionNormalColor(Vector3.Zero, Vector3.Zero, c);
            }
            if (top == null) {
                Color c = new Color(255, 161, 00, BATFORM_FADE);
                top = new VertexPositionNormalColor[4];
                top[0] = new VertexPositionNormalColor(Vector3.Zero, Vector3.Zero, c);
                top[1] = new VertexPositionNormalColor(Vector3.Zero, Vector3.Zero, c);
                top[2] = new VertexPositionNormalColor(Vector3.Zero, Vector3.Zero, c);
                top[3] = new VertexPositionNormalColor(Vector3.Zero, Vector3.Zero, c);
            }

            bar[0].position = new Vector3(BAR_WIDTH, 0f, 0f);
            bar[1].position = new Vector3(-BAR_WIDTH, 0f, 0f);
            bar[2].position = new Vector3(BAR_WIDTH, height, 0f);
            bar[3].position = new Vector3(-BAR_WIDTH, height, 0f);

            top[0].position = new Vector3(BAR_WIDTH, height, 0f);
            top[1].position = new Vector3(-BAR_WIDTH, height, 0f);
            top[2].position = new Vector3(BAR_WIDTH, BAR_HEIGHT, 0f);
            top[3].position = new Vector3(-BAR_WIDTH, BAR_HEIGHT, 0f);


            foreach (EffectPass pass in effect.CurrentTechnique.Passes) {
                pass.Apply();
                Global.graphics.GraphicsDevice.DrawUserIndexedPrimitives<VertexPositionNormalColor>(
                    PrimitiveType.TriangleList, bar, 0, 4, ModelHelp.CreateTriStripIndices(2), 0, 2);
                Global.graphics.GraphicsDevice.DrawUserIndexedPrimitives<VertexPositionNormalColor>(
                    PrimitiveType.TriangleList, top, 0, 4, ModelHelp.CreateTriStripIndices(2), 0, 2);
            }
        }

        /// <summary>
        /// Power up blob drawing, using texture for colour and the vertex confirment to form a blob of colour.
        /// The actual drawing of this is at instruction call time.
        /// </summary>
        void DrawPowerUps(SpriteBatch batch, Map map, bool front) {
            Matrix world = map.GetTranslation(Centre);
            Effect effect = GfxMain.Effects.powerup;
            Vector4 color = Vector4.Zero;
            int nooffset = 0;
            int time = 0;

            if (batformcount > BATFORM_FADE)      // Not showing until ready
                return;

            // The power up icons are drawn behind the player.
            if (!front) {
                foreach (var pui in powerupicons)
                    pui.Draw(batch, map, Centre);
            }

            world *= ModelHelp.view * ModelHelp.projection;

            effect.CurrentTechnique = effect.Techniques["PowerUp"];
            effect.Parameters["Projection"].SetValue(world);
            effect.Parameters["Texture"].SetValue(GfxMain.Effects.powerupblob);

            // Each power up draws a part of the blob strip, shrinking as its time runs out.
            for (int i = 0; i < poweredup.Length; i++) {
                int segments = BATFORM_FADE;
                if (poweredup[i] != 0) {
                    nooffset = 0;
                    if (front)
                        nooffset = BATFORM_FADE;

                    if (poweredup[i] < PUP_BLOB_COUNT && !front) {
                        segments = poweredup[i] - BATFORM_FADE;
                        nooffset += PUP_BLOB_COUNT - poweredup[i];
                    }

                    if (poweredup[i] < BATFORM_FADE) {
                        if (front) {
                            segments = poweredup[i];
                            nooffset += BATFORM_FADE - poweredup[i];
                        }
                    }

                    if (segments > 0) {
                        // time is offset per power up so that several blobs do not animate in
                        // step. The colour alpha follows the player's alpha, so the blobs fade
                        // with the bat form.
                        switch (i) {
                            case (int)PowerUp.Type.Vacuum:
                                time = levdata.gameFrame;
                                color = Color.Gray.ToVector4();
                                break;
                            case (int)PowerUp.Type.MegaJump:
                                time = levdata.gameFrame + 17;
                                color = Color.Green.ToVector4();
                                break;
                            case (int)PowerUp.Type.SuperJump:
                                time = levdata.gameFrame + 35;
                                color = Color.Salmon.ToVector4();
                                break;
                            case (int)PowerUp.Type.Invulnerable:
                                time = levdata.gameFrame + 52;
                                color = Color.Blue.ToVector4();
                                break;
                            case (int)PowerUp.Type.Rotate:
                                time = levdata.gameFrame + 70;
                                color = Color.Red.ToVector4();
                                break;
                            case (int)PowerUp.Type.Zappy:
                                time = levdata.gameFrame + 87;
                                color = Color.Yellow.ToVector4();
                                break;
                        }
                        color.W = alpha;

                        effect.Parameters["Time"].SetValue(time);
                        effect.Parameters["Color"].SetValue(color);

                        foreach (EffectPass pass in effect.CurrentTechnique.Passes) {
                            pass.Apply();
                            Global.graphics.GraphicsDevice.SetVertexBuffer(powerupBuffer);
                            Global.graphics.GraphicsDevice.DrawPrimitives(PrimitiveType.LineList, nooffset, segments);
                            Global.graphics.GraphicsDevice.SetVertexBuffer(null);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Called to die, unless can't.
        /// </summary>
        UpdateAction ShugDeath(GameObject attacker) {
            // A player mid-teleport cannot die from anything.
            if (Teleporting)
                return UpdateAction.None;           // Can't die during transfer animation.

            // With Zappy and KillEnemies both set, touching an enemy scores 100 for wasps and
            // spiders and 250 for others. ShuggyBites stops that enemy from killing on later hits.
            if (attacker != null && poweredup[(int)PowerUp.Type.Zappy] > 0 && (flags & Flags.KillEnemies) != 0) {    // Can kill stuff now.
                if (attacker is Wasp || attacker is Spider)
                    AddScore(100);
                else
                    AddScore(250);
                attacker.ShuggyBites = true;    // Not because they want to.
            }

            // Invulnerable or Zappy blocks death, even after the score has been given.
            if (poweredup[(int)PowerUp.Type.Invulnerable] > 0 || poweredup[(int)PowerUp.Type.Zappy] > 0)
                return UpdateAction.None;

            // Dying marks the rope to break and fade.
            if (rope != null) {
                flags |= Flags.RopeBroken;
                rope.DeadFade = true;
            }
            return UpdateAction.Death;
        }
        
        /// <summary>
        /// If flags specifies it, then accrue money (or whetever) and store.  int value can
        /// be negative to subtract.
        /// </summary>
        public void AddScore(int value) {
            // A shown gain pops up 60 updates after the last addition; hits within that time are
            // summed into one number.
            if ((flags & Flags.ShowAccruing) != 0) {
                scoredispdelay = 60;
                scoreaccrue += value;
            }
            score += value;
        }

        /// <summary>
        /// Reset the score to zero.
        /// </summary>
        public void ClearScore() {
            score = 0;
        }

        /// <summary>
        /// Set playback 'script' name for use during start of map.
        /// </summary>
        public string PlayBack { set { playback = GfxMain.Recordings.Get(value); } }

        /// <summary>
        /// Can be teleported.
        /// </summary>
        public bool Teleportable { set { if (value) flags |= Flags.Teleport; } }

        /// <summary>
        /// True if player has just jumped in/out teleport.
        /// </summary>
        public bool Teleporting { get { return (flags & (Flags.TeleportIn | Flags.TeleportOut)) != 0; } }

        /// <summary>
        /// Whether has a dual teleport waiting (allows second teleport).
        /// </summary>
        public bool TeleportDual { set { if (value) flags |= Flags.TeleportDual; } }

        /// <summary>
        /// True when used any teleport via HitAction etc.
        /// </summary>
        public bool HasTeleported { get { return (flags & Flags.HasTeleported) != 0; } }

        /// <summary>
        /// If the player attached a magic rope this game.
        /// </summary>
        public bool UsedRope { get { return (flags & Flags.UsedRope) != 0; } }

        /// <summary>
        /// True if this player is in a Rotate Power Up phase.
        /// </summary>
        public bool CanRotate { get { return (flags & Flags.RotateOn) != 0; } }

        /// <summary>
        /// Enemies are killable when true.
        /// </summary>
        public bool KillEnemies { set { if (value) flags |= Flags.KillEnemies; } }

        /// <summary>
        /// Show the actually+currently just hit value of the score.
        /// </summary>
        public bool ShowAccruing { set { if (value) flags |= Flags.ShowAccruing; } }

        /// <summary>
        /// Blocks the player's input for the next update.
        /// </summary>
        public bool BlockInput { set { if (value) flags |= Flags.BlockInput; } }

        /// <summary>
        /// True - honoured - if the player is active.
        /// </summary>
        public bool Active { get { return ((flags & Flags.Active) != 0); } set { if (value) flags |= Flags.Active; else flags &= ~Flags.Active; } }

        /// <summary>
        /// Push 'up' implementation from the top GameObject.
        /// </summary>
        public new Direction Up { get { return base.Up; } }

        /// <summary>
        /// The score wherever you need it - should be referring to levdata instance really.
        /// </summary>
        public int Score { get { return score; } set { score = value; } }

        /// <summary>
        /// Player number and image can be swapped during the game rather than directly after instancing.
        /// </summary>
        public int PlayerImage { set { texstrip = GfxMain.Objects.players[value]; charcolor = Global.PLAYER_COLORS[value]; } }

        /// <summary>
        /// Player number can be set.
        /// </summary>
        public int PlayerNumber { get { return playnum; } set { playnum = value; } }

        /// <summary>
        /// Amount of snapshots of the player when time slipping.
        /// </summary>
        public int NumEchoes { get { return echoes.Count; } }

        /// <summary>
        /// The player swings away from a MapRotate on a corner.
        /// </summary>
        public override bool Rotate(MapRotation rotate, bool start) {
            Vector2 c = pos + Size / 2f;

            if (start) {
                // Only a player standing on the top edge of the rotating area, with the centre
                // inside it, is flung at 0.7 in the spin direction. Returning false keeps the
                // player out of the rotation.
                if (c.X >= rotate.Tl.X && c.X <= rotate.Br.X && pos.Y + Size.Y == rotate.Tl.Y
                    && (charflags & GameCharacter.Flags.On_Solid) != 0) {
                    if (rotate.Clockwise)
                        vector.X = 0.7f;
                    else
                        vector.X = -0.7f;
                }
                return false;
            } else {
                base.Rotate(rotate, start);
                return false;
            }
        }
    }


}
