/*
 * Places a level entrance on the hex map and decides from one or two save games whether it is
 * locked, open or completed. The constructor reads the target level and the levels that connect to
 * it. Init sets the open state silently, while CheckDoorOpen opens the door with a sound and an
 * animation that Update drives and DrawForeGround renders. Update also animates a bouncing guide
 * arrow and a fading prompt. Draw layers the door pieces and uses different art for four listed
 * levels.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Shuggy
{
    class MapDoor : GameObject
    {
        /// <summary>
        /// These are parallel arrays for the trial build: the i-th entry of a LEVS array sits in
        /// the i-th area of the matching AREAS array, and the listed order is the unlock order.
        /// </summary>
        public static int[] QUEST_TRIAL_AREAS = new int[] { 0, 0, 0, 0, 0, 0, 0 };
        public static int[] QUEST_TRIAL_LEVS = new int[] { 8, 76, 52, 53, 18, 55, 123 };
        static int[] QUEST_TRIAL_COOP_AREAS = new int[] { 0, 3, 1, 1, 1 };
        static int[] QUEST_TRIAL_COOP_LEVS = new int[] { 0, 2, 4, 5, 11 };
        /// <summary>
        /// savegame1 is read only by the co-op checks, through LevelDoneCoop.
        /// </summary>
        private SaveGame savegame0;
        private SaveGame savegame1;
        private int level;
        private bool highlight;
        private float arrowpos;
        private float arrowvec, arrowsquish;
        private bool guidearrow;
        /// <summary>
        /// When false, IsOpen and DrawDoor test co-op completion across both saves.
        /// </summary>
        private bool quest = true;
        private bool opening;
        private bool open;
        /// <summary>
        /// Levels whose completion unlocks this door; an entry of -1 means the door is open from
        /// the start.
        /// </summary>
        private int[] connections;
        private int doortype0, doortype1;
        private float doorscale = 1;
        private bool shafts;
        private bool fadeout;
        private bool boss;
        private bool showrt;
        private float rtalpha;
        private float rtpos;
        public bool Quest
        {
            set
            {
                quest = value;
            }
        }
        public int Level
        {
            get
            {
                return level;
            }
        }
        public bool Highlight
        {
            set
            {
                // Only a change from unhighlighted to highlighted shows the prompt, and its bob
                // restarts only if the previous prompt had fully faded, so a quick re-highlight
                // doesn't make it jump.
                if (!highlight)
                {
                    if (value)
                    {
                        showrt = true;
                        if (rtalpha == 0)
                            rtpos = 0;
                    }
                }
                highlight = value;
                if (!highlight)
                    showrt = false;
            }
        }
        public bool GuideArrow
        {
            set
            {
                guidearrow = value;
            }
        }
        public bool Open
        {
            get { return open; }
        }
        public MapDoor(LevelReader reader, SaveGame save0, SaveGame save1, LevelData levdata)
            :
            base(reader, levdata)
        {
            ab |= Flags.RENDERED2 | Flags.RENDERED4;
            texstrip = GfxMain.HexMap.doorbits;
            frame = 2;
            origin = new Vector2(texstrip[0].Width / 2f, 120);
            renderOffset = new Vector2(0.5f, 1.0f);
            // The door is the tile it stands on (renderOffset is that tile's foot), not its art's size.
            NormalSize = Vector2.One;
            savegame0 = save0;
            savegame1 = save1;
            level = reader.ReadInt32();
            // These four level numbers use the larger boss door art with its own origin.
            if (level == 138 || level == 64 || level == 26 || level == 137)
            {
                boss = true;
                texstrip = GfxMain.HexMap.bigdoorbits;
                origin = new Vector2(texstrip[0].Width / 2f, 158);
            }
            // A count, followed by that many level numbers.
            connections = new int[reader.ReadInt32()];
            for (int i = 0; i < connections.Length; i++)
                connections[i] = reader.ReadInt32();
            // Random picks from 0 to 2 for the two area pieces that DrawDoor draws.
            doortype0 = Global.rnd.Next(3);
            doortype1 = Global.rnd.Next(3);

        }
        public override void Init(Map map, GameObjects objects)
        {
            // The state is set without sound or animation, so doors already unlocked when the map
            // loads simply appear open.
            open = IsOpen();
            base.Init(map, objects);
        }
        /// <summary>
        /// Returns true only on the call that unlocks the door. Later calls return false at once
        /// because open is already set, and a still-locked door returns false because opening is
        /// only set together with open.
        /// </summary>
        public bool CheckDoorOpen()
        {
            if (open)
                return false;
            open = IsOpen();
            if (open)
            {
                Global.soundman.PlaySound("UnlockDoor");
                opening = true;
                alpha = 0f;
            }
            return opening;
        }
        /// <summary>
        /// The door opens when any connection is -1 or any connected level is done, so an empty
        /// list keeps it locked. Trial builds ignore the connections and use the fixed unlock chain
        /// instead.
        /// </summary>
        private bool IsOpen()
        {
            if (Global.Trial)
                return IsOpenTrial();
            for (int i = 0; i < connections.Length; i++)
            {
                if (connections[i] == -1)
                    return true;
                if (!quest)
                {
                    if (savegame0.LevelDoneCoop(savegame1, connections[i]))
                        return true;
                }
                else
                {
                    if (savegame0.LevelDone(quest, connections[i]))
                        return true;
                }
            }
            return false;
        }
        /// <summary>
        /// In trial builds the first listed level is always open, and each later one opens once the
        /// level before it is done. For quest, level 76 opens after level 8, and a level that isn't
        /// in the list stays locked.
        /// </summary>
        private bool IsOpenTrial()
        {
            int[] a;
            if (quest)
                a = QUEST_TRIAL_LEVS;
            else
                a = QUEST_TRIAL_COOP_LEVS;
            if (level == a[0])
                return true;
            for (int i = 0; i < a.Length - 1; i++)
            {
                if (level == a[i + 1])
                    if (savegame0.LevelDone(quest, a[i]))
                        return true;
            }
            return false;
        }
        /// <summary>
        /// Finds the first trial level not yet done, in unlock order, and returns it with its area;
        /// both outputs are -1 once every listed level is done.
        /// </summary>
        public static void NextLevel(SaveGame savegame, bool quest, out int area, out int level)
        {
            int[] a, b;
            if (quest)
            {
                a = QUEST_TRIAL_LEVS;
                b = QUEST_TRIAL_AREAS;
            }
            else
            {
                a = QUEST_TRIAL_COOP_LEVS;
                b = QUEST_TRIAL_COOP_AREAS;
            }
            for (int i = 0; i < a.Length; i++)
                if (!savegame.LevelDone(quest, a[i]))
                {
                    area = b[i];
                    level = a[i];
                    return;
                }
            area = -1;
            level = -1;
        }
        public override UpdateAction Update(Map map, GameObjects objects)
        {
            if (opening)
            {
                // Eases the scale toward 2 by 2% of the remaining gap per update, so the door
                // grows quickly and then settles.
                doorscale += (2f - doorscale) * 0.02f;
                if (!fadeout)
                {
                    // Alpha rises by 0.01 per update. Past 0.4, after about 41 updates, light
                    // shafts are spawned once at the door top, one tile higher for a boss door.
                    // Past 1 alpha clamps and the fade-out starts.
                    alpha += 0.01f;
                    if (alpha > 0.4f && !shafts)
                    {
                        Vector2 pos2 = TopCentre;
                        shafts = true;
                        if (boss)
                            pos2.Y -= 1;
                        objects.all.Add(new LightShafts(pos2, new Vector2(0.12f), true, Color.White, 100, levdata));
                    }
                    if (alpha > 1f)
                    {
                        alpha = 1f;
                        fadeout = true;
                    }
                }
                else
                {
                    // Fading at 0.05 per update takes about 21 updates to drop below 0 and end the
                    // opening.
                    alpha -= 0.05f;
                    if (alpha < 0f)
                        opening = false;
                }
            }
            if (guidearrow)
            {
                // The arrow falls under a pull of 0.01 per update. On reaching 0 it stops and
                // squishes while arrowsquish runs from Pi down to 0 in steps of 0.2, about 16
                // updates, and then it is thrown upward at -0.2.
                if (arrowsquish > 0f)
                {
                    if ((arrowsquish -= 0.2f) < 0f)
                    {
                        arrowsquish = 0f;
                        arrowvec = -0.2f;
                    }
                }
                else
                {
                    arrowvec += 0.01f;
                    if ((arrowpos += arrowvec) > 0)
                    {
                        arrowpos = 0;
                        arrowsquish = MathHelper.Pi;
                    }
                }
            }
            // The prompt fades in or out at 0.05 per update, clamped to 0..1, while rtpos keeps
            // advancing its bob phase.
            if (showrt)
            {
                if ((rtalpha += 0.05f) > 1f)
                    rtalpha = 1f;
            }
            else
                if ((rtalpha -= 0.05f) < 0f)
                    rtalpha = 0f;
            rtpos += 0.08f;
            return base.Update(map, objects);
        }
        public override void Draw(RenderOpts render, Map map)
        {
            if (boss)
            {
                DrawBossDoor(map, render.masked);
                return;
            }
            DrawDoor(map, render.masked);
        }
        /// <summary>
        /// Stacks the frame, the highlight, one state sprite and two random area pieces at one
        /// position, each at a lower depth. The state sprite is the completed art when the target
        /// level is done, the open art when the door is unlocked, and otherwise entry 6 of this
        /// map's door_areas set.
        /// </summary>
        private void DrawDoor(Map map, SpriteBatch batch)
        {
            Map.RenderArgs a = new Map.RenderArgs(batch);
            a.origin = origin.Value;
            a.pos = pos + renderOffset.Value;
            a.shugtex = texstrip[0];
            a.depth = 0.9f;
            map.DrawOnMap(ref a);
            if (highlight)
            {
                a.shugtex = texstrip[3];
                a.depth = 0.8f;
                map.DrawOnMap(ref a);
            }
            a.depth = 0.7f;
            if ((quest && savegame0.LevelDone(true, level)) || (!quest && savegame0.LevelDoneCoop(savegame1, level)))
            {
                a.shugtex = texstrip[2];
                map.DrawOnMap(ref a);
            }
            else
            {
                if (open)
                {
                    a.shugtex = texstrip[1];
                    map.DrawOnMap(ref a);
                }
                else
                {
                    a.shugtex = GfxMain.HexMap.door_areas[map.GfxSet][6];
                    map.DrawOnMap(ref a);
                }
            }
            a.depth = 0.6f;
            // The area pieces come from entries 0-2 and 3-5, picked by doortype0 and doortype1.
            a.shugtex = GfxMain.HexMap.door_areas[map.GfxSet][doortype0];
            map.DrawOnMap(ref a);
            a.depth = 0.5f;
            a.shugtex = GfxMain.HexMap.door_areas[map.GfxSet][3 + doortype1];
            map.DrawOnMap(ref a);
        }
        /// <summary>
        /// Boss doors follow the same layering with their own strip. bigdoors holds four entries
        /// per graphics set: +1 is the locked door and +3 is the piece drawn last.
        /// </summary>
        private void DrawBossDoor(Map map, SpriteBatch batch)
        {
            Map.RenderArgs a = new Map.RenderArgs(batch);
            a.origin = origin.Value;
            a.pos = pos + renderOffset.Value;
            if (highlight)
            {
                a.shugtex = texstrip[2];
                a.depth = 0.9f;
                map.DrawOnMap(ref a);
            }
            a.depth = 0.7f;
            if (savegame0.LevelDone(quest, level))
            {
                a.shugtex = texstrip[1];
                map.DrawOnMap(ref a);
            }
            else
            {
                if (open)
                {
                    a.shugtex = texstrip[0];
                    map.DrawOnMap(ref a);
                }
                else
                {
                    a.shugtex = GfxMain.HexMap.bigdoors[map.GfxSet * 4 + 1];
                    map.DrawOnMap(ref a);
                }
            }
            a.depth = 0.6f;
            a.shugtex = GfxMain.HexMap.bigdoors[map.GfxSet * 4 + 3];
            map.DrawOnMap(ref a);
        }
        public override void DrawForeGround(RenderOpts render, Map map, bool overlay)
        {
            // Nothing is drawn in the overlay pass.
            if (overlay)
                return;
            if (guidearrow)
            {
                Map.RenderArgs arrowa = new Map.RenderArgs(render.masked);
                // The arrow is rotated by Pi to point down and hung 2 tiles above the door foot,
                // then raised by arrowpos, which stays at or below 0. The squish widens it by up
                // to 20% while shortening it by the same amount.
                arrowa.pos = pos + renderOffset.Value;
                arrowa.shugtex = GfxMain.guidearrow[0];
                arrowa.pos.Y -= 2;
                arrowa.angle = MathHelper.Pi;
                arrowa.origin = new Vector2(arrowa.shugtex.Value.Width / 2f, 0);
                arrowa.depth = 0.8f;
                arrowa.pos.Y += arrowpos;
                arrowa.scale = new Vector2(1 + 0.2f * (float)Math.Sin(arrowsquish), 1 - 0.2f * (float)Math.Sin(arrowsquish));

                map.DrawOnMap(ref arrowa);
            }
            // The locked door sprite is drawn scaled by doorscale, with the default tint until
            // fadeout starts and at alpha after that; a second sprite over it always follows
            // alpha.
            if (opening)
            {
                Map.RenderArgs wea = new Map.RenderArgs(render.masked);
                if (fadeout)
                    wea.tint = new Color(new Vector4(1, 1, 1, alpha));

                if (boss)
                {
                    wea.shugtex = GfxMain.HexMap.bigdoors[map.GfxSet * 4 + 1];
                    wea.pos = pos + new Vector2(0.5f, 0.125f);
                    wea.origin = new Vector2(96, 130);
                    wea.depth = 0.3f;
                    wea.scale = new Vector2(doorscale);
                    map.DrawOnMap(ref wea);
                    wea.shugtex = GfxMain.HexMap.bigdoors[map.GfxSet * 4 + 2];
                    wea.tint = new Color(new Vector4(1, 1, 1, alpha));
                    wea.depth = 0.2f;
                    map.DrawOnMap(ref wea);
                }
                else
                {
                    wea.shugtex = GfxMain.HexMap.door_areas[map.GfxSet][6];
                    wea.pos = pos + renderOffset.Value;
                    wea.origin = origin.Value;
                    wea.depth = 0.3f;
                    wea.scale = new Vector2(doorscale);
                    map.DrawOnMap(ref wea);
                    wea.shugtex = GfxMain.HexMap.door_areas[map.GfxSet][7];
                    wea.tint = new Color(new Vector4(1, 1, 1, alpha));
                    wea.depth = 0.2f;
                    map.DrawOnMap(ref wea);
                }
            }
        }
        /// <summary>
        /// Draws the prompt image centred above the door at rtalpha opacity, its bottom bobbing
        /// between 1.5 and 2.5 tiles up as |sin(rtpos)| cycles.
        /// </summary>
        private void DrawRT(Map map, SpriteBatch batch)
        {
            Map.RenderArgs a = new Map.RenderArgs(batch);
            a.shugtex = GfxMenu.Tutorial.images[3];
            a.origin = new Vector2(a.shugtex.Value.Width / 2, a.shugtex.Value.Height);
            a.tint = new Color(new Vector4(1, 1, 1, rtalpha));
            a.pos = pos;
            a.pos.X += 0.5f;
            a.pos.Y -= (float)(1.5 + Math.Abs(Math.Sin(rtpos)));
            a.depth = 0.1f;
            map.DrawOnMap(ref a);
        }
    }

}
