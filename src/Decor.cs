/*
 * Places a static decoration read from level data: three bytes pick its frame, which texture strip
 * of the graphics set it uses, and its flips. Init sorts it by whether it is general or belongs to
 * the map's graphics set. From the frame it chooses the strip, layer flags and depth, then sizes
 * the sprite in 32-pixel tiles, and for frames that sit in the maze it tests the map tile under
 * the sprite's centre. Update animates only the two general lava blocks, bobbing them around the
 * position saved in the constructor with a phase seeded in Init, so the constructor and Init must
 * both run before Update.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace Shuggy
{
    class Decor : GameObject
    {
        /// <summary>
        /// Values are frame indices in a set-zero strip; Init casts frame to this type only when
        /// map.GfxSet is 0 and does not check decorid, and Count is the number of names rather than
        /// a frame.
        /// </summary>
        public enum Type0       // same for all sets
        {
            SpiderWeb = 0,
            Boards = 1,
            CrackBig = 2,
            CrackSmall = 3,
            Vent0 = 4,
            Beam = 5,
            BeamSupport = 6,
            Vent1 = 7,
            BgOrnament00 = 8,
            FgOrnament01 = 9,
            Gap00 = 10,
            Gap01 = 11,
            Gap02 = 12,
            Grunge00 = 13,
            Grunge01 = 14,
            Grunge02 = 15,
            Grunge03 = 16,
            Grunge04 = 17,
            Grunge05 = 18,
            Window = 19,
            VentTentacle00 = 20,
            VentTentacle01 = 21,
            VentTentacle02 = 22,
            VentTentacle03 = 23,
            VentTentacle04 = 24,
            VentTentacle05 = 25,
            GapTentacle00 = 26,
            GapTentacle01 = 27,
            Count = 28,
        }

        // Set one
        public enum Type1
        {
            /// <summary>
            /// In set one these names are only compared when decorid is 0; decorid 3 takes a fixed
            /// depth for any frame, and other decorid values keep the defaults.
            /// </summary>
            ClockFace = 0,
            Bar = 1,
            WireMast = 2,
            Wire = 3,
            Grunge00 = 4,
            Grunge01 = 5,
            Raven00 = 6,
            Raven01 = 7,
            Fence = 8,
            Crack00 = 9,
            Crack01 = 10,
            Crack02 = 11,
            Cog00 = 12,
            Cog01 = 13,
            Cage = 14,
            Hook00 = 15,
            Hook01 = 16,
            Hook02 = 17,
            Sign00 = 18,
            Sign01 = 19,
            Sign02 = 20,
            Bracket00 = 21,
            Bracket01 = 22,
            Bracket02 = 23,
            Bracket03 = 24,
            BigBoard00 = 25,
            BigBoard01 = 26,
            SmallBoard00 = 27,
            SmallBoard01 = 28,
            SmallBoard02 = 29,
            HangWire = 30,
            Count = 31,
        }

        // Set two
        public enum Type2
        {
            /// <summary>
            /// Init tests SpiderWeb00 to SpiderWeb03, FrameBlack00 to FrameWhite01, Frame00 to
            /// Frame05 and Rope00 to Rope05 as inclusive ranges, so the values inside each range
            /// must stay consecutive.
            /// </summary>
            Bust00 = 0,
            Bust01 = 1,
            Bust02 = 2,
            Bust03 = 3,
            Crack00 = 4,
            Crack01 = 5,
            Frame00 = 6,
            Frame01 = 7,
            Frame02 = 8,
            Frame03 = 9,
            Frame04 = 10,
            Frame05 = 11,
            Shelf00 = 12,
            Shelf01 = 13,
            Shelf02 = 14,
            SpiderWeb00 = 15,
            SpiderWeb01 = 16,
            SpiderWeb02 = 17,
            SpiderWeb03 = 18,
            FrameBlack00 = 19,
            FrameBlack01 = 20,
            FrameBlack02 = 21,
            FrameWhite00 = 22,
            FrameWhite01 = 23,
            Rope00 = 24,
            Rope01 = 25,
            Rope02 = 26,
            Rope03 = 27,
            Rope04 = 28,
            Rope05 = 29,
        }

        // Set three
        public enum Type3
        {
            /// <summary>
            /// Fog00 to Fog05, Roots00 to Roots05 and Stone00 to Stone03 are tested as inclusive
            /// ranges in Init, so their values must stay consecutive.
            /// </summary>
            Tree00 = 0,
            Bones00 = 1,
            Hand = 2,
            Grass0 = 3,
            Grass1 = 4,
            Grass2 = 5,
            Grass3 = 6,
            Bones01 = 7,
            Bones02 = 8,
            Bones03 = 9,
            Tree01 = 10,
            Box00 = 11,
            Box01 = 12,
            Box02 = 13,
            Fog00 = 14,
            Fog01 = 15,
            Fog02 = 16,
            Fog03 = 17,
            Fog04 = 18,
            Fog05 = 19,
            Roots00 = 20,
            Roots01 = 21,
            Roots02 = 22,
            Roots03 = 23,
            Roots04 = 24,
            Roots05 = 25,
            Stone00 = 26,
            Stone01 = 27,
            Stone02 = 28,
            Stone03 = 29,
        }

        // Set four
        public enum Type4
        {
            /// <summary>
            /// Only the Gap names are tested, and only when decorid is 1; every frame of decorid 0
            /// becomes an overlay whatever its name.
            /// </summary>
            Pipes = 0,
            Door = 1,
            Fan00 = 2,
            Fan01 = 3,
            Gap00 = 4,
            Gap01 = 5,
            Gap02 = 6,
            Gap03 = 7,
            Shelf00 = 8,
            Shelf01 = 9,
            Shelf02 = 10,
            Shelf03 = 11,
            Sign00 = 12,
            Sign01 = 13,
            Vent00 = 14,
            Vent01 = 15,
        }

        // head to head set
        public enum Type5
        {
            /// <summary>
            /// Only Rip00 to Rip02 and Splat00 to Splat02 are tested in Init; the other names keep
            /// the default flags and depth.
            /// </summary>
            Banner00 = 0,
            Banner01 = 1,
            Vent00 = 2,
            Vent01 = 3,
            Rip00 = 4,
            Rip01 = 5,
            Rip02 = 6,
            Splat00 = 7,
            Splat01 = 8,
            Splat02 = 9,
        }

        // General (for all levels) ones
        public enum General
        {
            /// <summary>
            /// Frames of the single GfxMain.Map.decor strip, used when the general flag is set
            /// whatever the map's graphics set; only SpiderWeb, the two Point signs and the two
            /// lava blocks get special handling.
            /// </summary>
            SpiderWeb = 0,
            CrackSmall = 1,
            PointRight = 2,
            LavaBlock00 = 3,
            LavaBlock01 = 4,
            PointDown = 5,
            ShmooSign = 6
        }

        /// <summary>
        /// Bits read from one level byte; both may be set, and each bit adds its own SpriteEffects
        /// flag.
        /// </summary>
        public enum DecorFlags
        {
            None = 0,
            FlipHor = 1,
            FlipVer = 2
        }

        #region Fields
        // Store whether general or specific
        bool general;

        /// <summary>
        /// Phase in radians of the lava bob, seeded in Init and advanced by Update; no other frame
        /// uses it.
        /// </summary>
        float param;

        // ID of the decor, given the specific set, with frame within that set
        int decorid;

        // Flip ability
        DecorFlags decorflags;
        #endregion

        public override bool Popable
        {
            get { return false; }
        }

        public Decor(LevelReader reader, bool general, LevelData levdata)
            : base(reader, levdata)
        {
            // The background flag is cleared here and may be set again in Init, either by frame or
            // by the centre-tile test; NoCollide and Unmovable are always added.
            ab &= ~Flags.BackGround;
            ab |= (Flags.NoCollide | Flags.Unmovable);
            this.general = general;

            // Captured after the base constructor has set pos, this is the rest height that the
            // lava bob in Update swings around.
            startpos = pos;

            // The three bytes follow whatever the base constructor reads, in this order, so each
            // is 0 to 255; frame indexes texstrip in Init and decorid selects the strip within a
            // graphics set.
            frame = reader.ReadByte();
            decorid = reader.ReadByte();
            decorflags = (DecorFlags)reader.ReadByte();

            if ((decorflags & DecorFlags.FlipHor) != 0)
                effects |= SpriteEffects.FlipHorizontally;

            if ((decorflags & DecorFlags.FlipVer) != 0)
                effects |= SpriteEffects.FlipVertically;
        }

        public override void Init(Map map, GameObjects objects)
        {
            bool physical = false;

            if (general)
            {
                // General decor ignores decorid and always draws from this one strip.
                texstrip = GfxMain.Map.decor;

                // "Background" type things that use move net, but are rendered
                // behind the blocks
                if (frame == (int)General.SpiderWeb)
                    ab |= Flags.BackGround;

                // Rendering type stuff, like point signs, where render close
                // to tiles, but still foreground
                if ((General)frame == General.PointRight ||
                    (General)frame == General.PointDown)
                    ab |= Flags.ForeGround;

                // Scaling a random value by 2π gives the starting phase, so lava blocks placed
                // side by side need not bob in step.
                if ((General)frame == General.LavaBlock00)
                    param = MathHelper.TwoPi * Global.RndFloat();
                if ((General)frame == General.LavaBlock01)
                    param = MathHelper.TwoPi * Global.RndFloat();
            }
            else
            {
                if (map.GfxSet == 0)
                {
                    // decorid picks which strip of the set is used; the checks below test frame
                    // alone, so a name matches in any of the set's strips.
                    texstrip = GfxSet0.Map.decor[decorid];

                    // "Background" type things that use move net, but are rendered
                    // behind the blocks
                    if ((Type0)frame == Type0.BgOrnament00)
                    {
                        ab |= Flags.BackGround;
                        // Only this set-zero frame gets both BackGround and a depth; Window
                        // changes depth alone and Beam changes flags alone.
                        depth = 0.9f;
                    }

                    // Foreground, but part of the maze, so update move net
                    if ((Type0)frame == Type0.Beam)
                        ab |= Flags.ForeGround;

                    // BeamSupport takes the same flag as Beam plus its own depth.
                    if ((Type0)frame == Type0.BeamSupport)
                    {
                        ab |= Flags.ForeGround;
                        depth = 0.4f;
                    }

                    // Render at a different depth to other foreground objects
                    if ((Type0)frame == Type0.Window)
                    {
                        depth = 0.95f;
                    }
                }
                else if (map.GfxSet == 1)
                {
                    texstrip = GfxSet1.Map.decor[decorid];

                    if (decorid == 0)
                    {
                        // background objects
                        if ((Type1)frame == Type1.ClockFace ||
                            (Type1)frame == Type1.Bar)
                        {
                            ab |= Flags.BackGround;
                        }

                        if ((Type1)frame == Type1.Bar)
                            depth = 0.7f;
                        if ((Type1)frame == Type1.ClockFace)
                            depth = 0.6f;

                        // foreground overlaid objects
                        if ((Type1)frame == Type1.Wire ||
                            (Type1)frame == Type1.HangWire ||
                            (Type1)frame == Type1.WireMast ||
                            (Type1)frame == Type1.Raven00 ||
                            (Type1)frame == Type1.Raven01)
                        {
                            // Wires, masts and ravens get both ForeGround and Overlay, so the
                            // NoRotate step near the end of Init also applies to them.
                            ab |= Flags.ForeGround | Flags.Overlay;
                        }

                        if ((Type1)frame == Type1.Wire)
                            depth = 0.5f;
                        
                        // foreground diagonal objects
                        if ((Type1)frame == Type1.Grunge00 ||
                            (Type1)frame == Type1.Grunge01)
                        {
                            // Grunge, cracks and cogs share the same flags and depth; the two
                            // grunge frames are also marked physical further down.
                            ab |= Flags.ForeGround | Flags.Diag;
                            depth = 0.8f;
                        }

                        if ((Type1)frame == Type1.Crack00 ||
                            (Type1)frame == Type1.Crack01 ||
                            (Type1)frame == Type1.Crack02)
                        {
                            ab |= Flags.ForeGround | Flags.Diag;
                            depth = 0.8f;
                        }

                        if ((Type1)frame == Type1.Cog00 ||
                            (Type1)frame == Type1.Cog01)
                        {
                            ab |= Flags.ForeGround | Flags.Diag;
                            depth = 0.8f;
                        }
                    }
                    else if (decorid == 3)  // Overlay set
                    {
                        // Every frame of strip 3 takes this depth, with no flag changes.
                        depth = 0.95f;
                    }
                }
                else if (map.GfxSet == 2)
                {
                    texstrip = GfxSet2.Map.decor[decorid];

                    // Foreground diagonal objects
                    if ((Type2)frame >= Type2.SpiderWeb00 &&
                        (Type2)frame <= Type2.SpiderWeb03)
                    {
                        // Webs, cracks and black or white frames are all ForeGround and Diag,
                        // differing only in depth.
                        ab |= Flags.ForeGround | Flags.Diag;
                        depth = 0.6f;
                    }

                    if ((Type2)frame == Type2.Crack00 ||
                        (Type2)frame == Type2.Crack01)
                    {
                        ab |= Flags.ForeGround | Flags.Diag;
                        depth = 0.8f;
                    }

                    if ((Type2)frame >= Type2.FrameBlack00 &&
                        (Type2)frame <= Type2.FrameWhite01)
                    {
                        ab |= Flags.ForeGround | Flags.Diag;
                        depth = 0.7f;
                    }

                    // Frames rendered in front
                    if ((Type2)frame >= Type2.Frame00 &&
                        (Type2)frame <= Type2.Frame05)
                    {
                        // The plain frames and the ropes change depth only, keeping whatever flags
                        // the constructor left.
                        depth = 0.95f;
                    }

                    // Ropes rendered behind
                    if ((Type2)frame >= Type2.Rope00 &&
                        (Type2)frame <= Type2.Rope05)
                    {
                        depth = 0.3f;
                    }
                }
                else if (map.GfxSet == 3)
                {
                    texstrip = GfxSet3.Map.decor[decorid];

                    // Foreground objects
                    if ((Type3)frame == Type3.Tree00 ||
                        (Type3)frame == Type3.Tree01)
                    {
                        // Trees take ForeGround with no depth change, while hand, fog and stone
                        // frames take BackGround.
                        ab |= Flags.ForeGround;
                    }

                    // background objects
                    if ((Type3)frame == Type3.Hand)
                    {
                        ab |= Flags.BackGround;
                    }

                    if ((Type3)frame >= Type3.Fog00 &&
                        (Type3)frame <= Type3.Fog05)
                    {
                        ab |= Flags.BackGround;
                    }

                    if ((Type3)frame >= Type3.Stone00 &&
                        (Type3)frame <= Type3.Stone03)
                    {
                        ab |= Flags.BackGround;
                    }

                    // Roots rendered behind
                    if ((Type3)frame >= Type3.Roots00 &&
                        (Type3)frame <= Type3.Roots05)
                    {
                        depth = 0.4f;
                    }
                }
                else if (map.GfxSet == 4)
                {
                    texstrip = GfxSet4.Map.decor[decorid];

                    // Overlay decor
                    if (decorid == 0)
                    {
                        ab |= Flags.Overlay;
                    }

                    // foreground objects with physicality
                    if (decorid == 1 &&
                        ((Type4)frame == Type4.Gap00 ||
                         (Type4)frame == Type4.Gap01 ||
                         (Type4)frame == Type4.Gap02 ||
                         (Type4)frame == Type4.Gap03))
                    {
                        ab |= Flags.ForeGround | Flags.Diag;
                        depth = 0.8f;
                    }
                }
                else if (map.GfxSet == 5)
                {
                    texstrip = GfxSetHeadToHead.Map.decor[decorid];

                    // Foreground flags
                    if ((Type5)frame == Type5.Rip00 ||
                        (Type5)frame == Type5.Rip01 ||
                        (Type5)frame == Type5.Rip02)
                    {
                        ab |= Flags.ForeGround | Flags.Diag;
                        depth = 0.8f;
                    }

                    if ((Type5)frame == Type5.Splat00 ||
                        (Type5)frame == Type5.Splat01 ||
                        (Type5)frame == Type5.Splat02)
                    {
                        // Splats share the Rip flags but keep their default depth.
                        ab |= Flags.ForeGround | Flags.Diag;
                    }
                }
            }

            // Texture size in pixels over 32 gives the size in tiles, kept fractional by the float
            // cast; a 48 by 32 pixel frame gives 1.5 by 1.
            NormalSize = new Vector2(((float)texstrip[frame].Width) / 32,
                                    ((float)texstrip[frame].Height) / 32);

            // Set zero objects that are in the maze
            if (map.GfxSet == 0)
            {
                // && binds tighter than ||, so this reads as three inclusive ranges: Gap00 to
                // Gap02 (10 to 12), Grunge00 to Grunge05 (13 to 18) and GapTentacle00 to
                // GapTentacle01 (26 to 27).
                if ((Type0)frame >= Type0.Grunge00 &&
                    (Type0)frame <= Type0.Grunge05 ||
                    (Type0)frame >= Type0.Gap00 &&
                    (Type0)frame <= Type0.Gap02 ||
                    (Type0)frame >= Type0.GapTentacle00 &&
                    (Type0)frame <= Type0.GapTentacle01)
                {
                    if ((Type0)frame == Type0.GapTentacle00 ||
                        (Type0)frame == Type0.GapTentacle01)
                    {
                        // Tentacle gaps take 0.7, and the other grunge and gap frames take 0.9.
                        depth = 0.7f;
                    }
                    else
                    {
                        depth = 0.9f;
                    }

                    physical = true;
                }
            }

            // Set one foreground objects that are in maze
            if (map.GfxSet == 1)
            {
                if ((Type1)frame == Type1.Grunge00 ||
                    (Type1)frame == Type1.Grunge01)
                {
                    // Only the two grunge frames of set one are physical; they already carry
                    // ForeGround and Diag from above.
                    physical = true;
                }
            }

            // When physical, render behind the grid by updating the move
            // net on the centre of the sprite
            if (physical)
            {
                // Casting the centre to int picks the tile it lies in; for Pos (3.5, 2) and Size
                // (1, 1) the centre (4, 2.5) gives tile (4, 2).
                int x = (int)(Pos.X + (Size.X / 2));
                int y = (int)(Pos.Y + (Size.Y / 2));

                // Only a physical piece whose centre tile is open becomes BackGround; over a solid
                // tile it keeps its earlier flags.
                if (!map.SolidSquare(x, y))
                {
                    ab |= Flags.BackGround;
                }
            }

            // Stop rotation of objects that are overlay or foreground
            if ((ab & Flags.Overlay) != 0 || (ab & Flags.ForeGround) != 0)
                ab |= Flags.NoRotate;

            // The base class is initialised last, after every flag, depth and size for this decor
            // has been chosen.
            base.Init(map, objects);
        }

        public override GameObject.UpdateAction Update(Map map,
                                                            GameObjects objects)
        {
            if (general)
            {
                // param grows by 0.01 per update, so one full bob takes about 628 updates (2π /
                // 0.01); the height swings 0.3 above and below startpos.
                if ((General)frame == General.LavaBlock00)
                {
                    param += 0.01f;
                    pos.Y = startpos.Y + (float)(0.3 * Math.Sin(param));
                }

                if ((General)frame == General.LavaBlock01)
                {
                    param += 0.01f;
                    // The second lava block uses the same rate with a smaller swing of 0.2.
                    pos.Y = startpos.Y + (float)(0.2 * Math.Sin(param));
                }
            }

            return base.Update(map, objects);
        }
    }
}
