/*
 * Runs a quick-match search in two phases selected by NoGamesFound. While searching, it polls
 * QuickMatchUpdate each frame: success sets lobby rich presence and opens LiveLobbyMenu(true), and
 * Failed or VeryBad switch to the second phase. The second phase offers creating a game (A) or
 * going back (B). Creating sets the match type to Create, raises createMatchStartTrigger, records
 * howFarBackToMatchMenu = 1 and opens LiveCreateMatchMenu. Backing out of the search goes through
 * QuickMatchCancel.
 */
using System.Text;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

namespace Shuggy
{
	class LiveQuickMatchSearchMenu : DemoScene
	{
		/// <summary>
		/// Once true, this flag is never reset here, and it switches both what DrawOver shows and
		/// which input Update reads.
		/// </summary>
		bool NoGamesFound = false;
		TextBox searching;
		TextBox create;
		/// <summary>
		/// waitTicker counts down from 60 in every Update; it gates both drawing the B button and
		/// accepting Back during the search.
		/// </summary>
		int waitTicker;

		public LiveQuickMatchSearchMenu()
		{
			string str = TextMan.GetString("SEARCHING_FOR_GAMES");
			searching = new TextBox(Global.CentreScreen(), str, Color.Black, 1f);
			searching.DotTicker = true;

			create = new TextBox(Global.CentreScreen(), TextMan.GetString("CREATE_GAME_QUESTION"), Color.Black, 1f);

			waitTicker = 60;

			// The A and B labels read CREATE and CANCEL, the choices offered once no games are
			// found.
			astr = TextMan.GetString("CREATE");
			bstr = TextMan.GetString("CANCEL");
		}

		public override void DrawOver()
		{
			batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

			if (NoGamesFound)
				create.Draw(batch);
			else
				searching.Draw(batch);

			batch.End();

			if (NoGamesFound)
			{
				DrawNewButton(ButtonFlags.ABut, new Vector2(-200f, 100f), false, DemoScene.BannerType.Normal);
				DrawNewButton(ButtonFlags.BBut, new Vector2(200f, 100f), true, DemoScene.BannerType.Normal);
			}
			else
			{
				// The B button appears only once waitTicker is negative, matching the moment
				// Update starts accepting Back.
				if (waitTicker < 0)
					DrawNewButton(ButtonFlags.BBut, new Vector2(0f, 100f), true, DemoScene.BannerType.Normal);
			}
		}

		public override GameScene.Result Update()
		{
			waitTicker--;

			if (NoGamesFound)
			{
				if (Input.GameKeyUp(player, Input.GameKey.MenuSelect, true))
				{
					// Create a new game, since we couldn't find any to join.
					MultiplayerService.XBLAMatchType = MultiplayerService.MP_MatchType.Create;
					MultiplayerService.createMatchStartTrigger = true;
					// CustomGameDoesntExistMenu adds this value to 2 when it computes how many
					// menus to go back.
					MultiplayerService.howFarBackToMatchMenu = 1;
					return new GameScene.Result(new LiveCreateMatchMenu(), GameScene.Result.Transition.None, true);
				}
				else if (Input.GameKeyUp(player, Input.GameKey.Back, true))
					return new GameScene.Result(GameScene.Result.Value.Back, GameScene.Result.Transition.None);
			}
			else
			{
				MultiplayerService.MP_UpdateResult res = MultiplayerService.QuickMatchUpdate();

				if (res == MultiplayerService.MP_UpdateResult.Success)
				{
					if (MultiplayerService.XBLASessionType == NetworkSessionType.Ranked)
						ProfileSignInCheck.ChangeRichPresence(ProfileSignInCheck.PresenceType.InLobbyRanked);
					else
						ProfileSignInCheck.ChangeRichPresence(ProfileSignInCheck.PresenceType.InLobbyStandard);

					return new GameScene.Result(new LiveLobbyMenu(true), GameScene.Result.Transition.None, true);
				}
				else if (res == MultiplayerService.MP_UpdateResult.Failed ||
					res == MultiplayerService.MP_UpdateResult.VeryBad)
				{
					// The rest of this frame still runs the search branch; the create prompt takes
					// over on the next Update.
					NoGamesFound = true;
				}

				searching.Update();

				// A NetworkError result triggers the cancel attempt without a key press or the
				// delay. If QuickMatchCancel returns false, the search stays active and is polled
				// again next frame.
				if ((waitTicker < 0 && Input.GameKeyUp(player, Input.GameKey.Back, true)) ||
					res == MultiplayerService.MP_UpdateResult.NetworkError)
				{
					if (MultiplayerService.QuickMatchCancel())
						return new GameScene.Result(GameScene.Result.Value.Back, GameScene.Result.Transition.None);
				}
			}

			return base.Update();
		}
	}
}
