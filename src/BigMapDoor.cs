/*
 * Places a large area door on the hex map that unlocks once enough levels are complete, and can
 * also act as an on-screen cutaway copy of a partner door. Init picks the star requirement from
 * the global tables and links the door to another BigMapDoor of the same area. CheckDoorOpen
 * detects the moment the door unlocks and starts an opening animation that Update runs: alpha
 * fades up and then down, the door scale grows, light shafts spawn and the key icon fades. The
 * draw methods read that state. While opening, a cutaway door slides toward a screen corner if its
 * partner is off screen, and slides away otherwise.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Shuggy
{
    class BigMapDoor : GameObject
    {
        /// <summary>
        /// Must be set before Init, which uses it to choose the quest or coop star table; it also
        /// switches IsOpen and DoorActivated between quest and coop rules.
        /// </summary>
        public bool Quest { set { quest = value; } }
        public bool Highlight { set { highlight = value; } }
        public bool Open { get { return open; } }
        public int Area { get { return area; } }
        public int Stars { get { return stars; } }
        public bool CutAway { get { return cutaway; } }

        /// <summary>
        /// savegame0 drives quest progress; savegame1 is passed to NumComplete only for the coop
        /// count.
        /// </summary>
        SaveGame savegame0, savegame1;

        bool highlight;
        bool quest = true;
        /// <summary>
        /// opening is true from the unlock moment until the fade-out alpha drops below zero; open
        /// marks the door as unlocked.
        /// </summary>
        bool opening, open;
        int area, stars;
        bool cutaway;
        int doortype;
        /// <summary>
        /// Key icon alpha, reduced by 0.01 per update while opening and clamped at 0.
        /// </summary>
        float keyalpha = 1f;
        /// <summary>
        /// Scale of the opening overlay, eased from 1 toward 2.
        /// </summary>
        float doorscale = 1f;
        LightShafts lights;
        bool shafts;
        bool fadeout;
        float keywave;
        /// <summary>
        /// Another BigMapDoor with the same area, found in Init; if there are several, the last one
        /// in the object list is kept.
        /// </summary>
        BigMapDoor match;

        public BigMapDoor(LevelReader reader, SaveGame save0, SaveGame save1, LevelData levdata)
        : base(reader, levdata)
        {
            // Area is read before stars, the order EditorBigMapDoor.Save writes them after the
            // base data; the stars read here are replaced in Init.
            area = reader.ReadInt32();
            stars = reader.ReadInt32();
            savegame0 = save0;
            savegame1 = save1;
        }

        public BigMapDoor(SaveGame save0, SaveGame save1, int area, LevelData levdata)
        : base(levdata)
        {
            this.area = area;
            savegame0 = save0;
            savegame1 = save1;
            cutaway = true;

            // With a null map no partner can be tested and opening is still false, so pos starts
            // at the off-screen point (screenWidth + 200, screenHeight * 0.2) until Update
            // converts through ScreenToWorld.
            pos = GetCutAwayPos(null);
        }

        public override void Init(Map map, GameObjects objects)
        {
            ab |= Flags.Unmovable;
            texstrip = GfxMain.HexMap.bigdoorbits;
            origin = new Vector2(texstrip[0].Width / 2f, 158);
            renderOffset = new Vector2(1, 2);
            NormalSize = new Vector2(2, 2);

            // Overwrites any stars read from the level, so the requirement always comes from the
            // global table indexed by area.
            if (quest)
                stars = Global.AREA_STARS_QUEST[area];
            else
                stars = Global.AREA_STARS_COOP[area];

            // Selects graphics: each door type owns bigdoors frames doortype * 4 to doortype * 4 +
            // 3.
            doortype = area;

            // door begins open if savegame is good (shouldn't happen?)
            open = IsOpen();

            // Uses IsOpen directly rather than CheckDoorOpen, so a door that starts open plays no
            // sound or animation.
            base.Init(map, objects);

            // find partner door
            for (int i = 0; i < objects.all.Count; i++)
            {
                BigMapDoor door = objects.all[i] as BigMapDoor;

                // The door != this test stops the door from matching itself.
                if (door != null && door != this && door.Area == area)
                    match = door;
            }
        }

        /// <summary>
        /// Returns true only on the call where the door turns from closed to open; a still-locked
        /// door returns false because opening is only set once open becomes true.
        /// </summary>
        public bool CheckDoorOpen()
        {
            // if door already open, do absolutely nothing - returns false
            if (open)
                return false;

            // returns true if door is now open - triggers other door's 'CheckDoorOpen' function
            open = IsOpen();

            if (open)
            {
                Global.soundman.PlaySound("UnlockDoor");
                opening = true;
                // Alpha restarts at 0 so the opening overlay fades in from nothing.
                alpha = 0;
            }

            return opening;
        }

        bool IsOpen()
        {
            // Trial mode never opens a door. Quest doors need DoorActivated, and savegame0's
            // completed count must be at or above stars; coop doors compare the count NumComplete
            // gives when passed savegame1.
            if (Global.Trial)
                return false;

            if (quest)
            {
                if (!DoorActivated())
                    return false;

                return savegame0.NumComplete() >= stars;
            }
            else
                return savegame0.NumComplete(savegame1) >= stars;
        }

        public override GameObject.UpdateAction Update(Map map, GameObjects objects)
        {
            if (cutaway)
            {
                Vector2 screenpos = GetCutAwayPos(map);
                Vector2 cutawaypos = map.ScreenToWorld(screenpos);

                // Moves an eighth of the remaining distance each update (80 units away becomes
                // 70), so the cutaway glides, and the light shafts are dragged along with it.
                pos += (cutawaypos - pos) / 8f;

                if (lights != null)
                    lights.Pos = pos;
            }

            if (opening)
            {
                // Eases scale by a fiftieth of the gap toward 2: from 1 it becomes 1.02, then
                // about 1.0396.
                doorscale += (2 - doorscale) * 0.02f;

                if (!fadeout)
                {
                    // The fade-in takes about 100 updates at 0.01 each. Shafts spawn once, the
                    // first time alpha passes 0.4 (around the 41st update), and are added to the
                    // shared object list.
                    alpha += 0.01f;

                    if (alpha > 0.4f && !shafts)
                    {
                        shafts = true;
                        lights = new LightShafts(TopCentre, new Vector2(0.18f), true, Color.White, 100, levdata);
                        objects.all.Add(lights);
                    }

                    if (alpha > 1)
                    {
                        alpha = 1;
                        fadeout = true;
                    }
                }
                else
                {
                    // The fade-out is five times faster, about 20 updates from 1 to below 0. After
                    // that opening ends, which stops the key count and the opening layers from
                    // drawing.
                    alpha -= 0.05f;

                    if (alpha < 0)
                        opening = false;
                }

                if ((keyalpha -= 0.01f) < 0)
                    keyalpha = 0;
            }

            // Advances on every update, opening or not, and swings the key icon by 0.5 *
            // sin(keywave) radians.
            keywave += 0.1f;

            return base.Update(map, objects);
        }

        /// <summary>
        /// Returns a screen-space target; the partner counts as visible when its centre, converted
        /// to screen space, lies within the screen bounds.
        /// </summary>
        Vector2 GetCutAwayPos(Map map)
        {
            bool visible = false;

            // keep the cutaway on screen while opening if the other door is not visible, otherwise move it off screen
            // to do this, we need the map parameter

            if (match != null && map != null)
            {
                Vector2 p = map.WorldToScreen(match.Centre);
                if (p.X >= 0 && p.X < Global.screenWidth && p.Y >= 0 && p.Y < Global.screenHeight)
                    visible = true;
            }

            if (opening && !visible)
                return new Vector2(Global.screenWidth * 0.85f, Global.screenHeight * 0.2f);

            // Whenever the cutaway is not held on screen, any light shafts are flagged to die, so
            // they end as the door starts leaving.
            if (lights != null)
                lights.Die = true;

            return new Vector2(Global.screenWidth + 200, Global.screenHeight * 0.2f);
        }

        /// <summary>
        /// Non-cutaway doors draw in the normal passes: the door in the background, the key count
        /// in the midground and the area name in the foreground. A cutaway draws all three only in
        /// the foreground overlay pass.
        /// </summary>
        public override void DrawBackGround(RenderOpts render, Map map, bool overlay)
        {
            if (!overlay && !cutaway)
                DrawDoor(render, map);
        }

        public override void DrawMidGround(RenderOpts render, Map map, bool overlay)
        {
            if (!overlay && !cutaway)
                DrawKeyCount(render, map);
        }

        public override void DrawForeGround(RenderOpts render, Map map, bool overlay)
        {
            if (!overlay && !cutaway)
                DrawAreaName(render, map);

            if (overlay && cutaway)
            {
                DrawDoor(render, map);
                DrawKeyCount(render, map);
                DrawAreaName(render, map);
            }
        }

        void DrawDoor(RenderOpts render, Map map)
        {
            Map.RenderArgs args = new Map.RenderArgs(render.masked);
            args.origin = (Vector2)origin;
            args.pos = pos + (Vector2)renderOffset;

            // The highlight frame is drawn at depth 0.9 and the door frame at 0.8.
            if (highlight)
            {
                args.shugtex = texstrip[2];
                args.depth = 0.9f;
                map.DrawOnMap(ref args);
            }

            args.shugtex = GfxMain.HexMap.bigdoors[doortype * 4];
            args.depth = 0.8f;
            map.DrawOnMap(ref args);

            args.depth = 0.7f;
            // Frame +0 is always drawn, and frame +1 only while closed; DrawAreaName reuses +1 and
            // +2 during the opening animation.
            if (!open)
            {
                args.shugtex = GfxMain.HexMap.bigdoors[doortype * 4 + 1];
                map.DrawOnMap(ref args);
            }
        }

        void DrawKeyCount(RenderOpts render, Map map)
        {
            if (Global.Trial) return;
            // Shown only for activated doors outside trial mode; it stays during the opening
            // animation so it can fade out with keyalpha.
            if (!DoorActivated()) return;

            if (!open || opening)
            {
                Map.RenderArgs args = new Map.RenderArgs(render.masked);
                args.pos = pos + (Vector2)renderOffset;
                // The icon sits 5 world units above the door, and the star count text is drawn at
                // that same point converted to screen space.
                args.pos.Y -= 5;
                args.shugtex = GfxMain.smallkeys[doortype];
                args.origin = args.shugtex.Value.Centre;
                args.tint = new Color(new Vector4(1, 1, 1, keyalpha));
                args.depth = 0.95f;
                args.angle = 0.5f * (float)Math.Sin(keywave);

                map.DrawOnMap(ref args);

                TextMan.DrawFlags flags = (TextMan.DrawFlags)(1 + 4);
                Vector2 screenpos = map.WorldToScreen(args.pos);

                TextMan.DrawText(args.batch, screenpos, stars.ToString(), args.tint, map.Scale, 0.94f, flags, true);
            }
        }

        void DrawAreaName(RenderOpts render, Map map)
        {
            Map.RenderArgs args = new Map.RenderArgs(render.masked);
            args.shugtex = GfxMenu.button_banner[1];
            args.origin = new Vector2(args.shugtex.Value.Width / 2f, 8);
            args.pos = pos + new Vector2(1, 2);
            args.scale = new Vector2(0.8f, 0.8f);
            args.depth = 0.6f;
            map.DrawOnMap(ref args);

            string text = "";

            // Areas 0 to 4 have names; any other area leaves the banner text empty.
            if (area == 0) text = TextMan.GetString("ZONE_DUNGEON");
            if (area == 1) text = TextMan.GetString("ZONE_CLOCKTOWER");
            if (area == 2) text = TextMan.GetString("ZONE_GALLERY");
            if (area == 3) text = TextMan.GetString("ZONE_GRAVEYARD");
            if (area == 4) text = TextMan.GetString("ZONE_BOILERROOM");

            args.pos.Y += 1.1f;
            Vector2 screenpos = map.WorldToScreen(args.pos);

            TextMan.DrawText(args.batch, screenpos, text, Color.Black, 0.8f * map.Scale, 0.5f, (TextMan.DrawFlags)(1 + 4), false);

            // The remaining layers are drawn only during the opening animation.
            if (!opening) return;

            args.shugtex = GfxMain.HexMap.bigdoors[doortype * 4 + 1];
            // While fading in, this layer keeps the tint left in args from the banner draw, and
            // during fade-out it fades with alpha; it grows with doorscale about a fixed origin.
            if (fadeout)
                args.tint = new Color(new Vector4(1, 1, 1, alpha));
            args.pos = pos + new Vector2(1, 2 - 0.875f);
            args.origin = new Vector2(96, 130);
            args.depth = 0.3f;
            args.scale = new Vector2(doorscale, doorscale);
            map.DrawOnMap(ref args);

            args.shugtex = GfxMain.HexMap.bigdoors[doortype * 4 + 2];
            // This layer follows alpha in both phases, so it rises to full and then falls back.
            args.tint = new Color(new Vector4(1, 1, 1, alpha));
            args.depth = 0.2f;
            map.DrawOnMap(ref args);
        }

        bool DoorActivated()
        {
            // Coop doors are always active. Quest doors for areas 2, 3 and 1 each need one
            // specific level marked done in savegame0, and other areas are always active.
            if (!quest) return true;

            if (area == 2 && !savegame0.LevelDone(true, 138)) return false;
            if (area == 3 && !savegame0.LevelDone(true, 64)) return false;
            if (area == 1 && !savegame0.LevelDone(true, 26)) return false;

            return true;
        }
    }
}
