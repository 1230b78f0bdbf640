/*
 * Runs a teleporting-set level. The constructor loads maps\teleporting\NNNN.map, wires hot zones
 * to rotators for levels 1 to 5, sets TeleportDual on the first player and then initialises every
 * object, including the rotators just added.
 */
using System;
using Microsoft.Xna.Framework;

namespace Shuggy
{
	class Level_Teleporting : Level_Regular
	{
		public Level_Teleporting(int level, Level.StartInfo info)
			: base(level, info)
		{
			// For example, level 3 gives maps\teleporting\0003.map.
			string levelname = @"maps\teleporting\" + level.ToString("0000") + ".map";

			Init(levelname, "");
			// Must run before the Init loop so the added rotators are initialised with everything
			// else.
			LevelSpecificInit(levelnumber);
			GameObjects gameObjects = GetObjectsClass();
			(gameObjects.players[0] as Player).TeleportDual = true;
			int i;
			for (i = 0; i < objects.Count; i++)
			{
				objects[i].Init(map, gameObjects);
			}
		}


		/// <summary>
		/// Each hot zone is found through idmap and must really be a HotZone. Level 3 has two
		/// rotators over the same square, differing only in the bool, each driven by its own zone.
		/// On level 4, zones 4 to 7 all drive one rotator.
		/// </summary>
		void LevelSpecificInit(int level)
		{
			GameObjects gameObjects = GetObjectsClass();
			if (levelnumber == 1)
			{
				MapRotator maprotator = new MapRotator(MapRotator.Type.Activated, 35, 16, 45, 26, false, 0, levdata);
				objects.Add(maprotator);
				HotZone hotZone = (objects[gameObjects.idmap[6]] as HotZone);
				hotZone.SetActivated(maprotator);
			}
			if (levelnumber == 2)
			{
				MapRotator maprotator2 = new MapRotator(MapRotator.Type.Activated, 27, 11, 37, 21, false, 0, levdata);
				objects.Add(maprotator2);
				HotZone hotZone2 = (objects[gameObjects.idmap[0]] as HotZone);
				HotZone hotZone3 = (objects[gameObjects.idmap[2]] as HotZone);
				hotZone2.SetActivated(maprotator2);
				hotZone3.SetActivated(maprotator2);
			}
			if (levelnumber == 3)
			{
				MapRotator maprotator3 = new MapRotator(MapRotator.Type.Activated, 29, 23, 34, 28, false, 0, levdata);
				MapRotator maprotator4 = new MapRotator(MapRotator.Type.Activated, 29, 23, 34, 28, true, 0, levdata);
				objects.Add(maprotator3);
				objects.Add(maprotator4);
				HotZone hotZone4 = (objects[gameObjects.idmap[0]] as HotZone);
				HotZone hotZone5 = (objects[gameObjects.idmap[1]] as HotZone);
				hotZone4.SetActivated(maprotator3);
				hotZone5.SetActivated(maprotator4);
			}
			if (levelnumber == 4)
			{
				MapRotator maprotator5 = new MapRotator(MapRotator.Type.Activated, 29, 13, 35, 19, false, 0, levdata);
				objects.Add(maprotator5);
				for (int i = 4; i < 8; i++)
				{
					HotZone hotZone6 = (objects[gameObjects.idmap[i]] as HotZone);
					hotZone6.SetActivated(maprotator5);
				}
			}
			if (levelnumber == 5)
			{
				MapRotator maprotator6 = new MapRotator(MapRotator.Type.Activated, 29, 13, 35, 19, false, 0, levdata);
				objects.Add(maprotator6);
				HotZone hotZone7 = (objects[gameObjects.idmap[10]] as HotZone);
				HotZone hotZone8 = (objects[gameObjects.idmap[11]] as HotZone);
				hotZone7.SetActivated(maprotator6);
				hotZone8.SetActivated(maprotator6);
			}
		}

		/// <summary>
		/// Adds no behaviour and forwards to the base update.
		/// </summary>
		protected override Level.UpdateAction UpdateInternal()
		{
			return base.UpdateInternal();
		}
	}
}
