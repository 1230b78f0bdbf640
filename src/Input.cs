/*
 * Polls the keyboard and four gamepads on each Update, keeping the previous and current snapshots
 * so that queries can detect the frame on which a press or release happened. A GameKey is checked
 * on the gamepad first, then through the keyboard mapping table that Init fills, and whichever
 * source matched is recorded in keysused. SetVibration reads keysused to skip rumble for keyboard
 * players. SetVibration starts rumble for the flagged players, and each Update then lowers its
 * strength and resends it. Edge queries compare the two most recent Update calls, so their results
 * change only when Update runs.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Shuggy
{
    static class Input
    {
        /// <summary>
        /// Snapshots from the two most recent Update calls; every edge test compares them.
        /// </summary>
        static KeyboardState prevkeys = new KeyboardState();
        static KeyboardState curkeys = new KeyboardState();
		/// <summary>
		/// One slot per PlayerIndex 0 to 3; player arguments index these arrays directly, so they
		/// must stay in that range.
		/// </summary>
		static GamePadState [] prevpad = new GamePadState[4];
		static GamePadState [] curpad = new GamePadState[4];
        /// <summary>
        /// Current rumble strength, lowered by 0.025 per Update: 0.5 fades to zero after 20
        /// updates.
        /// </summary>
        static float maxvibe = 0.0f;
		static bool vibeon = false;
		/// <summary>
		/// Bit flags: 1 drives the XBLAGamer1 pad and 2 drives the XBLAGamer2 pad.
		/// </summary>
		static int vibrateplayers = 0;

		public static bool Vibration { set { vibeon = value; } }

		/// <summary>
		/// Fills keyboard columns 0 to 2 of mapping; KeyDown uses column 0 in single-player mode
		/// and for menu keys, and uses column 1+player for other keys in two-player mode.
		/// </summary>
		public static void Init()
		{
			// player 1 on keyboard

			mapping[(int)GameKey.Left,0] = Keys.A;
			mapping[(int)GameKey.Right,0] = Keys.D;
			mapping[(int)GameKey.Up,0] = Keys.W;
			mapping[(int)GameKey.Down,0] = Keys.S;
			mapping[(int)GameKey.Jump,0] = Keys.Space;
			mapping[(int)GameKey.ActionPrimary,0] = Keys.Enter;
			mapping[(int)GameKey.Pause,0] = Keys.Escape;
			// SwapPlayer shares Space with Jump in column 0, so one press reports both.
			mapping[(int)GameKey.SwapPlayer,0] = Keys.Space;
			mapping[(int)GameKey.Back,0] = Keys.Escape;
			mapping[(int)GameKey.ShowTutorial,0] = Keys.F1;
			mapping[(int)GameKey.XButton,0] = Keys.F3;
			mapping[(int)GameKey.YButton,0] = Keys.F2;
			mapping[(int)GameKey.MenuSelect,0] = Keys.Enter;
			mapping[(int)GameKey.MenuLeft,0] = Keys.Left;
			mapping[(int)GameKey.MenuRight,0] = Keys.Right;
			mapping[(int)GameKey.MenuUp,0] = Keys.Up;
			mapping[(int)GameKey.MenuDown,0] = Keys.Down;

			// player 2 on keyboard

			mapping[(int)GameKey.Left,1] = Keys.A;
			mapping[(int)GameKey.Right,1] = Keys.D;
			mapping[(int)GameKey.Up,1] = Keys.W;
			mapping[(int)GameKey.Down,1] = Keys.S;
			mapping[(int)GameKey.Jump,1] = Keys.C; // Keys.Space risks conflict with P1
			mapping[(int)GameKey.ActionPrimary,1] = Keys.F; // Keys.Enter risks conflict with P1
			mapping[(int)GameKey.Pause,1] = Keys.Escape;
			mapping[(int)GameKey.XButton,1] = Keys.F3;
			mapping[(int)GameKey.YButton,1] = Keys.F2;

			// player 3 on keyboard

			mapping[(int)GameKey.Left,2] = Keys.NumPad4;
			mapping[(int)GameKey.Right,2] = Keys.NumPad6;
			mapping[(int)GameKey.Up,2] = Keys.NumPad8;
			mapping[(int)GameKey.Down,2] = Keys.NumPad5;
			mapping[(int)GameKey.Jump,2] = Keys.NumPad3;
			mapping[(int)GameKey.ActionPrimary,2] = Keys.Add;
			mapping[(int)GameKey.Pause,2] = Keys.Escape;
			mapping[(int)GameKey.XButton,2] = Keys.F3;
			mapping[(int)GameKey.YButton,2] = Keys.F2;
		}

        /// <summary>
        /// Both snapshots become empty states, so a key held through Clear reads as a fresh press
        /// after the next Update.
        /// </summary>
        public static void Clear()
        {
			prevkeys = new KeyboardState();
			curkeys = new KeyboardState();
			for(int i=0; i<4; ++i)
			{
				prevpad[i] = new GamePadState();
				curpad[i] = prevpad[i];
			}
        }

		public static Keys GetMappedKey(GameKey gamekey, int player)
		{ return mapping[(int)gamekey, player]; }

		public static void SetMappedKey(GameKey gamekey, int player, Keys key)
		{ mapping[(int)gamekey, player] = key; }

		/// <summary>
		/// Returns a key only on the frame where every key has just been released, for example F
		/// after F is let go; otherwise Keys.None.
		/// </summary>
		public static Keys AnyPressed()
		{
			Keys[] prevkeycol = prevkeys.GetPressedKeys();
			Keys[] curkeycol = curkeys.GetPressedKeys();

			if(prevkeycol.Length != 0 && curkeycol.Length == 0)
				return prevkeycol[0];

			return Keys.None;
		}

        // keyboard and gamepad handled in the same way
        public static void Update()
        {
            // Shifting before reading keeps prev one frame behind cur.
            prevkeys = curkeys;
			curkeys = Keyboard.GetState();

			for(int i=0; i<4; ++i)
			{
				prevpad[i] = curpad[i];
				curpad[i] = GamePad.GetState((PlayerIndex) i);
			}

			if(maxvibe > 0.0f)
			{
				if((maxvibe -= 0.025f) < 0.0f)
					maxvibe = 0.0f;
			}

			// Resending the decayed strength each frame is what makes rumble fade; a slot whose
			// value is -1 is skipped.
			if((vibrateplayers & 1) != 0 && (int) ProfileSignInCheck.XBLAGamer1 != -1) 
				GamePad.SetVibration((PlayerIndex) ProfileSignInCheck.XBLAGamer1, maxvibe, maxvibe);
			if((vibrateplayers & 2) != 0 && (int) ProfileSignInCheck.XBLAGamer2 != -1) 
				GamePad.SetVibration((PlayerIndex) ProfileSignInCheck.XBLAGamer2, maxvibe, maxvibe);
          }

		public static bool IsConnected(int player)
		{
			// Every player index reports connected.
			return true; // force the controller check in the storage
		}

		public static bool GameKeyDown(int player, GameKey key, bool edge = false)
		{ return GameKeyDown(player, key, edge, false); }

		/// <summary>
		/// With edge set, the key must be down now and not down in the previous snapshot, so
		/// holding it returns true only on the first frame.
		/// </summary>
		public static bool GameKeyDown(int player, GameKey key, bool edge, bool on_first_menu)
		{
			if(!GameKeyDown(player, true, key, on_first_menu)) return false;
			return !edge || !GameKeyDown(player, false, key, on_first_menu);
		}

		public static bool GameKeyUp(int player, GameKey key, bool edge = true)
		{ return GameKeyUp(player, key, edge, false); }


		/// <summary>
		/// Up now; with edge, which is the default here, it must also have been down before, so
		/// only the release frame returns true.
		/// </summary>
		public static bool GameKeyUp(int player, GameKey key, bool edge, bool on_first_menu)
		{
			if(GameKeyDown(player, true, key, on_first_menu)) return false;
			return !edge || GameKeyDown(player, false, key, on_first_menu);
		}

		public static bool KeyUp(Keys key, bool edge)
		{
			if(curkeys.IsKeyDown(key)) return false;
			return !edge || prevkeys.IsKeyDown(key);
		}

		/// <summary>
		/// Pad is checked before keyboard; each successful check, including the previous-snapshot
		/// check made for edges, overwrites keysused.
		/// </summary>
		private static bool GameKeyDown(int player, bool CheckCurPad, GameKey key, bool on_first_menu)
		{
			if(GamePadButtonDown(player, CheckCurPad, key, on_first_menu))
			{
				keysused = false;
				return true;
			}
			if(KeyDown(player, CheckCurPad, key))
			{
				keysused = true;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Stick directions and triggers count only past half deflection (0.5). Several keys share
		/// inputs: A serves Jump and MenuSelect, Start serves Pause and Start, Right shoulder
		/// serves SwapPlayer and RightBumper, and Back matches either B or the Back button.
		/// </summary>
		private static bool GamePadButtonDown(int player, bool CheckCurPad, GameKey key, bool on_first_menu)
		{
			GamePadState padstate;
			if(CheckCurPad) padstate = curpad[player];
			else padstate = prevpad[player];

			if(key == GameKey.Jump && padstate.Buttons.A == ButtonState.Pressed)
				return true;
			if((key == GameKey.ActionPrimary || key == GameKey.Action) && padstate.Triggers.Right > 0.5f)
				return true;
			if(key == GameKey.ActionSecondary && padstate.Triggers.Left > 0.5f)
				return true;
			if((key == GameKey.Left || key == GameKey.MenuLeft) && (padstate.ThumbSticks.Left.X < -0.5f || padstate.DPad.Left == ButtonState.Pressed))
				return true;
			if((key == GameKey.Right || key == GameKey.MenuRight) && (padstate.ThumbSticks.Left.X > 0.5f || padstate.DPad.Right == ButtonState.Pressed))
				return true;
			if((key == GameKey.Up || key == GameKey.MenuUp) && (padstate.ThumbSticks.Left.Y > 0.5f || padstate.DPad.Up == ButtonState.Pressed))
				return true;
			if((key == GameKey.Down || key == GameKey.MenuDown) && (padstate.ThumbSticks.Left.Y < -0.5f || padstate.DPad.Down == ButtonState.Pressed))
				return true;
			if(key == GameKey.Pause && padstate.Buttons.Start == ButtonState.Pressed)
				return true;
			if(key == GameKey.SwapPlayer && padstate.Buttons.RightShoulder == ButtonState.Pressed)
				return true;
			if(key == GameKey.Back && padstate.Buttons.B == ButtonState.Pressed)
				return true;
			if(key == GameKey.Start && padstate.Buttons.Start == ButtonState.Pressed)
				return true;
			if(key == GameKey.Back && padstate.Buttons.Back == ButtonState.Pressed)
				return true;
			if(key == GameKey.ShowTutorial && padstate.Buttons.Back == ButtonState.Pressed)
				return true;
			if(key == GameKey.CheatUp && padstate.DPad.Up == ButtonState.Pressed)
				return true;
			if(key == GameKey.CheatDown && padstate.DPad.Down == ButtonState.Pressed)
				return true;
			if(key == GameKey.CheatLeft && padstate.DPad.Left == ButtonState.Pressed)
				return true;
			if(key == GameKey.CheatRight && padstate.DPad.Right == ButtonState.Pressed)
				return true;
			if(key == GameKey.XButton && padstate.Buttons.X == ButtonState.Pressed)
				return true;
			if(key == GameKey.YButton && padstate.Buttons.Y == ButtonState.Pressed)
				return true;
			if(key == GameKey.LeftBumper && padstate.Buttons.LeftShoulder == ButtonState.Pressed)
				return true;
			if(key == GameKey.RightBumper && padstate.Buttons.RightShoulder == ButtonState.Pressed)
				return true;
			if(key == GameKey.MenuSelect && padstate.Buttons.A == ButtonState.Pressed)
				return true;
			return false;
		}

		private static bool KeyDown(int player, bool CheckCurPad, GameKey key)
		{
			KeyboardState keystate;
			if(CheckCurPad) keystate = curkeys;
			else keystate = prevkeys;

			int kind;

			// In two-player mode the menu keys and Back still read column 0, while other keys read
			// column 1 for player 0 and column 2 for player 1.
			if(!Global.twoplayer) kind = 0; // player 1
			else switch(key)
			{
				case GameKey.Back:
				case GameKey.MenuLeft:
				case GameKey.MenuRight:
				case GameKey.MenuUp:
				case GameKey.MenuDown:
				case GameKey.MenuSelect:
					kind = 0; // player 1
					break;

				default:
					kind = 1 + player; // 1 for player1, 2 for player2
					break;
			}

			// Action accepts either mapped action key, FullScreen is Alt+Enter regardless of
			// mapping, and any column past 2 returns false before it can index past mapping.
			if(key == GameKey.Action)
				return keystate.IsKeyDown(mapping[(int)GameKey.ActionPrimary, kind]) ||
				       keystate.IsKeyDown(mapping[(int)GameKey.ActionSecondary, kind]);
			else if(key == GameKey.FullScreen)
				return (keystate.IsKeyDown(Keys.LeftAlt) || keystate.IsKeyDown(Keys.RightAlt)) && keystate.IsKeyDown(Keys.Enter);
			else if(kind > 2) return false;
			return keystate.IsKeyDown(mapping[(int)key, kind]);
		}

		/// <summary>
		/// Always reads the current snapshots.
		/// </summary>
		public static float DPadAngle(bool on_first_menu, int player, out float speed)
		{ return DPadAngle(on_first_menu, player, true, out speed); }

		/// set speed if controller is analogue, otherwise keyboard-like
		/// angle (-pi, pi); 0 is up, +ve go clockwise
		private static float DPadAngle(bool on_first_menu, int player, bool checkcurpad, out float speed)
		{
			GamePadState padstate;
			KeyboardState keystate;
			if(checkcurpad)
			{
				padstate = curpad[player];
				keystate = curkeys;
			}
			else
			{
				padstate = prevpad[player];
				keystate = prevkeys;
			}
			// The components are swapped here, but the length, which becomes speed, is the same
			// either way.
			Vector2 speedvec = new Vector2(padstate.ThumbSticks.Left.Y, padstate.ThumbSticks.Left.X);
			speed = Vector2.Distance(Vector2.Zero, speedvec);

			// Atan2(x, y) makes up 0 and right +pi/2: a stick at (1, 0) gives pi/2 with speed 1.
			if(speed != 0.0f) return (float) Math.Atan2(padstate.ThumbSticks.Left.X, padstate.ThumbSticks.Left.Y);

			// Keyboard fallback uses the arrow keys, not mapping, at full speed; Right is tested
			// before Left, so holding both reads as right.
			speed = 1.0f;
			if(keystate.IsKeyDown(Keys.Right))
			{
				if(keystate.IsKeyDown(Keys.Up)) return (float) Math.PI/4.0f;
				if(keystate.IsKeyDown(Keys.Down)) return (float) Math.PI*3.0f/4.0f;
				return (float) Math.PI/2.0f;
			}

			if(keystate.IsKeyDown(Keys.Left))
			{
				if(keystate.IsKeyDown(Keys.Up)) return (float) -Math.PI/4.0f;
				if(keystate.IsKeyDown(Keys.Down)) return (float) -Math.PI*3.0f/4.0f;
				return (float) -Math.PI/2.0f;
			}

			if(keystate.IsKeyDown(Keys.Up))
				return 0.0f;

			if(keystate.IsKeyDown(Keys.Down))
				return (float) Math.PI;

			// No input from either source gives speed 0 and angle 0.
			speed = 0.0f;
			return 0.0f;
		}

		// player 1 and 2 correspond to game controllers
		private static int MapPlayer(int player)
		{
			// On a client the 0/1 player indices are swapped before lookup; 1 then maps to
			// XBLAGamer2 and any other value maps to XBLAGamer1.
			if(MultiplayerService.AmITheClient())
			{
				player = 1-player;
			}

			if(player == 1) player = ProfileSignInCheck.XBLAGamer2;
			else player = ProfileSignInCheck.XBLAGamer1;
			return player;
		}


		/// <summary>
		/// Checks in the order Up, Down, Left, Right; edge defaults to true, so a held key reports
		/// its direction once.
		/// </summary>
		public static Direction MenuDirn(bool on_first_menu, int player, bool edge = true)
		{
			if(GameKeyDown(player, GameKey.MenuUp, edge, on_first_menu))
				return Direction.Up;

			if(GameKeyDown(player, GameKey.MenuDown, edge, on_first_menu))
				return Direction.Down;

			if(GameKeyDown(player, GameKey.MenuLeft, edge, on_first_menu))
				return Direction.Left;

			if(GameKeyDown(player, GameKey.MenuRight, edge, on_first_menu))
				return Direction.Right;

			return Direction.None;
		}

		/// <summary>
		/// Below half deflection nothing is reported; otherwise the angle from DPadAngle picks the
		/// quarter centred on up, down, left or right, for example 0.3 gives Up.
		/// </summary>
		private static Direction SpeedAngleToDirn(float speed, float angle)
		{
			if(speed < 0.5f) return Direction.None;
			if(angle > -Math.PI/4 && angle < Math.PI/4) return Direction.Up;
			if(angle > Math.PI*3.0/4.0 || angle < -Math.PI*3.0/4.0) return Direction.Down;
			if(angle > -Math.PI*3.0/4.0 && angle < -Math.PI/4) return Direction.Left;
			if(angle < Math.PI*3.0/4.0 && angle > Math.PI/4) return Direction.Right;

			return Direction.None;
		}

		/// <summary>
		/// Arrow keys override the stick and return ±1, with Left winning over Right; without them
		/// the raw stick axis of that player's pad is returned, with up positive.
		/// </summary>
		public static float DPad(int player, bool hor)
		{
			if(hor && curkeys.IsKeyDown(Keys.Left)) return -1.0f;
			if(hor && curkeys.IsKeyDown(Keys.Right)) return 1.0f;
			if(!hor && curkeys.IsKeyDown(Keys.Up)) return 1.0f;
			if(!hor && curkeys.IsKeyDown(Keys.Down)) return -1.0f;

			if(hor) return curpad[player].ThumbSticks.Left.X;
			return curpad[player].ThumbSticks.Left.Y;
		}

		/// <summary>
		/// Values index the first dimension of mapping and Count sizes it, so new keys belong
		/// before Count.
		/// </summary>
		public enum GameKey
		{
			Left=0,
			Right,
			Up,
			Down,
			Jump,
			Action,
			ActionPrimary,
			ActionSecondary,
			Pause,
			SwapPlayer,
			Back,
			ShowTutorial,
			Start,
			CheatUp,
			CheatDown,
			CheatLeft,
			CheatRight,
			XButton,
			YButton,
			LeftBumper,
			RightBumper,
			MenuSelect,
			MenuLeft,
			MenuRight,
			MenuUp,
			MenuDown,
			FullScreen,
			Count
		};

		public static void SetVibratePlayers(int playerflags)
		{ vibrateplayers = playerflags; }

		/// <summary>
		/// Only raises strength: with 0.3 still decaying, a request of 0.2 is ignored, while 0.6 is
		/// sent at once and then decays in Update.
		/// </summary>
		public static void SetVibration(float speed)
		{
			if(!vibeon) return; // vibrate turned off in storage
			if(keysused) return; // was last key pressed on keyboard

			if(speed > maxvibe)
			{
				if((vibrateplayers & 1) != 0 && (int) ProfileSignInCheck.XBLAGamer1 != -1) 
					GamePad.SetVibration((PlayerIndex) ProfileSignInCheck.XBLAGamer1, speed, speed);
				if((vibrateplayers & 2) != 0 && (int) ProfileSignInCheck.XBLAGamer2 != -1) 
					GamePad.SetVibration((PlayerIndex) ProfileSignInCheck.XBLAGamer2, speed, speed);
				maxvibe = speed;
			}
		}

		/// <summary>
		/// Starts true, so SetVibration returns early until a gamepad input has matched.
		/// </summary>
		public static bool keysused = true;
		/// <summary>
		/// Indexed [GameKey, column], with three keyboard columns.
		/// </summary>
		private static Keys[,] mapping = new Keys[(int) GameKey.Count,3];
	}

}
