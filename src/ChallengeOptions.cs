/*
 * Shows the challenge-mode setup screen over the running demo and turns both players' input into
 * the settings for a new HexMap. Update moves each player through a small grid of options held in
 * selected: 0 is grid size, 1 is recapture, 2 is lives and 3 is time limit. Only player 0 can
 * reach the first two. Pressing select cycles the chosen value, and Start from player 0 builds the
 * HexMap from gridsize, info and recapture. DrawOver reads the same fields each frame to draw the
 * tabs, highlighting the one each player has selected.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Shuggy
{
	class ChallengeOptions : DemoScene
	{
		/// <summary>
		/// Backing panel, 550 by 500 and centred on screen, drawn first in DrawOver so everything
		/// else sits on top of it.
		/// </summary>
		BackingBox box;
		const float BOX_WIDTH = 550;
		const float BOX_HEIGHT = 500;

		bool recapture = false;
		/// <summary>
		/// Cycles through 4, 5 and 6 on select. The board is gridsize by gridsize, shown as e.g. "5
		/// X 5".
		/// </summary>
		int gridsize = 5; //Default

		/// <summary>
		/// Per-player lives and time-limit settings, passed as a whole to the HexMap constructor.
		/// </summary>
		HexMap.PlayInfo[] info = new HexMap.PlayInfo[2];
		/// <summary>
		/// Row each player has highlighted. Player 0 starts on grid size (0) and player 1 on lives
		/// (2); player 1 can only ever reach rows 2 and 3.
		/// </summary>
		int[] selected = new int[2];

		public ChallengeOptions()
		{
			var vec = new Vector2( BOX_WIDTH, BOX_HEIGHT );
			box = new BackingBox( Global.CentreScreen(), vec, true );
			selected[0] = 0;
			selected[1] = 2;

			info[0] = new HexMap.PlayInfo();
			info[1] = new HexMap.PlayInfo();

			// Replaces the base class's select label, so the A-button banner drawn in DrawOver
			// shows the MENU_CHANGE string instead.
			astr = TextMan.GetString("MENU_CHANGE");
		}

		public override Result Update()
		{
			// Only player 0 can leave this screen, and this is checked before any option input is
			// read this update.
			if (Input.GameKeyUp(0, Input.GameKey.Back, true))
				return new Result(Result.Value.Back, Result.Transition.None);


			for (int play = 0; play < 2; ++play)
			{
				Direction d = Input.MenuDirn(false, play, true);
				if (d == Direction.Up)
				{
					// Up from lives jumps to grid size for player 0 only. This check runs before
					// the 3-to-2 step so one press moves just one row: from 3 it lands on 2, not
					// 0.
					if (play == 0 && selected[0] == 2)
					{
						MoveSound();
						selected[0] = 0;
					}
					if (selected[play] == 3)
					{
						MoveSound();
						selected[play]--;
					}
				}

				if (d == Direction.Down)
				{
					// The 2-to-3 step is tested before the 0/1-to-2 step for the same reason, so
					// from 0 one press reaches 2 and stops there.
					if (selected[play] == 2)
					{
						MoveSound();
						selected[play]++;
					}
					if ((selected[play] == 0) || (selected[play] == 1))
					{
						MoveSound();
						selected[play] = 2;
					}
				}

				if (d == Direction.Left && selected[play] == 1)
				{
					MoveSound();
					selected[play] = 0;
				}

				// Right from any row but recapture jumps player 0 to recapture, including from
				// lives or time limit. Left only goes from recapture back to grid size.
				if (d == Direction.Right && play == 0 && selected[0] != 1)
				{
					MoveSound();
					selected[play] = 1;
				}

				//SELECT
				if (Input.GameKeyUp(play, Input.GameKey.MenuSelect, true))
				{
					MoveSound();
					if (selected[play] == 0)
					{
						// Pre-increment with wrap: 6 becomes 7 and is reset to 4, so sizes run 4,
						// 5, 6, 4.
						if (++gridsize == 7)
						{
							gridsize = 4;
						}
					}

					if (selected[play] == 1)
						recapture = !recapture;
					if (selected[play] == 2)
					{
						// Lives cycle 1, 2, 3, 1 and time cycles 0, 1, 2, 0, matching the three
						// difficulty labels and the number images DrawInfo picks from.
						if (++info[play].lives == 4)
							info[play].lives = 1;
					}
					if (selected[play] == 3)
					{
						if (++info[play].time == 3)
							info[play].time = 0;
					}
				}
			}
		
			// Start from player 0 alone begins the match, passing the shared info array to the new
			// HexMap.
			if (Input.GameKeyUp(0, Input.GameKey.Start, true))
			{
				HexMap hexmap = new HexMap(gridsize, info, recapture);
				SelectSound();
				return new Result(hexmap, Result.Transition.CircleOut, true); 
			}

			// Nothing chosen this update, so the base class advances the demo behind the menu and
			// returns null.
			return base.Update();
		}

		public override void DrawOver()
		{
			var topper = GfxMenu.topper_general[0];
			var divider = GfxMenu.menudivider[0];
			var timrback = GfxMenu.menutimer[0];

			batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

			box.Draw(batch, null);

			Vector2 where = new Vector2(Global.screenWidth / 2, 92);
			topper.Draw(batch, where, Color.White, 0, topper.Centre, 1.0f, SpriteEffects.None, 0);

			where.Y += 2;//Center..

			string text = TextMan.GetString("LOCALMENU_CHALLENGE");
			TextMan.DrawText(batch, where, text, Color.Black, 1f, 0, TextMan.DrawFlags.HorCentre,
				false);

			where = Global.CentreScreen();
			where.Y += 32;
			divider.Draw(batch, where, Color.White, 0, divider.Centre, 1.0f, SpriteEffects.None, 0);
			where.Y += 160;
			timrback.Draw(batch, where, Color.White, 0, timrback.Centre, 1.0f, SpriteEffects.None, 0);

			where = new Vector2(Global.screenWidth / 2 - 256, 160);
			text = TextMan.GetString("MENU_GRID_SIZE");
			TextMan.DrawText(batch, where, text, Color.Black, 1f, 0, TextMan.DrawFlags.None,
				false);

			where += new Vector2(100, 70);
			// The tab sits 100 right of and 70 below the left edge of the label, e.g. at (centre -
			// 156, 230).
			DrawTab(where, gridsize.ToString() + " X " + gridsize.ToString(), (selected[0] == 0));

			where = new Vector2(Global.screenWidth / 2 + 256, 160);
			text = TextMan.GetString("MENU_RECAPTURE");
			TextMan.DrawText(batch, where, text, Color.Black, 1f, 0, TextMan.DrawFlags.HorRight,
				false);

			where += new Vector2(-100, 70);

			if (recapture)
				text = TextMan.GetString("MENU_ON");
			else
				text = TextMan.GetString("MENU_OFF");

			DrawTab(where, text, (selected[0] == 1));
			DrawInfo(0);
			DrawInfo(1);


			// The batch is ended here because DrawNewButton opens its own Begin/End pair through
			// DrawIconOnBanner, and a SpriteBatch cannot be begun twice.
			batch.End();

			// A's icon goes right of its label and B's goes left, mirroring their places either
			// side of the centred Start banner.
			DrawNewButton(ButtonFlags.ABut, new Vector2(-320, 280), false, BannerType.Normal);
			DrawNewButton(ButtonFlags.BBut, new Vector2(320, 280), true, BannerType.Normal);
			DrawNewButton(ButtonFlags.StartBut, new Vector2(0, 280), false, BannerType.Start);
		}

		/// <summary>
		/// Draws one player's lives and time-limit block, mirrored about the screen centre: player
		/// 0 on the left, player 1 on the right.
		/// </summary>
		void DrawInfo(int play)
		{
			Vector2 where = Vector2.Zero;

			where.Y = Global.screenHeight - 350;

			if (play == 0)
				where.X = Global.screenWidth / 2f - 300;
			else
				where.X = Global.screenWidth / 2f + 300;

			var shield = GfxMain.charsel_shields[play];
			shield.Draw(batch, where, Color.White, 0, shield.Centre, 1.0f, SpriteEffects.None, 0);

			where.Y = Global.screenHeight - 428;

			if (play == 0)
				where.X = Global.screenWidth / 2f - 270;
			else
				where.X = Global.screenWidth / 2f + 40;

			string text = TextMan.GetString("MENU_LIVES");
			TextMan.DrawText(batch, where, text, Color.Black, 1f, 0, TextMan.DrawFlags.None,
				false);

			where.Y -= 40;
			// The base head image is drawn first, and the player's chosen character head is
			// layered on it at the same top-left position.
			shield = GfxMenu.menuheads[5];
			shield.Draw(batch, where, Color.White, 0, Vector2.Zero, 1.0f, SpriteEffects.None, 0);
			shield = GfxMenu.menuheads[Global.playchars[play]];
			shield.Draw(batch, where, Color.White, 0, Vector2.Zero, 1.0f, SpriteEffects.None, 0);

			// Selects one of six number images. lives - 1 gives 0..2, and 3 is added while the
			// lives row is highlighted, so 2 lives highlighted uses index 4.
			int numtoput = info[play].lives - 1;
			if (selected[play] == 2)
				numtoput += 3;
			shield = GfxMenu.menuheadnums[numtoput];
			where += new Vector2(100, 26);
			shield.Draw(batch, where, Color.White, 0, Vector2.Zero, 1.0f, SpriteEffects.None, 0);


			//Time Limit
			TextMan.DrawFlags flags = TextMan.DrawFlags.None;

			where.Y = Global.screenHeight - 224;

			// Player 0's label is right-aligned, so both time labels grow outward from a 128-pixel
			// gap at the centre.
			if (play == 0)
			{
				where.X = Global.screenWidth / 2f - 64;
				flags = TextMan.DrawFlags.HorRight;
			}
			else
				where.X = Global.screenWidth / 2f + 64;

			text = TextMan.GetString("MENU_TIME_LIMIT");
			TextMan.DrawText(batch, where, text, Color.Black, 1f, 0, flags,
				false);


			if (play == 0)
				where += new Vector2(-100, 70);
			else
				where += new Vector2(100, 70);

			// Time values 0, 1 and 2 map to the easy, medium and hard labels.
			if (info[play].time == 0) text = TextMan.GetString("MENU_EASY");
			if (info[play].time == 1) text = TextMan.GetString("MENU_MEDIUM");
			if (info[play].time == 2) text = TextMan.GetString("MENU_HARD");

			DrawTab(where, text, (selected[play] == 3));


		}

		/// <summary>
		/// Draws a menu tab with centred text. The highlight overlay is drawn after the text, and
		/// in deferred mode that puts it on top.
		/// </summary>
		void DrawTab(Vector2 pos, string text, bool highlight)
		{
			TextMan.DrawFlags flags = TextMan.DrawFlags.VerCentre | TextMan.DrawFlags.HorCentre;

			var topper = GfxMenu.menutab[0];
			var overlay = GfxMenu.menutab[1];

			topper.Draw(batch, pos, Color.White, 0, topper.Centre, 1.0f, SpriteEffects.None, 0);

			TextMan.DrawText(batch, pos, text, Color.Black, 1f, 0, flags, false);
			if (highlight)
				overlay.Draw(batch, pos, Color.White, 0, topper.Centre, 1.0f, SpriteEffects.None, 0);
		}

		

		/// <summary>
		/// Resets lives with SetLives(0, 0), then runs the base BackToYou, which restarts menu
		/// music and turns vibration off unless the demo is paused.
		/// </summary>
		public override void YoureDone()
		{
			Level_Normal.SetLives(0, 0);

			base.BackToYou();
		}


	}
}
