/*
 * A computer-controlled companion character that follows a per-level script. The constructor
 * claims a character slot in the shared static characterlist and takes that slot's sprite strip.
 * Each Update runs WhatToDo first, which advances the `state` stage number and either sets a held
 * `movement` or starts a key recording. Update then steps the recording one movement per frame and
 * passes the result to Move before the base update. Stages advance when other level objects, such
 * as doors, switches, platforms and spiked enemies, reach given conditions, and UpdateFrame picks
 * the animation frame from the resulting motion.
 */
using System;
using Microsoft.Xna.Framework;

namespace Shuggy
{
    class Friend : GameCharacter
    {
        protected const int IDLE_FRAME = 0;
        protected const int WALK_FRAME = 5;
        protected const int WALK_FRAME_COUNT = 8;
        protected const int JUMP_FRAME = 25;
        protected const int FALL_FRAME = 26;
        const float FRIEND_DECEL = 0.02f;
        const float FRIEND_ACCEL = 0.008f;
        const float FRIEND_MAX_SPEED = 0.35f;
        const float FRIEND_SIZE = 1.25f;
        const float FRIEND_JUMP = 0.25f;
        const float FRIEND_GRAVITY = 0.01f;

        /// <summary>
        /// Shared by every Friend: an entry is true when that character index is taken, so two
        /// friends never get the same sprite. Because it is static, taken slots persist until
        /// ResetCharacters clears them.
        /// </summary>
        public static bool[] characterlist = new bool[5];

        /// <summary>
        /// Write-only. Marks an index as taken so GetFriend will not hand it out; any value outside
        /// 0–4 throws IndexOutOfRangeException.
        /// </summary>
        public static int ExcludeCharacter { set { characterlist[value] = true; } }
        public static void ResetCharacters() { for (int i = 0; i < characterlist.Length; i++) { characterlist[i] = false; } }

        /// <summary>
        /// Recording currently driving this character, or null when none is active. Update clears
        /// it once the last movement has been taken, and the scripts use `playing == null` to
        /// detect that a recording has finished.
        /// </summary>
        KeyRecording playing;

        int level;
        /// <summary>
        /// Script stage: 0 until the first WhatToDo call, then a per-level stage number that only
        /// the level routines change.
        /// </summary>
        int state;

        /// <summary>
        /// Held input passed to Move each frame. When no recording is active, the last value set by
        /// a script keeps being applied, so a single Movement.Left keeps the character walking.
        /// </summary>
        Movement movement;

        public Friend(LevelReader reader, int level, LevelData levdata)
            : base(reader, FRIEND_DECEL, FRIEND_ACCEL, FRIEND_MAX_SPEED, FRIEND_JUMP, FRIEND_GRAVITY, levdata)
        {
            // The level data stores a zero-based value, so a stored 1 asks for character index 2.
            // If that index is already taken, GetFriend picks another.
            int friend = GetFriend(reader.ReadInt32()+1);
            this.texstrip = GfxMain.Objects.players[friend];
            this.NormalSize = new Vector2(FRIEND_SIZE);
            // The pivot sits at the horizontal centre and 78% of the way down the first frame.
            origin = new Vector2(texstrip[0].Width * 0.5f, texstrip[0].Height * 0.78f);
            renderOffset = new Vector2(0.625f, FRIEND_SIZE);
            this.level = level;
        }

        private int GetFriend(int friend)
        {
            // Draws random indices 0–4 until it finds a free one. Marking it taken afterwards
            // stops the next Friend from getting the same character.
            while (characterlist[friend])
            {
                friend = Global.rnd.Next(5);
            }
            characterlist[friend] = true;

            return friend;
        }



        public override UpdateAction Update(Map map, GameObjects objects)
        {
            // Runs before the recording is stepped, so a recording started by the script this
            // frame already supplies this frame's movement.
            WhatToDo(objects);
            if (playing != null)
            {
                movement = playing.GetNext();
                // Checked after GetNext so the final movement is still applied. Nulling the
                // recording then lets the scripts see that it has ended on the next frame.
                if (playing.Finished())
                {
                    playing = null;
                }
            }
            Move(map, objects, movement);
            return base.Update(map, objects);
        }



