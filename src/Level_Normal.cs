/*
 * Runs a main-set level loaded from maps\main\NNNN.map. For particular level numbers it adds
 * rotating map sections and bosses, and it wires map switches or hot zones to them, before
 * initialising every object. In demo mode it plays back a recorded run and sends the info plate
 * off screen. Each frame it checks tutorials, lets Action cycle control between several
 * characters, kills the player when the time runs out, charges lives through a static counter and
 * holds back a win so a key award or best-time display can play. LevelWon adds boss checks on top
 * of the base result. The constructor only stores its arguments, and loading happens in InitScene.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Shuggy
{
	class Level_Normal : Level_Regular
	{
		static Vector2 LivesPos = new Vector2(128, 64);

		/// <summary>
		/// Filled only on level 137; otherwise both entries stay null, and LevelWon skips null
		/// entries.
		/// </summary>
		private Set1Boss_Machine[] clock_boss_chucks = new Set1Boss_Machine[2];

		/// <summary>
		/// This field and the two boss fields below are set only on their boss levels and stay null
		/// elsewhere.
		/// </summary>
		private Set2Boss_Ghost gallery_boss;

		private Set3Boss_Digger graveyard_boss;

		private Set4Boss_Boiler boiler_boss;

		/// <summary>
		/// Static, so one lives counter is shared by every Level_Normal and survives from level to
		/// level; null means lives are not counted.
		/// </summary>
		private static LivesCounter lives = null;

		/// <summary>
		/// Constructor arguments kept for InitScene, which does the loading.
		/// </summary>
		private int init_level;
		private RegFlags init_flags;
		private int init_playnum;

        /// <summary>
        /// Zero lives removes the counter entirely instead of creating one at zero.
        /// </summary>
        public static void SetLives(int player, int numlives)
        {
            if (numlives != 0)
            {
				lives = new LivesCounter(LivesPos, player, numlives, null);
			}
            else
            {
				lives = null;
			}
		}

		public Level_Normal(int level, Level.StartInfo info, RegFlags flags = RegFlags.None, int playernumber = 0)
			: base(level, info)
		{
			init_level = level;
			init_flags = flags;
			init_playnum = playernumber;
		}

		public override void InitScene()
		{
			base.InitScene();

			// For example, init_level 45 gives maps\main\0045.map.
			string levelname = @"maps\main\" + init_level.ToString("0000") + ".map";
			Global.twoplayer = false;

			// demo and regflags are set before Init loads the map.
			if ((init_flags & RegFlags.Demo) != 0)
			{
				demo = true;
			}
			regflags = init_flags;
			Init(levelname, "");

			if ((init_flags & RegFlags.Demo) != 0)
			{
				// Level 45 picks one of four recordings, take 0 to 3; other levels use take 0, so
				// level 12 plays recordings\demo_012_0.
				int take = 0;
				if (init_level == 45)
				{
					take = Global.rnd.Next(4);
				}
				players[0].PlayBack = @"recordings\demo_" + init_level.ToString("000") + "_" + take.ToString("0");
				// In a demo the plate target is placed below the screen, and displayCount is set
				// to 0.
				this.info.SetTargetPos(Global.screenHeight + 400f, LevelInfo.PlateOrigin.Bottom);
				displayCount = 0;
			}

			// Runs before the Init loop so the objects it adds are initialised together with the
			// loaded ones.
			LevelSpecificInit(levelnumber);
			GameObjects gameObjects = GetObjectsClass();
			int i;
            for (i = 0; i < this.objects.Count; i++)
            {
				objects[i].Init(map, gameObjects);
			}

            // Demo players always use image 0; otherwise every player gets the character chosen
            // for init_playnum, and all share that player number.
            foreach (Player p in players)
            {
                if ((regflags & RegFlags.Demo) != 0)
                {
					p.PlayerImage = 0;
				}
                else
                {
					p.PlayerImage = Global.playchars[init_playnum];
				}

				p.PlayerNumber = init_playnum;
            }
		}

		/// <summary>
		/// Called with levelnumber, so the tests on level and on levelnumber check the same value.
		/// idmap turns an id from the map file into an index in objects, and each cast must match
		/// that object's type, or the following call throws a NullReferenceException. MapRotator
		/// arguments two to five are left, top, right and bottom, as level 131 shows.
		/// </summary>
		void LevelSpecificInit(int level)
		{
			GameObjects gameObjects = GetObjectsClass();

            if (level == 3)
            {
				objects.Add(new MapRotator(MapRotator.Type.Automatic, 17, 1, 48, 32, false, 500, levdata));
            }

            if (level == 5)
            {
				objects.Add(new MapRotator(MapRotator.Type.Automatic, 17, 1, 31, 15, true, 500, levdata));
				objects.Add(new MapRotator(MapRotator.Type.Automatic, 33, 1, 47, 15, true, 500, levdata));
				objects.Add(new MapRotator(MapRotator.Type.Automatic, 17, 17, 31, 31, true, 500, levdata));
				objects.Add(new MapRotator(MapRotator.Type.Automatic, 33, 17, 47, 31, true, 500, levdata));
            }

            // Each level listed gets one Action-key rotator over (16,0)-(48,32) and turns on
            // RotateEdges on the map.
            if (levelnumber == 2 || levelnumber == 7 || levelnumber == 8 || levelnumber == 9 || levelnumber == 15 || levelnumber == 53 || levelnumber == 87 || levelnumber == 89 || levelnumber == 94 || levelnumber == 98 || levelnumber == 140 || levelnumber == 144)
            {
				objects.Add(new MapRotator(MapRotator.Type.ActionKey, 16, 0, 48, 32, true, 0, levdata));
				(map as Map_Regular).RotateEdges = true;
			}

            if (levelnumber == 9)
            {
				(players[0] as Player).CantMove = true;
			}

            // Hot zone id 25 triggers the rotator.
            if (levelnumber == 12)
            {
				MapRotator maprotator = new MapRotator(MapRotator.Type.Activated, 16, 0, 48, 32, true, 0, levdata);
				objects.Add(maprotator);
				HotZone hotZone = (objects[gameObjects.idmap[25]] as HotZone);
				hotZone.SetActivated(maprotator);
			}

            // The three crosses are added before the digger, which receives the same array; every
            // Zombie already in objects also gets that array.
            if (level == 26)
            {
                Set3Boss_Cross[] crosses = new Set3Boss_Cross[3];
				crosses[0] = new Set3Boss_Cross(new Vector2(12, 28), levdata);
				crosses[1] = new Set3Boss_Cross(new Vector2(24, 5), levdata);
				crosses[2] = new Set3Boss_Cross(new Vector2(38, 36), levdata);

                for (int i = 0; i < 3; i++)
                {
					objects.Add(crosses[i]);
                }
				graveyard_boss = new Set3Boss_Digger(players[0], crosses, levdata);
				objects.Add(graveyard_boss);

                foreach(GameObject gameobject in objects)
                {
                    Zombie zombie = gameobject as Zombie;
                    if (zombie != null)
                    {
						zombie.Crosses = crosses;
					}
                }
			}

            if (level == 62)
            {
				objects.Add(new MapRotator(MapRotator.Type.ActionKey, 4, 4, 52, 52, true, 0, levdata));
				(map as Map_Regular).RotateEdges = true;
			}

            // Switch id 0 triggers the rotator.
            if (level == 63)
            {
				MapRotator maprotator2 = new MapRotator(MapRotator.Type.Activated, 21, 3, 47, 29, true, 0, levdata);
				objects.Add(maprotator2);
				Switch @switch = (objects[gameObjects.idmap[0]] as Switch);
				@switch.SetActivated(maprotator2);
			}

            // The zapper is tied to the ghost, whose death LevelWon waits for.
            if (level == 64)
            {
				gallery_boss = new Set2Boss_Ghost(levdata);
				objects.Add(gallery_boss);
				Set2Boss_Zapper zapper = new Set2Boss_Zapper(gallery_boss, levdata);
				objects.Add(zapper);
			}

            // The two rotators overlap in the square from (21,15) to (27,21).
            if (levelnumber == 65 || levelnumber == 66)
            {
				objects.Add(new MapRotator(MapRotator.Type.ActionKey, 9, 3, 27, 21, true, 0, levdata));
				objects.Add(new MapRotator(MapRotator.Type.ActionKey, 21, 15, 39, 33, true, 0, levdata));
			}

            if (levelnumber == 67)
            {
				objects.Add(new MapRotator(MapRotator.Type.ActionKey, 10, 4, 26, 20, true, 0, levdata));
				objects.Add(new MapRotator(MapRotator.Type.ActionKey, 22, 16, 38, 32, true, 0, levdata));
			}

            // Hot zone id 0 triggers the rotator.
            if (level == 86)
            {
				MapRotator maprotator3 = new MapRotator(MapRotator.Type.Activated, 16, 0, 48, 32, false, 0, levdata);
				objects.Add(maprotator3);
				HotZone hotZone2 = (objects[gameObjects.idmap[0]] as HotZone);
				hotZone2.SetActivated(maprotator3);
			}

            // Levels 53 and 89 also get the whole-map rotator above, and every gem on them has
            // RotateKeepUp set.
            if (level == 53 || level == 89)
            {
                foreach(GameObject gameobject2 in objects)
                {
                    Gem gem = gameobject2 as Gem;
                    if (gem != null)
                    {
						gem.RotateKeepUp = true;
					}
                }
			}

            if (level == 95)
            {
				objects.Add(new MapRotator(MapRotator.Type.Automatic, 35, 10, 47, 22, false, 300, levdata));
			}

            // These levels pass id 0 with the list 4 to 7; level 102 below passes id 4 with the
            // list 0 to 3.
            if (level == 100 || level == 101 || level == 117 || level == 118 || level == 119)
            {
				LinkBlockPlatform(gameObjects, 0, new int[]
				{
					4,
					5,
					6,
					7
				});
			}

            if (level == 102)
            {
				LinkBlockPlatform(gameObjects, 4, new int[]
				{
					0,
					1,
					2,
					3
				});
			}

            // The four rotators tile a 2 by 2 grid of 14-unit squares, covering (18,2) to (46,30).
            if (levelnumber == 103 || levelnumber == 105)
            {
				objects.Add(new MapRotator(MapRotator.Type.ActionKey, 18, 2, 32, 16, true, 0, levdata));
				objects.Add(new MapRotator(MapRotator.Type.ActionKey, 32, 2, 46, 16, true, 0, levdata));
				objects.Add(new MapRotator(MapRotator.Type.ActionKey, 18, 16, 32, 30, true, 0, levdata));
				objects.Add(new MapRotator(MapRotator.Type.ActionKey, 32, 16, 46, 30, true, 0, levdata));
			}

            // Builds a 3 by 3 grid of 6-unit rotators from (23,3); rotator (j,k) is driven by
            // switch id 3 + k*3 + j, so j = 0 and k = 1 spans (29,3)-(35,9) and uses switch 6.
            if (level == 131)
            {
                for (int j = 0; j < 3; j++)
                {
                    for (int k = 0; k < 3; k++)
                    {
						float left = 23 + k * 6;
						float right = left + 6f;
						float top = 3 + j * 6;
						float bottom = top + 6f;
						MapRotator maprotator4 = new MapRotator(MapRotator.Type.Activated, left, top, right, bottom, true, 0, levdata);
						objects.Add(maprotator4);
						Switch switch2 = (objects[gameObjects.idmap[3 + k * 3 + j]] as Switch);
						switch2.SetActivated(maprotator4);
					}
				}
			}

            if (level == 132)
            {
				MapRotator maprotator5 = new MapRotator(MapRotator.Type.Activated, 17, 4, 41, 28, true, 0, levdata);
				objects.Add(maprotator5);
				Switch switch3 = (objects[gameObjects.idmap[0]] as Switch);
				switch3.SetActivated(maprotator5);
			}

            // Both hands share one centre and differ only in the bool; cog ids 0 and 1 each drive
            // one hand. The bomber is given both hands and both machines, and LevelWon waits on
            // the machines.
            if (level == 137)
            {
				(map as Map_Theme1).Boss = true;
				Set1Boss_Hand set1Boss_Hand = new Set1Boss_Hand(new Vector2(32f, 15f), true, levdata);
				Set1Boss_Hand set1Boss_Hand2 = new Set1Boss_Hand(new Vector2(32f, 15f), false, levdata);
				objects.Add(set1Boss_Hand);
				objects.Add(set1Boss_Hand2);
				CogWheel cogWheel = (objects[gameObjects.idmap[0]] as CogWheel);
				CogWheel cogWheel2 = (objects[gameObjects.idmap[1]] as CogWheel);
				cogWheel.Connect(set1Boss_Hand);
				cogWheel2.Connect(set1Boss_Hand2);
				clock_boss_chucks[0] = new Set1Boss_Machine(new Vector2(19f, 11f), true, levdata);
				clock_boss_chucks[1] = new Set1Boss_Machine(new Vector2(39f, 11f), false, levdata);
				objects.Add(clock_boss_chucks[0]);
				objects.Add(clock_boss_chucks[1]);
				Set1Boss_Bomber set1Boss_Bomber = new Set1Boss_Bomber(set1Boss_Hand, set1Boss_Hand2, clock_boss_chucks, levdata);
				objects.Add(set1Boss_Bomber);
			}

            // Two sparks are added, and the boiler boss is stored for LevelWon.
            if (level == 138)
            {
                Set4Boss_Spark set4Boss_Spark;
                objects.Add(set4Boss_Spark = new Set4Boss_Spark(new Vector2(25f, 17f), true, false, levdata));
                objects.Add(set4Boss_Spark = new Set4Boss_Spark(new Vector2(28f, 17f), false, false, levdata));
				boiler_boss = new Set4Boss_Boiler(set4Boss_Spark, levdata);
				objects.Add(boiler_boss);
			}

            // Platform id 1 is set to follow curve path id 0, with 0.0002 passed to SetPath.
            if (level == 139)
            {
				CurvePath curvePath = (objects[gameObjects.idmap[0]] as CurvePath);
				Platform platform = (objects[gameObjects.idmap[1]] as Platform);
				platform.SetPath(curvePath, 0.0002f);
			}
		}


        protected override Level.UpdateAction UpdateInternal()
		{
			CheckTutorials();
            // With several characters and displayCount at -1, pressing Action moves control to the
            // next character, wrapping around; with 3 characters, curplay 2 becomes 0.
            if (players.Count > 1 && displayCount == -1)
            {
                if (Input.GameKeyDown(players[0].PlayerNumber, Input.GameKey.Action, true))
                {
					players[curplay].Active = false;
					if (++curplay == players.Count)
					{
						curplay = 0;
					}
					players[curplay].Active = true;
					(players[curplay] as Player).Highlight = true;
					Global.soundman.PlaySound("SwapShuggy");
				}
			}
			Level.UpdateAction updateAction = base.UpdateInternal();
            // The timeout kill happens only on a DieAfterTime level, when the base update returned
            // None, the remaining time is exactly zero and the state is Normal.
            if ((flags & Level.Flags.TimeDown) != 0 && updateAction == Level.UpdateAction.None)
            {
				TimeSpan timeLeft = GetTimeLeft();
                if (timeLeft.TotalMilliseconds == 0.0 && state == State.Normal && (flags & Level.Flags.DieAfterTime) != 0)
                {
					KillPlayer();
                }
            }
			if (lives != null)
			{
				lives.Update(objects);
			}
			// A reload costs a life; if LoseLife returns true, the level quits instead of
			// reloading.
			if (updateAction == Level.UpdateAction.Reload && lives != null && lives.LoseLife())
			{
				return Level.UpdateAction.Quit;
			}
            // Unless NoKeyWin is set, a win is reported as None for now. On a first completion
            // with no key in flight, and not on level 137, keywondelay is set to 180. On a
            // time-down level with time left, newbesttimedelay is set to 230.
            if (updateAction == Level.UpdateAction.JustWon && (regflags & RegFlags.NoKeyWin) == 0)
            {
                if (!GameScene.savegame0.LevelDone(true, levelnumber) && Global.keywon == null && levelnumber != 137)
                {
					keywondelay = 180;
					return Level.UpdateAction.None;
                }
                if ((flags & Level.Flags.TimeDown) != 0)
                {
                    if (GetTimeLeft().Ticks > 0L)
                    {
						newbesttimedelay = 230;
						return Level.UpdateAction.None;
					}
                }
			}

			return updateAction;
		}

		/// <summary>
		/// Each level flag launches its matching tutorial; forced is true when ShowTutorial was
		/// pressed this frame, and the last argument is its opposite. Flag and tutorial names
		/// differ in places: PowerJump maps to Zombie, CycleShug to Multiple and Swinging to
		/// MagicRope.
		/// </summary>
		protected void CheckTutorials()
		{
			GameObjects gameObjects = GetObjectsClass();

			bool forced = Input.GameKeyDown(0, Input.GameKey.ShowTutorial, true);
            if ((info.flags & LevelInfo.Flags.PowerJump) != 0)
            {
				LaunchTutorial(SaveGame.Tutorial.Zombie, forced, !forced);
            }
            if (info.image == LevelInfo.Image.Shmoo)
            {
				LaunchTutorial(SaveGame.Tutorial.Shmoo, forced, !forced);
            }
            if ((info.flags & LevelInfo.Flags.Teleport) != 0)
            {
				LaunchTutorial(SaveGame.Tutorial.Teleport, forced, !forced);
            }
            if ((info.flags & LevelInfo.Flags.Rotate) != 0)
            {
				LaunchTutorial(SaveGame.Tutorial.Rotate, forced, !forced);
            }
            if ((info.flags & LevelInfo.Flags.CycleShug) != 0)
            {
				LaunchTutorial(SaveGame.Tutorial.Multiple, forced, !forced);
            }
            if ((info.flags & LevelInfo.Flags.SuperJump) != 0)
            {
				LaunchTutorial(SaveGame.Tutorial.FloatJump, forced, !forced);
            }
            if ((info.flags & LevelInfo.Flags.MegaJump) != 0)
            {
				LaunchTutorial(SaveGame.Tutorial.MegaJump, forced, !forced);
            }
            if ((info.flags & LevelInfo.Flags.Swinging) != 0)
            {
				LaunchTutorial(SaveGame.Tutorial.MagicRope, forced, !forced);
            }
            if ((info.flags & LevelInfo.Flags.FlickBlock) != 0)
            {
				LaunchTutorial(SaveGame.Tutorial.PushBlocks, forced, !forced);
            }
            if (info.image == LevelInfo.Image.Scaling)
            {
				LaunchTutorial(SaveGame.Tutorial.Scaling, forced, !forced);
            }
            if ((info.flags & LevelInfo.Flags.Pickup) != 0)
            {
				LaunchTutorial(SaveGame.Tutorial.PickUp, forced, !forced);
            }
            if ((info.flags & LevelInfo.Flags.TimeSlip) != 0)
            {
				LaunchTutorial(SaveGame.Tutorial.TimeSlip, forced, !forced);
			}
		}


        /// <summary>
        /// A base result of Completed is only passed through when every boss present is done: the
        /// machines, boiler and digger through Complete, and the ghost through IsDead.
        /// </summary>
        protected override Level.LevelWonType LevelWon()
		{
            Level.LevelWonType levelWonType = base.LevelWon();
            if (levelWonType != Level.LevelWonType.Completed)
            {
				return levelWonType;
			}
            if (clock_boss_chucks[0] != null && !clock_boss_chucks[0].Complete())
            {
				return Level.LevelWonType.NotYet;
			}
            if (clock_boss_chucks[1] != null && !clock_boss_chucks[1].Complete())
            {
				return Level.LevelWonType.NotYet;
			}
            if (boiler_boss != null && !boiler_boss.Complete())
            {
				return Level.LevelWonType.NotYet;
			}
            if (graveyard_boss != null && !graveyard_boss.Complete())
            {
				return Level.LevelWonType.NotYet;
			}
            if (gallery_boss != null && !gallery_boss.IsDead())
            {
				return Level.LevelWonType.NotYet;
			}
			return levelWonType;
		}

		/// <summary>
		/// Lives are drawn in their own batch before the base overlay.
		/// </summary>
		protected override void DrawOverlay()
		{
            if (lives != null)
            {
				batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
				lives.Draw(batch);
				batch.End();
			}
			base.DrawOverlay();
		}
	}
}
