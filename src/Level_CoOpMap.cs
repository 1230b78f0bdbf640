/*
 * Runs the two-player world map for co-op levels and keeps both players' save games in step.
 * StoreLevelList must run first, because InitScene marks the map as a demo while the level list is
 * null. InitScene loads the area map and shows the faster of the two saved times for each level.
 * CreateLevel starts a Level_CoOp and, for a level already done, caps it at the slower time. After
 * a win, BackToYou records it for each player through WonTheLevel, and it moves to CoOpWon once
 * player 0 finishes the whole list with a first-time win.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;

namespace Shuggy
{
    class Level_CoOpMap : Level_Map
    {
        /// <summary>
        /// These level numbers make up the full co-op set: WonTheLevel reports a player done only
        /// when every entry is marked done in that player's save.
        /// </summary>
        private static List<int> levels;
        /// <summary>
        /// Indexed by level number, with null for numbers that have no info. InitScene assigns this
        /// same array to levelsinfo, so best times written there land here too.
        /// </summary>
        private static LevelInfo[] coopinfo;
        public static List<int> LevelList { get { return levels; } }
        public static LevelInfo[] CoOpInfo { get { return coopinfo; } }

        public static void StoreLevelList()
        {
            coopinfo = LoadInfo(@"maps\coop\", Global.COOP_LEVEL_COUNT, "COOP_");

            int [] levs = new int[] { 1, 0, 50, 45, 20, 
16, 23, 31, 29, 37, 
44, 7, 38, 17, 18, 
21, 46, 10, 25, 12,
32, 30, 2, 15, 34,
43, 22, 41, 27, 47,
51, 33, 13, 11, 5,
4
                };

            levels = new List<int>(levs);
        }

        private string init_area;
        /// <summary>
        /// Graphics set of the area the players left, handed to InitLevelMap. MoveToArea fills it
        /// from the current map's GfxSet.
        /// </summary>
        private int init_fromarea;

        public Level_CoOpMap(string area, int fromarea)
        {
            init_area = area;
            init_fromarea = fromarea;
        }

        public override void InitScene()
        {
            base.InitScene();

            string dir = @"maps\coop\";
            string map = dir + init_area + ".map";

            Global.twoplayer = true;

            //if there is no level list, don't save progress
            if (levels == null)
            {
                demo = true;
            }

            Init(map, null);
            levelsinfo = coopinfo;
            // Example: if player 0's saved time is 40 s and player 1's is 55 s, the map shows 40
            // s. On equal times the else branch takes player 1's identical value.
            for (int i = 0; levelsinfo != null && i < Global.COOP_LEVEL_COUNT; ++i)
            {
                if (levelsinfo[i] != null)
                {
                    TimeSpan time0 = GameScene.savegame0.LevelTime(false, i);
                    TimeSpan time1 = GameScene.savegame1.LevelTime(false, i);

                    //show the fastest time achieved by both players
                    if (time0 < time1)
                        levelsinfo[i].besttime = time0;
                    else
                        levelsinfo[i].besttime = time1;
                }
            }
            InitLevelMap(init_fromarea, false);
        }

        protected override void CreateLevel(int levelnum)
        {
            Level.StartInfo si = null;
            // A previous level exists only on the reload path from BackToYou. The new level then
            // gets the old map centre and scale; otherwise si stays null.
            if (level != null)
            {
                si = new Level.StartInfo();
                si.mapcentre = level.map.Centre;
                si.mapscale = level.map.Scale;
            }

            Input.SetVibratePlayers(3);
            level = new Level_CoOp(levelnum, si);

            // For a level both saves count as done in co-op, the limit is the slower time, so with
            // 40 s and 55 s the players get 55 s.
            if (GameScene.savegame0.LevelDoneCoop(GameScene.savegame1, levelnum))
            {
                TimeSpan time0 = GameScene.savegame0.LevelTime(false, levelnum);
                TimeSpan time1 = GameScene.savegame1.LevelTime(false, levelnum);

                //set the slower of the two players' times
                level.SetTimeLimit(((time0 > time1) ? time0 : time1), false);
            }
        }

        protected override void MoveToArea(int area)
        {
            // Area numbers 0 to 4 each pick one map; any other value leaves nextmap unchanged.
            if (area == 0)
            {
                nextmap = new Level_CoOpMap("dungeon", map.GfxSet);
            }
            if (area == 1)
            {
                nextmap = new Level_CoOpMap("clocktower", map.GfxSet);
            }
            if (area == 2)
            {
                nextmap = new Level_CoOpMap("gallery", map.GfxSet);
            }
            if (area == 3)
            {
                nextmap = new Level_CoOpMap("graveyard", map.GfxSet);
            }
            if (area == 4)
            {
                nextmap = new Level_CoOpMap("boilerroom", map.GfxSet);
            }
        }

        protected override Level.UpdateAction UpdateInternal()
        {
            LaunchTutorial(SaveGame.Tutorial.CoOpInitial, false, true);
            return base.UpdateInternal();
        }

        /// <summary>
        /// Base handling runs first. A win then records and saves progress for both players.
        /// </summary>
        public override GameScene.Result BackToYou()
        {
            base.BackToYou();

            if (level.result == Level.UpdateAction.Won)
            {
                // keymerge is set to 50 only while Global.keywon holds a key.
                if (Global.keywon != null)
                    keymerge = 50;

                // Player 1 is recorded first and its result is ignored. Only player 0's result
                // decides the CoOpWon scene, and both saves are written before that check.
                WonTheLevel(1);
                //only show cutscene if all levels are now won
                if (WonTheLevel(0))
                {
                    counter.AddKey();

                    Global.keywon = null;

                    return new GameScene.Result(new CoOpWon(), GameScene.Result.Transition.CircleIn);
                }
            }
            // Reload rebuilds the same level number, keeping the view through CreateLevel, and
            // returns it with no transition.
            if (level.result == Level.UpdateAction.Reload)
            {
                CreateLevel(level.levelnumber);
                return new GameScene.Result(level, GameScene.Result.Transition.None);
            }

            // Any other outcome, including a win that did not finish the list, drops the level and
            // stays on the map.
            level = null;
            return null;
        }

        /// <summary>
        /// Records a win for player 0 or 1 and saves that player. It returns true only when this
        /// level was not done before and every listed level is done after marking it. With all
        /// other levels done and this one new, it returns true; replaying an already finished level
        /// returns false.
        /// </summary>
        private bool WonTheLevel(int player)
        {
            int levelnumber = level.levelnumber;
            bool wascomplete = false;

            SaveGame savegame;
            if (player == 0)
                savegame = GameScene.savegame0;
            else
                savegame = GameScene.savegame1;
				
			// This is read before MarkLevelDone; read afterwards, it would always be true and the
			// first-win checks could never pass.
			wascomplete = savegame.LevelDone(false, levelnumber);

            //mark level in save global with time
            long time = level.GetTimeTaken().Ticks;
            savegame.MarkLevelDone(false, levelnumber, time);

            Save(player);

            //is this player done for all levels?
            List<int> levels = LevelList;
            bool playerdone = true;
            for (int i = 0; i < levels.Count; ++i)
            {
                if (!savegame.LevelDone(false, levels[i]))
                {
                    playerdone = false;
                }
            }

            //level has been won for the first time, and game over... give achievement
            if (playerdone && !wascomplete)
            {
                // The Award argument is 1 for player 0 and 2 for player 1.
                Achievements.Award(Achievements.AchievementsType.Teamwork, 1 + player);
            }

            TimeSpan besttime = savegame.LevelTime(false, levelnumber);
            levelsinfo[levelnumber].besttime = besttime;

            savegame.UpdateLeaderboard(player, false, level.levelnumber);

            //only win if this completed every level
            return (playerdone && !wascomplete);
        }
    }
}