        protected override void UpdateFrame(float distance)
        {
            // Airborne: a negative vertical speed means rising and shows the jump frame; zero or
            // positive speed shows the fall frame.
            if ((charflags & Flags.On_Solid) == 0)
            {
                if (vector.Y < 0f)
                {
                    frame = JUMP_FRAME;
                }
                else
                {
                    frame = FALL_FRAME;
                }
                
            }
            else if (FltCmp.NE(vector.X, 0f))
            {
                // Entering the walk cycle from any other frame restarts it at WALK_FRAME with an
                // empty accumulator.
                if (frame < WALK_FRAME || frame >= (WALK_FRAME + WALK_FRAME_COUNT))
                {
                    frame = WALK_FRAME;
                    frameChange = 0f;
                }
                else
                {
                    // Distance travelled, divided by scale, builds up in frameChange, and each
                    // whole unit advances one frame, wrapping from 13 back to 5. Example: at scale
                    // 1 and 0.35 per frame, frameChange reaches 1.05 on the third frame, so the
                    // frame advances once and 0.05 is carried over.
                    frameChange += distance * (1f / scale);
                    while (frameChange > 1f)
                    {
                        if (++frame == WALK_FRAME+WALK_FRAME_COUNT)
                        {
                            frame = WALK_FRAME;
                        }
                        frameChange--;
                    }
                }
            }
            else
            {
                frame = IDLE_FRAME;
            }
        }






        private void WhatToDo(GameObjects objects)
        {
            // The first call moves to stage 1, so each script's opening stage runs only once
            // updates begin.
            if (state == 0)
            {
                state = 1;
            }

            // Dispatches on the level number and, for level 31, on this object's id. On any other
            // level no script runs and the held movement stays unchanged.
            if (level == 29)
            {
                TheBreakoutPrisoner(objects);
                return;
            }

            if (level == 30)
            {
                TeamworkFriend(objects);
                return;
            }

            if (level == 31 && id == 23)
            {
                SwitchPalaceFriend(objects);
                return;
            }

            if (level == 31 && id == 24)
            {
                SwitchPalacePrisoner1(objects);
                return;
            }

            if (level == 31 && id == 25)
            {
                SwitchPalacePrisoner2(objects);
                return;
            }
        }

        /// <summary>
        /// Stage 1 waits until doors 3 and 10 are both open, then walks left. Stage 2 plays
        /// recording 0 once Y passes 9.5. Stage 3 plays recording 1 when object 23 is at X 45.75
        /// and platform 17 is at its start. Stage 4 is the last one. The stages are tested in order
        /// within one call, so several can advance in the same frame.
        /// </summary>
        private void SwitchPalacePrisoner1(GameObjects objects)
        {
            GameCharacter shuggy = objects.GetObj(22) as GameCharacter;
            GameCharacter prisoner = objects.GetObj(23) as GameCharacter;

            if (shuggy == null || prisoner == null)
            {
                return;
            }
            if (state == 1)
            {
                // These casts require objects 3 and 10 to be ZappyDoor instances; any other type
                // throws InvalidCastException.
                ZappyDoor sdoor = (ZappyDoor)objects.GetObj(3);
                ZappyDoor pdoor = (ZappyDoor)objects.GetObj(10);

                if (sdoor.Open() && pdoor.Open())
                {
                    movement = Movement.Left;
                    state = 2;
                }
            }
            if (state == 2)         //moving to recording spot
            {
                if (pos.Y > 9.5f)
                {
                    PlayRecording(0);
                    state = 3;
                }
            }
            if (state == 3) //at recording spot, shuggy back
            {
                // This is an exact comparison, so the stage waits until the prisoner stands at
                // exactly 45.75.
                if (prisoner.Pos.X == 45.75f)
                {
                    Platform plat = (Platform)(objects.GetObj(17));
                    if (plat.AtStart())
                    {
                        PlayRecording(1);
                        state = 4;
                    }
                }
            }
        }

