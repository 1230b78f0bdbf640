/*
 * Runs a two-player cooperative level on top of the regular level logic. InitScene loads the co-op
 * map, gives each player a number and character image, and adds level-specific objects and links.
 * It initializes every object only after that, so the added objects are included. Each update lets
 * both players swap control together, then runs the regular update. A win may be held back so a
 * key-found or new-best-time message plays first.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Shuggy
{
	class Level_CoOp : Level_Regular
	{
		bool justswapped;
		int init_level;

		public Level_CoOp(
			int level,
			StartInfo info)
			: base(level, info)
		{
			// Kept so InitScene can build the map path after construction; level 7 gives
			// "maps\coop\0007.map".
			init_level = level;
		}

		public override void InitScene()
		{
			base.InitScene();

			Global.twoplayer = true;

			// creates map & objects
			Init("maps\\coop\\" + init_level.ToString("0000") + ".map", "COOP_");

			players[0].PlayerNumber = 0;
			players[1].PlayerNumber = 1;

			players[0].PlayerImage = Global.playchars[0];
			players[1].PlayerImage = Global.playchars[1];

			LevelSpecificInitCoop(this.levelnumber);

			GameObjects get = GetObjectsClass();

			for (int i = 0; i < objects.Count; ++i)
			{
				objects[i].Init(this.map, get);
			}
		}

		void LevelSpecificInitCoop(int level)
		{
			GameObjects get = GetObjectsClass();

			if (level == 2)
			{
				this.LinkBlockPlatform(get, 31, 4, 5, 6, 7);
			}

			if (levelnumber == 4 || levelnumber == 9)
			{
				objects.Add(new MapRotator(
					MapRotator.Type.ActionKey,
					16, 0, 48, 32, true, 0, this.levdata));

				this.map.RotateEdges = true;
			}

			if (level == 5)
			{
				MapRotator rot1 = new MapRotator(
					MapRotator.Type.Activated,
					21, 8, 43, 30, false, 0, this.levdata);
				MapRotator rot2 = new MapRotator(
					MapRotator.Type.Activated,
					21, 8, 43, 30, true, 0, this.levdata);

				objects.Add(rot1);
				objects.Add(rot2);

				// The switches are looked up in objects through get.idmap, and each is linked to
				// the rotator it triggers.
				Switch sw1 = objects[get.idmap[8]] as Switch;
				Switch sw2 = objects[get.idmap[9]] as Switch;

				sw1.SetActivated(rot1);
				sw2.SetActivated(rot2);
			}

			if (level == 25)
			{
				Vector2 pos = new Vector2(14, 52);

				objects.Add(new Level25CoOp_Platform(pos, 0, this.levdata));
				objects.Add(new Level25CoOp_Platform(pos, 1, this.levdata));
				objects.Add(new Level25CoOp_Platform(pos, 2, this.levdata));
			}

			if (level == 27 || level == 28)
			{
				this.LinkBlockPlatform(get, 0, 1, 2, 3, 4);
			}

			if (level == 46)
			{
				this.players[0].PowerJump = true;
			}

			if (level == 47)
			{
				MapRotator rot1 = new MapRotator(
					MapRotator.Type.Activated,
					32, 16, 46, 30, false, 0, this.levdata);
				MapRotator rot2 = new MapRotator(
					MapRotator.Type.Activated,
					18, 2, 32, 16, false, 0, this.levdata);

				objects.Add(rot1);
				objects.Add(rot2);

				HotZone hz1 = objects[get.idmap[2]] as HotZone;
				HotZone hz2 = objects[get.idmap[3]] as HotZone;

				hz1.SetActivated(rot1);
				hz2.SetActivated(rot2);
			}

			if (this.levelnumber == 48)
			{
				MapRotator rot1 = new MapRotator(
					MapRotator.Type.Activated,
					16, 0, 48, 32, true, 0, this.levdata);

				objects.Add(rot1);

				HotZone hz1 = objects[get.idmap[0]] as HotZone;

				hz1.SetActivated(rot1);
			}
		}

		protected override UpdateAction UpdateInternal()
		{
			if (Input.GameKeyDown(0, Input.GameKey.SwapPlayer) &&
				Input.GameKeyDown(1, Input.GameKey.SwapPlayer))
			{
				// justswapped allows one swap per joint press; it stays set until either player
				// lets go of the key.
				if (!this.justswapped)
				{
					// Starting from 0 and 1, players[0] takes 1 and players[1] takes 1 - 1 = 0;
					// the next swap gives 0 and 1 again.
					players[0].PlayerNumber = players[1].PlayerNumber;
					players[1].PlayerNumber = 1 - players[1].PlayerNumber;
					players[0].Highlight = true;
					players[1].Highlight = true;
					this.justswapped = true;
				}
			}
			else
			{
				this.justswapped = false;
			}

			UpdateAction action = base.UpdateInternal();

			if (action == UpdateAction.JustWon &&
				(this.regflags & RegFlags.NoKeyWin) == 0)
			{
				// If the win is not yet recorded for this pair of saves and no key is pending, the
				// win is held for 180 frames so the base update shows the key-found text and then
				// returns Won. Otherwise a timed level finished with time left is held for 230
				// frames for the best-time message.
				if (!GameScene.savegame0.LevelDoneCoop(
					GameScene.savegame1, this.levelnumber) && Global.keywon == null)
				{
					this.keywondelay = 180;
					return UpdateAction.None;
				}
				else if ((this.flags & Flags.TimeDown) != 0)
				{
					if (this.GetTimeLeft().Ticks > 0)
					{
						this.newbesttimedelay = 230;
						return UpdateAction.None;
					}
				}
			}

			return action;
		}
	}
}
