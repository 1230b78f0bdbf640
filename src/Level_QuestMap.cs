/*
 * Runs the single-player quest map, where all progress lives in savegame0. StoreLevelList fills
 * the static level info and ordered list that InitScene and the completion checks read. Scenes
 * chain through shared fields: MoveToArea, OverToYou and WonTheLevel leave a comic, upsell or
 * credits scene in cutscene. Update or BackToYou hands that scene over, and BackToYou clears it
 * when control returns, then chooses what follows: credits, the main menu, the next area map, or
 * nothing. In the trial, a countdown set by CheckAchievements later opens a TrialAchievement panel
 * that Update and DrawOverlay run until it is dismissed.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;

namespace Shuggy
{
    class Level_QuestMap : Level_Map
    {
        /// <summary>
        /// Stays None until the last story comic is queued. RollNext makes the next return start
        /// Credits, and Rolling sends the return after that to the main menu.
        /// </summary>
        private enum CreditType
        {
            None, RollNext, Rolling
        }

        /// <summary>
        /// Fixed order of quest level numbers; while it is null, InitScene puts the map in demo
        /// mode.
        /// </summary>
        private static List<int> levels;
        private static LevelInfo[] questinfo;
        public static List<int> LevelList { get { return levels; } }
        public static LevelInfo[] QuestInfo { get { return questinfo; } }

        public static void StoreLevelList()
        {
            questinfo = LoadInfo(@"maps\main\", Global.QUEST_LEVEL_COUNT);

            int [] levs = new int[] { 99, 76, 55, 20, 21,
2, 8, 12, 7, 114, 
71, 44, 89, 53, 14,
52, 18, 123, 11, 74,
31, 121, 3, 77, 83,
54, 63, 84, 93, 95, 138, 
75, 30, 79, 39, 104,
29, 42, 60, 96, 139, 
6, 78, 24, 33, 88,
130, 25, 108, 70, 110,
105, 61, 106, 59,
112, 107, 4, 122, 113,
73, 69, 64, 
22, 72, 56, 124, 115,
150, 91, 
136, 92, 36, 27, 50,
51, 62, 34, 82, 26,
81, 38, 101, 100, 
102, 41, 37, 49, 35,
80, 48, 90, 143,
126, 133, 
15, 128, 118, 98,
131, 129,
116, 9, 132, 137, 87,
127, 135, 134, 103,
94, 119, 140,
43, 125, 40
                };

            levels = new List<int>(levs);
        }

        public Level_QuestMap(string area, int fromarea)
        {
            init_area = area;
            init_fromarea = fromarea;
        }

        private string init_area;
        private int init_fromarea;

        public override void InitScene()
        {
            base.InitScene();

            string dir = @"maps\main\";
            string map = dir + init_area + ".map";

            // The quest is always single player, with Shuggy and Grebly in the two character
            // slots.
            Global.twoplayer = false;
            Global.playchars[0] = (int)Global.CHARACTERS.Shuggy;
            Global.playchars[1] = (int)Global.CHARACTERS.Grebly;

            //if there is no level list, don't save progress
            if (levels == null)
            {
                demo = true;
            }

            Init(map, null);
            levelsinfo = questinfo;
            // Best times come from savegame0 alone, and entries with null info are skipped.
            for (int i = 0; levelsinfo != null && i < Global.QUEST_LEVEL_COUNT; ++i)
            {
                if (levelsinfo[i] != null)
                    levelsinfo[i].besttime = GameScene.savegame0.LevelTime(true, i);
            }
            InitLevelMap(init_fromarea, true);
            // Guide arrows are set once the level map is built.
            FindNextLevel();
        }


        protected override void CreateLevel(int levelnum)
        {
            Level.StartInfo si = null;
            // Only the reload path has a previous level; its map centre and scale carry into the
            // new level.
            if (level != null)
            {
                si = new Level.StartInfo();
                si.mapcentre = level.map.Centre;
                si.mapscale = level.map.Scale;
            }

            Input.SetVibratePlayers(1);
            level = new Level_Normal(levelnum, si);

            // A level already done in the quest is capped at its saved time.
            if (GameScene.savegame0.LevelDone(true, levelnum))
            {
                level.SetTimeLimit(GameScene.savegame0.LevelTime(true, levelnum), false);
            }
        }

        /// <summary>
        /// Holds the scene that is waiting or showing. Update returns it while it is set, and
        /// BackToYou treats a non-null value as a return from that scene.
        /// </summary>
        private GameScene cutscene;

        private CreditType credits;

        protected override void MoveToArea(int area)
        {
            // The first visit to areas 1 to 4 outside the trial marks the area open and queues its
            // comic, so the comic plays before the new map. Area 0 is opened through OverToYou and
            // BackToYou instead.
            if (area == 4 && !GameScene.savegame0.AreaOpen(4) && !Global.Trial)
            {
                GameScene.savegame0.MarkAreaOpen(4);
                cutscene = new ComicView(2);
            }
            if (area == 2 && !GameScene.savegame0.AreaOpen(2) && !Global.Trial)
            {
                GameScene.savegame0.MarkAreaOpen(2);
                cutscene = new ComicView(4);
            }
            if (area == 3 && !GameScene.savegame0.AreaOpen(3) && !Global.Trial)
            {
                GameScene.savegame0.MarkAreaOpen(3);
                cutscene = new ComicView(6);
            }
            if (area == 1 && !GameScene.savegame0.AreaOpen(1) && !Global.Trial)
            {
                GameScene.savegame0.MarkAreaOpen(1);
                cutscene = new ComicView(8);
            }


            // Each area updates rich presence and builds the next map, using the current GfxSet as
            // its fromarea. When a comic was queued, BackToYou returns this map after the comic
            // closes.
            if (area == 0)
            {
                ProfileSignInCheck.ChangeRichPresence(ProfileSignInCheck.PresenceType.PlayingSinglePlayer_dungeon);
                nextmap = new Level_QuestMap("dungeon",  map.GfxSet);
            }
            if (area == 1)
            {
                ProfileSignInCheck.ChangeRichPresence(ProfileSignInCheck.PresenceType.PlayingSinglePlayer_clocktower);
                nextmap = new Level_QuestMap("clocktower",  map.GfxSet);
            }
            if (area == 2)
            {
                ProfileSignInCheck.ChangeRichPresence(ProfileSignInCheck.PresenceType.PlayingSinglePlayer_gallery);
                nextmap = new Level_QuestMap("gallery", map.GfxSet);
            }
            if (area == 3)
            {
                ProfileSignInCheck.ChangeRichPresence(ProfileSignInCheck.PresenceType.PlayingSinglePlayer_graveyard);
                nextmap = new Level_QuestMap("graveyard", map.GfxSet);
            }
            if (area == 4)
            {
                ProfileSignInCheck.ChangeRichPresence(ProfileSignInCheck.PresenceType.PlayingSinglePlayer_boilerroom);
                nextmap = new Level_QuestMap("boilerroom", map.GfxSet);
            }
        }

        /// <summary>
        /// achievecount counts Update calls down to building the TrialAchievement panel; achieve
        /// holds that panel while it is up.
        /// </summary>
        private TrialAchievement achieve;
        private int achievecount;
		
		public override GameScene.Result Update()
		{
			// A pending scene is handed over on every update until BackToYou clears it.
			if (cutscene != null)
			{
				return new GameScene.Result(cutscene, GameScene.Result.Transition.CircleOut);
			}

            if (achievecount > 0)
            {
                // Example: CheckAchievements sets 100, so the panel is built on the hundredth
                // Update after that.
                if (--achievecount == 0)
                {
                    achieve = new TrialAchievement();
                }
            }

            // While the panel is up, the base update is skipped and null is returned, so the map
            // waits behind it.
            if (achieve != null)
            {
            	if (achieve.Update())
            	{
            		// Once the game is no longer a trial, guide arrows and doors are refreshed for
            		// the full game. pickstorage is raised if device0 is null.
            		if (!Global.Trial)
            		{
            			//could be finished already, as we're checking this every time we come back from
						//an update... it's not really an issue, as if this is true nothing else appears!
            			FindNextLevel();
            			UpdateOpenDoors();
            			GameScene.savegame0.UnlockedFullGame();//mark that you unlocked the game
            			if (device0 == null)
							pickstorage = true;
            		}

            		achieve = null;
            	}
				
                return null;
            }
			
			return base.Update();
		}

        protected override Level.UpdateAction UpdateInternal()
        {
            LaunchTutorial(SaveGame.Tutorial.Initial, false, true);

            return base.UpdateInternal();
        }

        protected override void DrawOverlay()
        {
            base.DrawOverlay();
            
            // Drawn after the base overlay, so the panel sits on top.
            if (achieve != null) achieve.Draw();
        }

        public override GameScene.Result OverToYou()
        {
            // Until area 0 is open, the map first shows comic 0. When that returns, BackToYou
            // opens area 0 and shows comic 1.
            if (!GameScene.savegame0.AreaOpen(0))
            {
                cutscene = new ComicView(0);
                return new GameScene.Result( cutscene, GameScene.Result.Transition.CircleOut);
            }
            else
            {
                return base.OverToYou();
            }
        }

        public override GameScene.Result BackToYou()
        {
            // Guide arrows are refreshed on every return, before any branch.
            FindNextLevel();

            // A non-null cutscene means control is back from a comic, upsell or credits scene.
            if (cutscene != null)
            {
                cutscene = null;

                //if rolling credits, come back to center of map
                if (credits == CreditType.RollNext)
                {
                    // Trace after the last story comic: RollNext becomes Rolling and Credits(true)
                    // runs; when it returns, Rolling sends play to the main menu.
                    credits = CreditType.Rolling;
                    cutscene = new Credits(true);
                    return new GameScene.Result(cutscene, GameScene.Result.Transition.CircleOut);
                }
                else if (credits == CreditType.Rolling)
                {
                    return new GameScene.Result(GameScene.Result.Value.MainMenu, GameScene.Result.Transition.CircleIn);
                }

                // Turns the key back on after WonTheLevel disabled it for the comic.
                if (Global.keywon != null)
                    Global.keywon.Enabled = true;

                if (nextmap != null)
                {
                    return new GameScene.Result(nextmap, GameScene.Result.Transition.CircleOut, false);
                }
                else
                {
                    //if area was locked, open whole area and show a new cut scene
                    if (!GameScene.savegame0.AreaOpen(0))
                    {
                        GameScene.savegame0.MarkAreaOpen(0);
                        cutscene = new ComicView(1);

                        return new GameScene.Result(cutscene, GameScene.Result.Transition.CircleOut);
                    }
                }
                // After comic 1 closes, area 0 is already open, so nothing more is shown and the
                // map resumes.
                return null;
            }

            // Reload is handled before base.BackToYou, unlike a win, and rebuilds the same level
            // with the old view.
            if (level.result == Level.UpdateAction.Reload)
            {
                CreateLevel(level.levelnumber);
                return new GameScene.Result(level, GameScene.Result.Transition.None);
            }

            base.BackToYou();

            if (level.result == UpdateAction.Won)
            {
                // A returned scene is kept in cutscene so the next BackToYou knows to clear it;
                // with no scene, the level is dropped below.
                cutscene = WonTheLevel();
                if (cutscene != null)
                    return new GameScene.Result(cutscene, GameScene.Result.Transition.CircleOut);
            }

            level = null;
            return null;
        }
		
		//won a level... store save data, check for achievements etc.
        private GameScene WonTheLevel()
        {
            // Saves the win, checks achievements and returns a scene to show: an Upsell in the
            // trial, a story comic on a first win, or null.
            int levelnumber = level.levelnumber;
			bool wascomplete = false;
			
			// This is read before MarkLevelDone, so it tells whether this is the first win.
			wascomplete = GameScene.savegame0.LevelDone(true, levelnumber);
			
            //set first time won... keyholder based on level
            if (Global.keywon != null)
            {
                keymerge = 50;
            }

            //mark level in save global with time
            long time = level.GetTimeTaken().Ticks;
            GameScene.savegame0.MarkLevelDone(true, levelnumber, time);

            Save(0);
			
			// Runs after MarkLevelDone, so this level already counts as done in the area check.
			CheckAchievements(wascomplete);

			levelsinfo[level.levelnumber].besttime = GameScene.savegame0.LevelTime(true, level.levelnumber);
			
			GameScene.savegame0.UpdateLeaderboard(0, true, level.levelnumber);
			
            //show upsell screen for the boiler room for trial version
            if (Global.Trial)
            {
                // In the trial, a first win of the levels at indices 3 and 6 of
                // MapDoor.QUEST_TRIAL_LEVS returns Upsell variant 0 or 1 instead of any story
                // comic.
                FindNextLevel();

                if (levelnumber == MapDoor.QUEST_TRIAL_LEVS[3] || levelnumber == MapDoor.QUEST_TRIAL_LEVS[6])
                {
                    if (!wascomplete)
                    {
                        if (Global.keywon != null)
                            Global.keywon.Hide = true;

                        level = null;
                        return new Upsell(levelnumber == MapDoor.QUEST_TRIAL_LEVS[3] ? 0 : 1);
                    }
                }
            }

            //direct the cutscene
            int[,] levs = new int[,] { { 138, 3 }, { 64, 5 }, { 26, 7 }, { 137, 9 } };
            // Each row pairs a level number with the comic shown on its first win. For example, a
            // first win of 138 returns ComicView(3), and the last row, 137, also sets credits to
            // RollNext.
            for (int i = 0; i < levs.GetLength(0); ++i)
            {
                if (levelnumber == levs[i, 0])
                {
                    if (!wascomplete)
                    {
                        //don't spin the key while the cut scene is up
                        if (Global.keywon != null)
                            Global.keywon.Enabled = false;

                        //roll the credits next time
                        if (i == (levs.GetLength(0) - 1))
                            credits = CreditType.RollNext;

                        // level is cleared here because BackToYou returns the scene at once and
                        // skips its own clearing.
                        level = null;
                        return new ComicView(levs[i, 1]);
                    }
                }
            }

			return null;
		}
		
        /// <summary>
        /// Per-level awards depend on the level number, the time taken, or what the run used. Ninja
        /// needs level 12 under 16 seconds, so 15.9 s qualifies and exactly 16 s does not.
        /// </summary>
        private void CheckAchievements(bool wascomplete)
        {
            bool todo = true;

            if (level.levelnumber == 99) Achievements.Award(Achievements.AchievementsType.GamerPic1, 1);
            if (level.levelnumber == 137) Achievements.Award(Achievements.AchievementsType.GamerPic2, 1);
            if (level.levelnumber == 12 && level.GetTimeTaken() < new TimeSpan(0, 0, 16)) Achievements.Award(Achievements.AchievementsType.Ninja, 1);
            if (level.levelnumber == 51 && !level.HasTeleported) Achievements.Award(Achievements.AchievementsType.FaceTheFear, 1);
            if (level.levelnumber == 134 && !level.UsedRope) Achievements.Award(Achievements.AchievementsType.Abridged, 1);

            List<int> levels = GetLevelList();
            for (int i = 0; i < levels.Count; ++i)
            {
                if (!GameScene.savegame0.LevelDone(true, levels[i]))
                {
                    todo = false;
                }
            }

            //every level of the area done
            if (todo)
            {
                if (map.GfxSet == 0) Achievements.Award(Achievements.AchievementsType.DungeonPerfectionist, 1);
                if (map.GfxSet == 4) Achievements.Award(Achievements.AchievementsType.BoilerRoomPerfectionist, 1);
                if (map.GfxSet == 2) Achievements.Award(Achievements.AchievementsType.GalleryPerfectionist, 1);
                if (map.GfxSet == 3) Achievements.Award(Achievements.AchievementsType.GraveyardPerfectionist, 1);
                if (map.GfxSet == 1) Achievements.Award(Achievements.AchievementsType.ClockTowerPerfectionist, 1);
            }

            if (level.levelnumber == 137)
            {
                Achievements.Award(Achievements.AchievementsType.CastleReclaimed, 1);
            }
            if (level.levelnumber == 99)
            {
                Achievements.Award(Achievements.AchievementsType.ShmuHerder, 1);
            }
            // In the trial, level 74 does not award MasterOfTime; it starts the 100-update
            // countdown that Update turns into the TrialAchievement panel.
            if (level.levelnumber == 74)
            {
                if (Global.Trial)
                {
                    achievecount = 100;
                }
                else
                {
                	Achievements.Award(Achievements.AchievementsType.MasterOfTime, 1);
                }
            }
        }
    

        //set the next level for guide arrow
        void FindNextLevel()
        {
            int level;
            int area = 0;
            // Outside the trial every door's arrow is cleared. In the trial, MapDoor.NextLevel
            // supplies area, and a door shows the arrow when its Level equals that value.
            if (Global.Trial)
            {
                MapDoor.NextLevel(GameScene.savegame0, this != null, out level, out area);
            }

            //go through all the doors
            for (int i = 0; i < objects.Count; ++i)
            {
                MapDoor door = objects[i] as MapDoor;
                if (door != null)
                {
                    bool guide = false;
                    if (Global.Trial)
                    {
                        //True if this door leads to the best level for the trial
                        guide = (door.Level == area);
                    }
                    door.GuideArrow = guide;
                }
            }
        }
    }
}
