/*
 * Shows and edits the control layout: with a gamepad it draws a labelled controller diagram, and
 * when Input.keysused is set it shows the keyboard bindings on one of two pages, page 0 for a
 * single player and page 1 with two players side by side. Keyboard editing steps through selected
 * and define: a first MenuSelect highlights a slot, a second arms define, and the next
 * non-function key pressed is written through Input.SetMappedKey. Back steps out one state at a
 * time, and Save(0) runs when the scene is done.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

namespace Shuggy
{
    class ControllerMenu : DemoScene
    {
        BackingBox box;
        /// <summary>
        /// Keyboard page, 0 or 1; it only changes while no slot is highlighted, so selected always
        /// indexes a row of the current page's move table.
        /// </summary>
        int page = 0;
        /// <summary>
        /// Highlighted binding slot, or null when none is; slot n stands for gamekeys[n % 6], and
        /// on page 1 slots 6 to 11 belong to the second player.
        /// </summary>
        int? selected = null;
        /// <summary>
        /// Single-player navigation table: the row is the current slot and the columns give the
        /// slot reached by Up, Down, Left and Right. From slot 1 (Up), Left goes to 3 and Right to
        /// 4, while on slot 0 Left and Right both stay on 0.
        /// </summary>
        int[,] keymoves = {
			{0,1,0,0},
			{0,2,3,4},
			{1,5,3,4},
			{1,2,3,1},
			{1,2,1,4},
			{2,5,5,5} };

        /// <summary>
        /// Order of the bindable keys; a slot index modulo this length picks the key, and the label
        /// positions in the draw routines follow the same order.
        /// </summary>
        static Input.GameKey[] gamekeys = {
			Input.GameKey.ActionPrimary,Input.GameKey.Up,Input.GameKey.Down,
			Input.GameKey.Left,Input.GameKey.Right,Input.GameKey.Jump};

        /// <summary>
        /// Two-player table where rows 6 to 11 repeat the first layout offset by 6; some edge
        /// entries cross between players, such as slot 0 Right going to 6, slot 4 Right going to 9
        /// (second player's Left) and slot 9 Left returning to 4.
        /// </summary>
        int[,] keymoves_twoplay = {
			//first player
			{0,1,0,6},
			{0,2,3,4},
			{1,5,3,4},
			{1,2,3,1},
			{1,2,1,9},
			{2,5,5,11},
			//second player
			{6,7,0,6},
			{6,8,9,10},
			{7,11,9,10},
			{7,8,4,7},
			{7,8,7,10},
			{8,11,5,11}};

		/// <summary>
		/// True while waiting for a new key for the highlighted slot; it is only set when selected
		/// has a value, and Back clears it before clearing selected, so code that sees it set can
		/// read selected.Value.
		/// </summary>
		bool define;

		public ControllerMenu()
		{
			Vector2 boxsize = new Vector2 ( 800,500 );
			box = new BackingBox ( Global.CentreScreen(), boxsize, true );

			leftthumbstr = TextMan.GetString("HELPMENU_LEFTSTICK");
			astr = TextMan.GetString("CONTROLLER_DEFINE");
		}

		public override void DrawOver ()
		{
            batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
			box.Draw ( batch );
			DrawControls ( batch, Global.CentreScreen()+new Vector2(-40,0), page, selected, define, false );
            batch.End();

			if(Input.keysused)
			{
				DrawNewButton(ButtonFlags.LeftThumb, new Vector2 (-350,250), true, BannerType.Normal);
				DrawNewButton(ButtonFlags.ABut, new Vector2 (0,250), true, BannerType.Normal);
				DrawNewButton(ButtonFlags.BBut, new Vector2 (350,250), true, BannerType.Normal);
			}
			else
			{
				DrawNewButton(ButtonFlags.BBut, new Vector2 (0,250), true, BannerType.Normal);
			}
		}

		/// <summary>
		/// Keyboard mode picks the page layout; the gamepad branch ignores page, selected and
		/// define.
		/// </summary>
		public static void DrawControls(SpriteBatch batch, Vector2 centre, int page, int? selected, bool define, bool tutorial)
		{
			if(Input.keysused)
			{
				if(page == 0)
				{
					DrawControls_Keys0 ( batch, centre, page, selected, define, tutorial );
				}
				else
				{
					DrawControls_Keys1 ( batch, centre, page, selected, define, tutorial );
				}
			}
			else
			{
				DrawControls_Pad ( batch, centre );
			}
		}

		static void DrawControls_Keys0(SpriteBatch batch, Vector2 centre, int page, int? selected, bool define, bool tutorial)
		{
			ShugTex tex = GfxMenu.Tutorial.keys[0];
			Vector2 texcentre = tex.Centre;
			Vector2 pos = centre + new Vector2 ( 120,0);
			tex.Draw ( batch, pos, Color.White, 0, texcentre, 1, SpriteEffects.None, 0 );

			string str;
			Color colour;
			Vector2[] locns = {
				new Vector2(-200,-150),
				new Vector2(-200,-70),
				new Vector2(-200,0),
				new Vector2(-280,-40),
				new Vector2(-120,-40),
				new Vector2(-200,80),
			};
			// Page 0 shows the six slots with player 0's bindings, each at its offset in locns.
			foreach(int n in Enumerable.Range(0,6))
			{
				if(selected.HasValue && selected.Value == n) colour = Color.Red;
				else colour = Color.White;
				pos = centre + locns[n];
				Keys key = Input.GetMappedKey(gamekeys[n], 0);
				if(define && selected.Value == n)
				{
					//flash light red, if reassigning
					key = Keys.None;
					// amt = |sin(ticker * 0.1)| repeats about every 31 ticks, so the colour swings
					// between red (amt 0) and white (amt 1) while the slot shows Keys.None.
					float amt = (float) Math.Abs(Math.Sin(Global.ticker * 0.1f));
					colour = new Color(1,amt,amt,1);
				}
				TextMan.DrawKey(batch, pos, colour, 1, key);
			}
			if(tutorial) str = TextMan.GetString("TUT0_1");
			else str = TextMan.GetString("CONTROLLER_ACTION");
			pos = centre + new Vector2(140,-120);
			TextMan.DrawText(batch, pos, str, Color.Black, 0.8f, 0, TextMan.DrawFlags.HorCentre | TextMan.DrawFlags.VertBottom);

			str = TextMan.GetString("CONTROLLER_MOVE");
			pos = centre + new Vector2(15,-80);
			TextMan.DrawText(batch, pos, str, Color.Black, 0.8f, 0, TextMan.DrawFlags.HorCentre);

			str = TextMan.GetString("KEYS_JUMP_00");
			pos = centre + new Vector2(-40,95);
			TextMan.DrawText(batch, pos, str, Color.Black, 0.8f, 0, TextMan.DrawFlags.HorCentre | TextMan.DrawFlags.VertCentre);
			str = TextMan.GetString("KEYS_JUMP_01");
			pos = centre + new Vector2(250,95);
			TextMan.DrawText(batch, pos, str, Color.Black, 0.8f, 0, TextMan.DrawFlags.HorCentre | TextMan.DrawFlags.VertCentre);
		}

		static void DrawControls_Keys1(SpriteBatch batch, Vector2 centre, int page, int? selected, bool define, bool tutorial)
		{
			ShugTex tex = GfxMenu.Tutorial.keys[0];
			Vector2 texcentre = tex.Centre;
			Vector2 pos = centre + new Vector2 ( 30,0);
			tex.Draw ( batch, pos, Color.White, 0, texcentre, 1, SpriteEffects.None, 0 );

			string str;
			Color colour;
			Vector2[] locns = {
				//p1
				new Vector2(-260,-150),
				new Vector2(-260,-70),
				new Vector2(-260,0),
				new Vector2(-340,-40),
				new Vector2(-180,-40),
				new Vector2(-260,80),
				//p2
				new Vector2(340,-150),
				new Vector2(340,-70),
				new Vector2(340,0),
				new Vector2(260,-40),
				new Vector2(420,-40),
				new Vector2(340,80),
			};
			foreach(int n in Enumerable.Range(0,12))
			{
				if(selected.HasValue && selected.Value == n) colour = Color.Red;
				else colour = Color.White;
				pos = centre + locns[n];
				// The first six slots read player 1's bindings and the rest player 2's, e.g. slot
				// 8 is gamekeys[2], Down, for player 2.
				int player = n<gamekeys.Length? 1 : 2;
				Keys key = Input.GetMappedKey(gamekeys[n%gamekeys.Length], player);
				if(define && selected.Value == n)
				{
					//flash light red, if reassigning
					key = Keys.None;
					float amt = (float) Math.Abs(Math.Sin(Global.ticker * 0.1f));
					colour = new Color(1,amt,amt,1);
				}
				TextMan.DrawKey(batch, pos, colour, 1, key);
			}
			if(tutorial) str = TextMan.GetString("TUT0_1");
			else str = TextMan.GetString("CONTROLLER_ACTION");
			pos = centre + new Vector2(50,-120);
			TextMan.DrawText(batch, pos, str, Color.Black, 0.8f, 0, TextMan.DrawFlags.HorCentre | TextMan.DrawFlags.VertBottom);

			str = TextMan.GetString("CONTROLLER_MOVE");
			pos = centre + new Vector2(-75,-80);
			TextMan.DrawText(batch, pos, str, Color.Black, 0.8f, 0, TextMan.DrawFlags.HorCentre);

			str = TextMan.GetString("KEYS_JUMP_00");
			pos = centre + new Vector2(-130,95);
			TextMan.DrawText(batch, pos, str, Color.Black, 0.8f, 0, TextMan.DrawFlags.HorCentre | TextMan.DrawFlags.VertCentre);
			str = TextMan.GetString("KEYS_JUMP_01");
			pos = centre + new Vector2(160,95);
			TextMan.DrawText(batch, pos, str, Color.Black, 0.8f, 0, TextMan.DrawFlags.HorCentre | TextMan.DrawFlags.VertCentre);

			//render shields by key labels
			pos = centre + new Vector2(-325,100);
			ShugTex shield = GfxMain.charsel_shields[0];
			shield.Draw(batch, pos, Color.White);
			pos = centre + new Vector2(275,100);
			shield = GfxMain.charsel_shields[1];
			shield.Draw(batch, pos, Color.White);
		}

		static void DrawControls_Pad(SpriteBatch batch, Vector2 centre)
		{
            ShugTex tex = GfxMenu.Tutorial.controller[0];
			Vector2 pos = centre + new Vector2 ( 0,-20 );
			Vector2 texcentre = tex.Centre;
			tex.Draw ( batch, pos, Color.White, 0, texcentre, 1, SpriteEffects.None, 0.5f );

			pos = centre + new Vector2 ( -280, -10 );
			string str = TextMan.GetString("CONTROLLER_MOVE");
			TextMan.DrawText ( batch, pos, str, Color.Black, 0.8f, 1, TextMan.DrawFlags.HorCentre, true );

			pos = centre + new Vector2 ( 0,-170 );
			str = TextMan.GetString("CONTROLLER_ACTION");
			TextMan.DrawText ( batch, pos, str, Color.Black, 0.8f, 1, TextMan.DrawFlags.HorCentre | TextMan.DrawFlags.VertBottom, true );

			pos = centre + new Vector2 ( 320,-80 );
			str = TextMan.GetString("CONTROLLER_JUMP");
			TextMan.DrawText ( batch, pos, str, Color.Black, 0.8f, 1, TextMan.DrawFlags.HorCentre, true );

			pos = centre + new Vector2 ( 0,130 );
			str = TextMan.GetString("CONTROLLER_BACK");
			TextMan.DrawText ( batch, pos, str, Color.Black, 0.8f, 1, TextMan.DrawFlags.HorCentre, true );
		}

		public override GameScene.Result Update()
		{
			if(Input.GameKeyUp(player, Input.GameKey.Back))
			{
				// Back undoes one level per release: first a pending rebind, then the highlight,
				// and only then does it leave the menu.
				if(define) define = false;
				else if(selected.HasValue) selected = null;
				else return new GameScene.Result(GameScene.Result.Value.Back);
			}

			if(Input.keysused)
			{
				// Highlighting and rebinding only happen in keyboard mode.
				UpdateKeys();
			}

			return base.Update ();
		}

		void UpdateKeys()
		{
			if(define)
			{
				Keys reassign = Input.AnyPressed();
				if(reassign != Keys.None)
				{
					//any key can be reassigned, except the function keys
					if(reassign<Keys.F1 || reassign>Keys.F12)
					{
						//assign it
						int player = 0;
						// Page 1 maps slots 0 to 5 to player 1 and 6 to 11 to player 2, e.g.
						// selected 9 gives 1 + 9/6 = 2; page 0 writes to player 0.
						if(page == 1) player = 1+(selected.Value/gamekeys.Length);
						Input.SetMappedKey(gamekeys[selected.Value%gamekeys.Length], player, reassign);
						define = false;
					}
				}
				// Returning here skips selection and navigation for every frame spent in define,
				// so the key pressed to rebind cannot also move the highlight in that frame.
				return;
			}

			//select, or start redefining
			if(Input.GameKeyUp(player, Input.GameKey.MenuSelect))
			{
				// First MenuSelect highlights slot 0; the next one arms define for whichever slot
				// is highlighted.
				if(!selected.HasValue) selected = 0;
				else define = true;
			}

			//navigate
			Direction dir = Input.MenuDirn(false, player);
			if(selected!=null)
			{
				int[,] movearray = keymoves;
				if(page == 1) movearray = keymoves_twoplay;
				if(dir == Direction.Up) selected = movearray[selected.Value, 0];
				if(dir == Direction.Down) selected = movearray[selected.Value, 1];
				if(dir == Direction.Left) selected = movearray[selected.Value, 2];
				if(dir == Direction.Right) selected = movearray[selected.Value, 3];
			}
			else
			{
				// With nothing highlighted, Left and Right switch between the two keyboard pages,
				// clamped to 0 and 1.
				if(dir == Direction.Left && page > 0) page--;
				if(dir == Direction.Right && page < 1) page++;
			}
		}

		public override void YoureDone ()
		{
			Save ( 0 );
		}

	}
}
