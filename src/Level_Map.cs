/*
 * Runs a world-map scene where the player walks between small doors, which lead into single
 * levels, and big doors, which lead to other map areas. InitLevelMap is called once the map's
 * objects and players exist. It tags every door with the quest flag, places the player at the big
 * door for the area they came from, adds four big doors, initialises all objects and builds the
 * key counter. Each frame UpdateInternal tracks which door the player overlaps, slides the
 * matching info plate in or out, and on Action release calls the empty virtual CreateLevel or
 * MoveToArea. Update switches scene once level or nextmap is non-null. While a won key is in
 * flight (Global.keywon), door actions are ignored until UpdateKeyWon lands it in the counter and
 * rechecks which doors are open.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Shuggy
{
	abstract class Level_Map : Level
	{
		/// <summary>
		/// Info plates indexed by a small door's Level value; while this is null, HitDoor ignores
		/// small doors.
		/// </summary>
		protected LevelInfo[] levelsinfo;
		protected Level_Regular level;
		/// <summary>
		/// Plate currently shown or sliding away; it is kept after the player steps off so that
		/// returning to the same door skips re-initialising it.
		/// </summary>
		protected LevelInfo activeinfo;
		protected MapDoor activedoor;
		protected BigMapDoor activebigdoor;
		protected Level_Map nextmap;
		/// <summary>
		/// Set by HitDoor when the player's centre Y is below half the map height; picks the
		/// plate's placement and its exit direction.
		/// </summary>
		protected bool below;
		/// <summary>
		/// Input index used for the Action key test in UpdateInternal.
		/// </summary>
		protected int player;
		protected KeyCounter counter;
		/// <summary>
		/// Countdown toward sending the won key to the counter; the move starts on the step from 1
		/// to 0, and 0 means nothing pending.
		/// </summary>
		protected int keymerge;
		/// <summary>
		/// Screen position of the key counter, and the target the won key flies to.
		/// </summary>
		public Vector2 KEY_COUNT_POS = new Vector2(120f, 120f);
		
		public Level_Map()
			: base(0, null)
		{
			// Adds NoAutoPause to whatever flags the base constructor set, keeping the others.
			flags |= Flags.NoAutoPause;
			pausemenutype = PauseMenu.Type.Normal;
		}

		/// <summary>
		/// fromarea selects the big door the player starts at; if no existing big door has that
		/// Area, the player keeps its loaded position, and if several match, the last one in the
		/// list wins.
		/// </summary>
		public void InitLevelMap(int fromarea, bool quest)
		{
			GameObjects gameObjects = GetObjectsClass();
			for (int i = 0; i < objects.Count; i++)
			{
				BigMapDoor bigMapDoor = objects[i] as BigMapDoor;
				if (bigMapDoor != null)
				{
					bigMapDoor.Quest = quest;
					// The player is placed half a unit right and down from the door's position.
					if (bigMapDoor.Area == fromarea)
					{
						(players[0] as Player).Pos = bigMapDoor.Pos + new Vector2(0.5f, 0.5f);
					}
				}

				MapDoor mapDoor = (objects[i] as MapDoor);
				if (mapDoor != null)
				{
					mapDoor.Quest = quest;
				}
			}
			// Adds big doors for areas 1 to 4, built from both save games; they are added after
			// the placement loop, so they can never be the spawn door.
			for (int j = 1; j < 5; j++)
			{
				BigMapDoor cutaway = new BigMapDoor(GameScene.savegame0, GameScene.savegame1, j, levdata);
				cutaway.Quest = quest;
				objects.Add(cutaway);
			}
			// Must follow the additions above so that the four new doors are initialised along
			// with the loaded objects.
			for (int k = 0; k < objects.Count; k++)
			{
				objects[k].Init(map, gameObjects);
			}

			(players[0] as Player).PlayerImage = Global.playchars[0];
            // In quest mode only savegame0's completions count toward the keys; otherwise
            // savegame1 is passed into the count as well.
            int keys;
            if (quest)
            {
                keys = GameScene.savegame0.NumComplete();
            }
            else
            {
				keys = GameScene.savegame0.NumComplete(GameScene.savegame1);
			}
			counter = new KeyCounter(KEY_COUNT_POS, (map as Map_Regular).GfxSet, keys, levdata);
		}

		/// <summary>
		/// Returns quest level indices whose first time entry is nonzero and which savegame0 marks
		/// done; for example, with times[0] values 0, 90 and 120 and all three levels done, the
		/// result is [1, 2].
		/// </summary>
		public static List<int> GetChallengeLevels()
		{
			LevelInfo[] questInfo = Level_QuestMap.QuestInfo;
			List<int> list = new List<int>();
			for (int i = 0; i < questInfo.Length; i++)
			{
                if (questInfo[i].times[0] != 0 && GameScene.savegame0.LevelDone(true, i))
                {
					list.Add(i);
				}
			}
			return list;
		}

		/// <summary>
		/// Builds names from basename plus a four-digit index, so basename "b" and i = 7 give
		/// "b0007.map"; entries are null for files without an Info chunk.
		/// </summary>
		protected static LevelInfo[] LoadInfo(string basename, int levelcount, string label = "")
		{
			LevelInfo[] infos = new LevelInfo[levelcount];
			for (int i = 0; i < levelcount; i++)
			{
				string levelstr = basename + i.ToString("0000") + ".map";
				infos[i] = LoadInfoFile(label, i, levelstr);
			}
			return infos;
		}
		
		/// <summary>
		/// Skips the first 16-bit value, then reads the chunk type; the reader is closed on both
		/// return paths, and the best time is reset to zero on every loaded entry.
		/// </summary>
		private static LevelInfo LoadInfoFile(string label, int level, string levelstr)
		{
			LevelReader reader = LevelStore.GetLevel(levelstr);
			reader.ReadUInt16();
			Level.FileChunks fileChunks = (Level.FileChunks)reader.ReadUInt16();
            if (fileChunks != Level.FileChunks.Info)
            {
				reader.Close();
				return null;
			}
			LevelInfo levelInfo = new LevelInfo(reader, label, level, false);
			levelInfo.besttime = TimeSpan.Zero;
			reader.Close();
			return levelInfo;
		}

        /// <summary>
        /// A pending level takes precedence over a pending map, and no key animation runs on a
        /// frame that returns a transition.
        /// </summary>
        public override GameScene.Result Update()
        {
		    if (level != null)
		    {
				return new GameScene.Result(level, GameScene.Result.Transition.CircleOut, true);
		    }
            if (nextmap != null)
            {
				return new GameScene.Result(nextmap, GameScene.Result.Transition.CircleOut, false);
            }
			UpdateKeyWon();

		    return base.Update();
        }

		/// <summary>
		/// offdoor and offbigdoor stay true unless some door reports a hit this frame; when several
		/// doors of one kind overlap the player, the last one in the list becomes active.
		/// </summary>
		protected override Level.UpdateAction UpdateInternal()
		{
			bool offdoor = true;
			bool offbigdoor = true;
            for (int i = 0; i < objects.Count; i++)
            {
				MapDoor mapDoor = objects[i] as MapDoor;
                if (mapDoor != null && mapDoor.Hit(players[0] as Player))
                {
					offdoor = false;
					HitDoor(mapDoor);
				}
				BigMapDoor bigMapDoor = objects[i] as BigMapDoor;
                if (bigMapDoor != null && bigMapDoor.Hit(players[0] as Player))
                {
					offbigdoor = false;
					HitBigDoor(bigMapDoor);
				}
			}
            // Rather than clearing the plate at once, it is sent off screen on the side it came
            // from, to screenHeight + 400 or -100.
            if (offdoor)
            {
                if (activedoor != null)
                {
					activedoor.Highlight = false;
					activedoor = null;
				}
                if (activeinfo != null)
                {
                    if (below)
                    {
						activeinfo.SetTargetPos(Global.screenHeight + 400f, LevelInfo.PlateOrigin.Bottom);
                    }
                    else
                    {
						activeinfo.SetTargetPos(-100f, LevelInfo.PlateOrigin.Bottom);
					}
				}
			}
            if (offbigdoor && activebigdoor != null)
            {
				activebigdoor.Highlight = false;
				activebigdoor = null;
			}
            // The plate is dropped only when its Update returns true and the player is still off
            // every small door.
            if (activeinfo != null && activeinfo.Update())
			{
                if (offdoor)
                {
					activeinfo = null;
				}
			}

            // Doors react to the Action key being released, and only while no won key is in
            // flight.
            if (Input.GameKeyUp(player, Input.GameKey.Action, true))
            {
                if (Global.keywon == null)
                {
                    if (activedoor != null)
                    {
						CreateLevel(activedoor.Level);
					}
				}
                if (Global.keywon == null)
                {
                    if (activebigdoor != null)
                    {
						MoveToArea(activebigdoor.Area);
					}
				}
			}
			return base.UpdateInternal();
		}

		private void UpdateKeyWon()
		{
			// The counter updates every frame, even when no key is being won.
			counter.Update(objects);
            if (Global.keywon == null)
            {
				return;
			}
            // The keymerge > 0 test runs first, so keymerge is never decremented below zero; for
            // example, starting at 3, the MoveTo call happens on the third call.
            if (keymerge > 0 && --keymerge == 0)
            {
				Global.keywon.MoveTo(KEY_COUNT_POS);
			}
            // When the key arrives, it is added to the counter, and every door rechecks its open
            // state against the new count.
            if (Global.keywon.ReachedTarget())
            {
				counter.AddKey(objects);
				Global.keywon = null;
				UpdateOpenDoors();
			}
		}

		protected void UpdateOpenDoors()
		{
            for (int i = 0; i < objects.Count; i++)
            {
				MapDoor mapDoor = (objects[i] as MapDoor);
                if (mapDoor != null)
                {
					mapDoor.CheckDoorOpen();
				}
				BigMapDoor bigMapDoor = (objects[i] as BigMapDoor);
                if (bigMapDoor != null)
                {
					bigMapDoor.CheckDoorOpen();
				}
			}
		}
		/// <summary>
		/// Closed doors and a missing levelsinfo are ignored; door.Level must be a valid index into
		/// levelsinfo.
		/// </summary>
		private void HitDoor(MapDoor door)
		{
            if (!door.Open || levelsinfo == null)
            {
				return;
			}
            if (activedoor != null && activedoor != door)
            {
				activedoor.Highlight = false;
			}
			// sameinfo lets a plate that is still on screen slide back without calling Init again.
			bool sameinfo = activeinfo == levelsinfo[door.Level];
			activeinfo = levelsinfo[door.Level];
			activedoor = door;
			activedoor.Highlight = true;
			below = (players[0] as Player).Centre.Y < map.MapHeight / 2;

            // When below is set, the plate targets screenHeight with its bottom edge; otherwise it
            // targets 0 with its top edge.
            if (below)
            {
                if (!sameinfo)
                {
					activeinfo.Init(true);
				}
				activeinfo.SetTargetPos(Global.screenHeight, LevelInfo.PlateOrigin.Bottom);
                return;
            }
            if (!sameinfo)
            {
				activeinfo.Init(false);
			}
			activeinfo.SetTargetPos(0f, LevelInfo.PlateOrigin.Top);
		}

		/// <summary>
		/// Clears the highlight on the active small door but does not clear activedoor itself.
		/// </summary>
		private void HitBigDoor(BigMapDoor door)
		{
            if (!door.Open)
            {
				return;
			}
            if (activedoor != null)
            {
				activedoor.Highlight = false;
			}
			activebigdoor = door;
			activebigdoor.Highlight = true;
		}

        protected virtual void CreateLevel(int level)
        {
        }

        protected virtual void MoveToArea(int area)
        {
        }

        /// <summary>
        /// Lists the Level of every small door in object order, keeping duplicates.
        /// </summary>
        protected List<int> GetLevelList()
        {
            List<int> list = new List<int>();
            for (int i = 0; i < objects.Count; i++)
            {
                MapDoor mapDoor = objects[i] as MapDoor;
                if (mapDoor != null)
                {
                    list.Add(mapDoor.Level);
                }
            }

            return list;
        }


        /// <summary>
        /// The counter is drawn in its own Begin/End pair, and the plate is drawn after End with a
        /// null batch argument.
        /// </summary>
        protected override void DrawOverlay()
		{
			batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
			counter.Draw(batch);
			batch.End();
            if (activeinfo != null)
            {
				activeinfo.Draw(null);
			}
			base.DrawOverlay();
        }

        /// <summary>
        /// Map scenes always report NotYet, so they are never won.
        /// </summary>
        protected override Level.LevelWonType LevelWon()
		{
			return Level.LevelWonType.NotYet;
		}
        /// <summary>
        /// Music restarts whenever this map scene becomes current again.
        /// </summary>
        public override GameScene.Result BackToYou()
        {
            PlayMusic();
            return base.BackToYou();
        }
    }
}