        /// <summary>
        /// Same stage sequence as SwitchPalacePrisoner1, mirrored: it waits on doors 0 and 6, walks
        /// right, and then waits for object 23 to be at X 17.
        /// </summary>
        private void SwitchPalacePrisoner2(GameObjects objects)
        {
            GameCharacter shuggy = objects.GetObj(22) as GameCharacter;
            GameCharacter prisoner = objects.GetObj(23) as GameCharacter;

            if (shuggy == null || prisoner == null)
            {
                return;
            }

            if (state == 1)
            {
                ZappyDoor sdoor = (ZappyDoor)objects.GetObj(0);
                ZappyDoor pdoor = (ZappyDoor)objects.GetObj(6);

                if (sdoor.Open() && pdoor.Open())
                {
                    movement = Movement.Right;
                    state = 2;
                }
            }
            if (state == 2)         //moving to recording spot
            {
                if (pos.Y > 9.5f)
                {
                    PlayRecording(0);
                    state = 3;
                }
            }
            if (state == 3) //at recording spot, shuggy back
            {
                if (prisoner.Pos.X == 17f)
                {
                    Platform plat = (Platform)(objects.GetObj(17));
                    if (plat.AtStart())
                    {
                        PlayRecording(1);
                        state = 4;
                    }
                }
            }
        }
        /// <summary>
        /// Two mirrored halves. Recording 0 is followed by waiting for switch 13, a left jump and a
        /// walk to X 37, then recordings 1–3, which are gated on prisoner 24's position, the shuggy
        /// object's position and platform 17. Stages 6–10 repeat this with switch 7, a right jump
        /// to X 25.75 and prisoner 25, using recordings 4–6.
        /// </summary>
        private void SwitchPalaceFriend(GameObjects objects)
        {
            GameCharacter shuggy = objects.GetObj(22) as GameCharacter;
            GameCharacter prisoner = objects.GetObj(24) as GameCharacter;
            GameCharacter prisoner2 = objects.GetObj(25) as GameCharacter;

            if (shuggy == null || prisoner == null)
            {
                return;
            }
            
            if (state == 1)         //moving to recording spot
            {
                PlayRecording(0);
                state = 2;
            }
            if (state == 2)    //At recording spot, waiting for switch
            {
                Switch switch1 = (Switch)(objects.GetObj(13));
                if (switch1.Active())
                {
                    movement = Movement.MoveLeftJump;
                    state = 3;
                    // Returning here keeps stage 3 from replacing the jump with Movement.Left in
                    // the same call, so the jump is applied for at least one frame.
                    return;
                }
            }
            if (state == 3)             //Got switch, moving to other switch
            {
                movement = Movement.Left;
                if (pos.X == 37)
                {
                    PlayRecording(1);
                    state = 4;
                }
            }
            if (state == 4 && prisoner.Pos.X == 33f && prisoner.Pos.Y > 12f)
            {
                PlayRecording(2);
                state = 5;
            }
            if (state == 5 && prisoner.Pos.Y > 16f)
            {
                // The shuggy object must be left of 32 or below Y 16 before the platform check can
                // start recording 3.
                if (shuggy.Pos.X < 32f || shuggy.Pos.Y > 16f)
                {
                    Platform plat = (Platform)(objects.GetObj(17));
                    if (plat.AtStart())
                    {
                        PlayRecording(3);
                        state = 6;
                    }
                }
            }
            if (state == 6)     //At switch2, waiting for switch
            {
                Switch switch1 = (Switch)(objects.GetObj(7));
                if (switch1.Active())
                {
                    movement = Movement.MoveRightJump;
                    state = 7;
                    return;
                }
            }
            if (state == 7)             //Got switch, moving to other switch
            {
                movement = Movement.Right;
                if (pos.X == 25.75f)
                {
                    PlayRecording(4);
                    state = 8;
                }
            }
            if (state == 8 && prisoner2.Pos.X == 29.75f && prisoner2.Pos.Y > 12f)
            {
                PlayRecording(5);
                state = 9;
            }
            if (state == 9 && prisoner2.Pos.Y > 16f)
            {
                if (shuggy.Pos.X > 31f || shuggy.Pos.Y > 16f)
                {
                    Platform plat = (Platform)(objects.GetObj(17));
                    if (plat.AtStart())
                    {
                        PlayRecording(6);
                        state = 10;
                    }
                }
            }
        }

