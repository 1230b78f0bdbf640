/*
 * Lets two players pick different characters from five portraits, then opens the scene named by
 * the WhereTo value given to the constructor. Update reads each player's direction and confirm
 * keys and moves Global.playchars, skipping any character the other active player holds. It
 * records each confirmation in confirmed. With keyboard play, player 1 stays inactive until player
 * 0 confirms, a rule PlayerActive applies to both input and drawing. Once both are confirmed a
 * countdown runs and MoveToNextScene builds the next scene. Init, run on construction and on
 * return, clears the confirmations and the second gamer.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;

namespace Shuggy
{
	class CharacterSelect : DemoScene
	{
		const int NUM_CHARS = 5;
		IAsyncResult storageResult;
		ErrorBox errorbox = null;

		/// <summary>
		/// Offsets of each portrait from the top-left of the centred selection image, indexed by
		/// character.
		/// </summary>
		Vector2[] CHAR_POS = new Vector2[NUM_CHARS] { new Vector2( 32, 166 ), new Vector2( 128, 185 ), new Vector2( 222, 165 ), new Vector2( 339, 198 ), new Vector2( 479, 179 ) };
		WhereTo follow;
		bool[] confirmed = new bool[2];
		/// <summary>
		/// Counts updates once both players are confirmed. It is reset to 60 on any update where
		/// they are not.
		/// </summary>
		int startcount;
		int player_selected_before_show_signin = -1;

		public enum WhereTo
		{
			CoOpMap,
			ChallengeOpts,
			HeadToHead
		}

		public CharacterSelect( WhereTo follow )
		{
			this.follow = follow;
			Init();
		}

		void Init()
		{
			confirmed[0] = false;
			confirmed[1] = false;

			player_selected_before_show_signin = -1;

			// Clears the second gamer slot so each visit starts without a second profile.
			ProfileSignInCheck.SetGamerID( 2, -1, false );
		}

		public override Result Update()
		{
			for ( int player = 0; player < 2; ++player )
			{
				// With keyboard input, player 1 is ignored until player 0 has confirmed.
				if ( Input.keysused && !confirmed[0] && player == 1 )
				{
				}
				else
				{
					if ( Input.GameKeyUp( player, Input.GameKey.Back, true ) )
					{
						// Back from an unconfirmed player leaves the screen and clears the second
						// gamer. From a confirmed player it only withdraws the confirmation.
						if ( !confirmed[player] )
						{
							//i.e. if they're not already signed in, sign them out. (Disable two-player)
							//Doesn't change anything if already signed out.
							ProfileSignInCheck.SetGamerID( 2, -1, false );
							return new Result( Result.Value.Back, Result.Transition.None );
						}
						else
							confirmed[player] = false;
					}

					if ( !confirmed[player] )
					{
						Direction dir = Input.MenuDirn( false, player, true );

						// While this field is negative, player 1's direction is replaced by the
						// first non-None direction from device indexes 0 to 3 other than
						// XBLAGamer1. If none is found, dir ends as None.
						if ( player == 1 && player_selected_before_show_signin < 0 ) // Player 2 signin
						{
							//Look for first down keypress from other PC keyboards.
							for ( int i = 0; i < 4; ++i )
							{
								if ( i != ProfileSignInCheck.XBLAGamer1 )
								{
									dir = Input.MenuDirn( true, i, true );
									if ( dir != Direction.None )
										break;
								}
							}
						}

						if ( dir == Direction.Left )
						{
							do
							{
								// Post-decrement wrap: 0 becomes 4. The loop repeats while the
								// other active player holds the same character, so player 0 on 2
								// with player 1 on 1 steps 2 to 1 to 0.
								if ( Global.playchars[player]-- == 0 )
									Global.playchars[player] = NUM_CHARS - 1;
							}
							while ( PlayerActive( 1 - player ) && Global.playchars[1 - player] == Global.playchars[player] );
						}

						if ( dir == Direction.Right )
						{
							do
							{
								// Pre-increment wrap: reaching 5 returns to 0, and taken
								// characters are skipped as with Left.
								if ( ++Global.playchars[player] == NUM_CHARS )
									Global.playchars[player] = 0;
							}
							while ( PlayerActive( 1 - player ) && Global.playchars[1 - player] == Global.playchars[player] );
						}

						if ( Input.GameKeyUp( player, Input.GameKey.Start, true ) ||
							Input.GameKeyUp( player, Input.GameKey.MenuSelect, true ) )
						{
							confirmed[player] = true;

							// Keyboard play gives player 1 a default character different from
							// player 0's: 0, or 1 if player 0 took 0.
							if ( player == 0 && Input.keysused )
							{
								if ( Global.playchars[0] != 0 )
								{
									Global.playchars[1] = 0;
								}
								else
									Global.playchars[1] = 1;
							}

							// Leaves the player loop, so no later player is handled in the update
							// where a confirmation happens.
							break;

						}




					}
				}
			}

			if ( confirmed[0] && confirmed[1] )
			{
				// Post-decrement from 60 means the scene changes on the 61st consecutive update
				// with both confirmed. Any unconfirm resets the count.
				if ( startcount-- == 0 )
				{
					return MoveToNextScene();
				}
			}
			else
				startcount = 60;

			return base.Update();
		}

		Result MoveToNextScene()
		{
			GameScene scene = null;
			Result res = null;

			// Every WhereTo value sets res. Head-to-head picks a random arena index from 0 to 7
			// and marks the match as not live.
			if ( follow == WhereTo.ChallengeOpts )
			{
				scene = new ChallengeOptions();
				res = new Result( scene, Result.Transition.None, true );
			}

			if ( follow == WhereTo.HeadToHead )
			{
				MultiplayerService.liveMatch = false;
				scene = new Level_HeadToHead( Global.rnd.Next( 8 ), null );
				res = new Result( scene, Result.Transition.CircleOut, true );
			}

			if ( follow == WhereTo.CoOpMap )
			{
				scene = new Level_CoOpMap( "dungeon", -1 );
				res = new Result( scene, Result.Transition.CircleOut, true );
			}



			return res;
		}

		public override void DrawOver()
		{
			batch.Begin( SpriteSortMode.Deferred, BlendState.NonPremultiplied );

			ShugTex img = GfxMain.charselect[0];
			// Top-left of the centred background; portraits and shields are placed relative to it.
			Vector2 charpos = Global.CentreScreen() - img.Centre;
			img.Draw( batch, charpos, Color.White );

			for ( int characters = 0; characters < NUM_CHARS; ++characters )
			{
				// Unpicked portraits are grey and half transparent. An active player's current
				// pick is light grey, or full white once confirmed.
				var tint = new Color( 128, 128, 128, 128 );

				img = GfxMain.bigchars[characters];

				for ( int player = 0; player < 2; ++player )
				{

					if ( Global.playchars[player] == characters && PlayerActive( player ) )
					{
						if ( confirmed[player] )
							tint = Color.White;
						else
							tint = new Color( 192, 192, 192, 255 );
					}
				}

				img.Draw( batch, charpos + CHAR_POS[characters], tint );
			}

			// The second layer is drawn over the portraits.
			img = GfxMain.charselect[1];
			img.Draw( batch, charpos, Color.White );

			Vector2 pos = Global.CentreScreen();
			pos.Y -= 190;
			TextMan.DrawText( batch, pos, TextMan.GetString( "CHARSELECT" ), Color.Black, 1, 0.5f, TextMan.DrawFlags.HorCentre, false );

			// Ended before DrawNewButton, which opens its own batch.
			batch.End();

			DrawNewButton(ButtonFlags.ABut, new Vector2(-240, 216), false, BannerType.Normal);
			DrawNewButton(ButtonFlags.BBut, new Vector2(240, 216), true, BannerType.Normal);

			batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

			for ( int player = 0; player < 2; ++player )
			{
				if ( PlayerActive( player ) )
				{
					img = GfxMain.charsel_shields[player];
					Vector2 shieldpos = charpos + CHAR_POS[Global.playchars[player]];
					// Centres the shield on a point 128 pixels right of the portrait's left edge,
					// at a fixed height 100 below screen centre.
					shieldpos.X += 128 - img.Width / 2f;
					shieldpos.Y = Global.screenHeight / 2f + 100;
					img.Draw( batch, shieldpos, Color.White );
				}
			}

			batch.End();

			if ( errorbox != null )
				errorbox.Draw();
		}

		/// <summary>
		/// Without keyboard input both players are always active. With it, player 1 becomes active
		/// only after player 0 confirms.
		/// </summary>
		bool PlayerActive( int player )
		{
			return !Input.keysused || player == 0 || confirmed[0];
		}

		public override Result BackToYou()
		{
			Init();

			return base.BackToYou();
		}

		public override void YoureDone()
		{
			device1 = null;

			// Releases the second gamer's storage device and slot if one was assigned.
			if ( ProfileSignInCheck.XBLAGamer2 != -1 )
			{
				ProfileSignInCheck.SetStorageDevice( ProfileSignInCheck.XBLAGamer2, null );
				ProfileSignInCheck.SetGamerID( 2, -1, false );
			}

			base.YoureDone();
		}
	}
}