        /// <summary>
        /// Stages 1–3 play recordings 0 and 1, the second one starting once the shuggy object
        /// passes X 54. Stage 4 loops recording 2 until door 6 opens. Stages 5–7 walk right and
        /// chain recordings 3–5 on the spiked enemies and platform 11. Stages 8–13 then form a
        /// loop: stage 9 branches left (10, 11) or right (12, 13), and both branches return to
        /// stage 8.
        /// </summary>
        private void TeamworkFriend(GameObjects objects)
        {
            GameCharacter shuggy = objects.GetObj(1) as GameCharacter;

            if (shuggy == null)
            {
                return;
            }

            if (state == 1)         //Walking down right thing
            {
                PlayRecording(0);
                state = 2;
            }
            if (state == 2 && playing == null)    //Waiting to be punched by shuggy
            {
                // Facing is forced left on every frame of this wait.
                charflags |= Flags.Face_Left;
                if (shuggy.Pos.X > 54f)
                {
                    PlayRecording(1);
                    state = 3;
                }
            }
            if (state == 3 && playing == null)             //Falling down 
            {
                state = 4;
            }
            if (state == 4)              //On the ground, waiting for gate to open then back up ramp
            {
                ZappyDoor door = (ZappyDoor)(objects.GetObj(6));
                if (door.Open())
                {
                    movement = Movement.Right;
                    // Dropping the looping recording lets Movement.Right take effect on this same
                    // frame.
                    playing = null;
                    state = 5;
                }
                else if (playing == null)
                {
                    PlayRecording(2);
                }
            }
            // An exact X together with zero vertical speed means the character has come to rest at
            // that spot.
            if (state == 5 && pos.X == 60.75f && vector.Y == 0f)
            {
                charflags |= Flags.Face_Left;
                SpikeyDude spike = (SpikeyDude)objects.GetObj(10);
                if (spike.AtStart())
                {
                    PlayRecording(3);
                    state = 6;
                }
            }
            if (state == 6 && pos.X == 42)           //Reached the switch on the pipe
            {
                charflags &= (~Flags.Face_Left);
                Platform plat = (Platform)objects.GetObj(11);
                if (plat.AtStart())
                {
                    PlayRecording(4);
                    state = 7;
                }
            }
            if (state == 7 && playing == null)
            {
                SpikeyDude spike = (SpikeyDude)objects.GetObj(19);
                if (spike.AtStart())
                {
                    PlayRecording(5);
                    state = 8;
                }
            }

            // Stage 8 only waits for the current recording to finish before returning to the
            // branch choice.
            if (state == 8 && playing == null)
            {
                state = 9;
            }

            if (state == 9)             //waiting to be punched by Shuggy
            {
                // Example: if the shuggy object is at X 30 and this character has no vertical
                // speed, it takes the left branch. At X 50, Y 30 it takes the right branch,
                // because 50 > 44 and 30 < 34. Otherwise recording 6 loops.
                if (shuggy.Pos.X < 33f && vector.Y == 0f)
                {
                    movement = Movement.Left;
                    playing = null;
                    state = 10;
                }
                else if ((shuggy.Pos.X > 53f || (shuggy.Pos.X > 44f && shuggy.Pos.Y < 34f)) && vector.Y == 0f)
                {
                    movement = Movement.Right;
                    playing = null;
                    state = 12;
                }
                else if (playing == null)
                {
                    PlayRecording(6);
                }
            }

            if (state == 10 && pos.X == 37f && vector.Y == 0f)
            {
                charflags &= (~Flags.Face_Left);

                Platform plat = (Platform)objects.GetObj(23);
                if (plat.AtStart())
                {
                    PlayRecording(7);
                    state = 11;     //going to middle switch
                }
            }

            if (state == 11 && playing == null && shuggy.Pos.X > 41f)
            {
                Platform plat = (Platform)objects.GetObj(23);
                if (plat.AtStart())
                {
                    PlayRecording(8);
                    // Going back to stage 8 re-enters the branch choice once recording 8 ends.
                    state = 8;
                }
            }

            if (state == 12 && pos.X == 50.75f && vector.Y == 0f)
            {
                charflags |= Flags.Face_Left;

                Platform plat = (Platform)objects.GetObj(20);
                if (plat.AtStart())
                {
                    PlayRecording(9);
                    state = 13;
                }
            }

            if (state == 13 && playing == null && shuggy.Pos.X < 52f && shuggy.Pos.Y > 34f)
            {
                Platform plat = (Platform)objects.GetObj(20);
                if (plat.AtStart())
                {
                    PlayRecording(10);
                    state = 8;
                }
            }
        }

        /// <summary>
        /// Each recorded stage chooses one of three variants at random, since Next(3) returns 0–2.
        /// Stage 1 uses recordings 0–2, stage 2 uses 3–5 and stage 3 uses 6–8; for example, a roll
        /// of 1 in stage 2 plays path 4. Stages 4–7 are scripted movements, and stage 8 is the
        /// last.
        /// </summary>
        private void TheBreakoutPrisoner(GameObjects objects)
        {
            GameCharacter shuggy = objects.GetObj(69) as GameCharacter;

            if (shuggy == null)
            {
                return;
            }

            if (state == 1)         //Waiting for Door to open so he can move
            {
                ZappyDoor door = (ZappyDoor)(objects.GetObj(0));
                if (door.Open())
                {
                    charflags &= (~Flags.Face_Left);
                    movement = Movement.Left;
                    playing = null;
                    state = 2;
                }
                else if (playing == null)
                {
                    // While door 0 stays shut, a new random variant from 0–2 starts each time the
                    // previous one ends.
                    PlayRecording(Global.rnd.Next(3));
                }

            }

            // Requires an exact resting position of X 96, Y 19.75.
            if (state == 2 && pos.X == 96 && pos.Y == 19.75f)      //Gone through door and back down to switch
            {
                Platform plat = (Platform)objects.GetObj(4);
                if (plat.AtStart())
                {
                    PlayRecording(3 + Global.rnd.Next(3));
                    state = 3;
                }
            }
            if (state == 3 && pos.X == 52f)        //Got to where we have to punch Shuggy from
            {
                charflags &= (~Flags.Face_Left);
                // The next recording starts only while the shuggy object is still left of X 54,
                // and only when spiked enemy 33 is at its start.
                if (shuggy.Pos.X < 54f)      //If not punched yet
                {
                    SpikeyDude spike = (SpikeyDude)objects.GetObj(33);
                    if (spike.AtStart())
                    {
                        PlayRecording(6 + Global.rnd.Next(3));
                        state = 4;
                    }
                }
            }
            if (state == 4)
            {
                ZappyDoor door = (ZappyDoor)(objects.GetObj(52));
                if (door.Open())
                {
                    // Door 52 must be open and the shuggy object must be left of X 17 or below Y
                    // 13 before this character walks right.
                    if (shuggy.Pos.X < 17f || shuggy.Pos.Y > 13f)
                    {
                        movement = Movement.Right;
                        state = 5;
                    }
                }
            }
            if (state == 5)
            {
                // A scripted jump sequence: it jumps once past X 9 and Y 25, switches to a right
                // jump once Y drops under 24, and stops after passing X 15.
                if (pos.X > 9f && pos.Y > 25f)
                {
                    movement = Movement.Jump;
                    state = 6;
                }
            }
            if (state == 6)
            {
                if (pos.Y < 24f)
                {
                    movement = Movement.MoveRightJump;
                    state = 7;
                }
            }
            if (state == 7)
            {
                if (pos.X > 15f)
                {
                    movement = Movement.None;
                    state = 8;
                }
            }
        }

        /// <summary>
        /// The recording key is built from the level as four digits, Id as three and pathid as two.
        /// Example: level 30, Id 7 and pathid 3 give "recordings\0030_007_03".
        /// </summary>
        private void PlayRecording(int pathid)
        {
            string path = "recordings\\" + level.ToString("0000") + "_" + Id.ToString("000") + "_" + pathid.ToString("00");
            playing = GfxMain.Recordings.Get(path);
        }
    }
}
