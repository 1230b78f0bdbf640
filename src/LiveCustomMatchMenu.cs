using System.Linq;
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
	/// <summary>
	/// Browses up to ten custom matches, lets the player pick one to join, and can search again.
	/// </summary>
	class LiveCustomMatchMenu : DemoScene
	{
		enum State { Searching, ListingGames, NoGamesFound };

		BackingBox box;
		State state;
		int selected;
		int searchdots;

		string[] entries;

		public LiveCustomMatchMenu()
		{
			box = new BackingBox(Global.CentreScreen(), new Vector2(256f, 320f), true);

			// Fixed at ten slots to match the ten drawn rows; a null slot is an empty row that
			// selection skips.
			entries = new string[10];

			xstr = TextMan.GetString("SEARCH_AGAIN");
		}

		public override void DrawOver()
		{
			ShugTex topper = GfxMenu.topper_general[0];

			batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

			box.Draw(batch, null);

			Vector2 topperPos = new Vector2(Global.screenWidth / 2, 128.0f);
			topper.Draw(batch, topperPos, Color.White, 0.0f, topper.Centre, 1.0f, SpriteEffects.None, 0.0f);

			// Moves the title text down to sit inside the topper graphic.
			topperPos.Y += 6;

			string str = TextMan.GetString("CUSTOM_MATCH");
			TextMan.DrawText(batch, topperPos, str, Color.Black, 0.8f, 0.0f, TextMan.DrawFlags.HorCentre, false);


			// First, we draw the game entries.
			Vector2 gameEntryPos = new Vector2(Global.screenWidth / 2, 216f);

			for (int i = 0; i < 10; i++)
			{
				Color textCol = Color.Black;
				ShugTex? tex = null;
				if (i % 2 == 0)
					tex = GfxMenu.linebreaker[0];

				if (i == selected && state == State.ListingGames)
				{
					tex = GfxMenu.linebreaker[1];
					textCol = Color.White;
				}

				if (tex != null)
					tex.Value.Draw(batch, gameEntryPos, Color.White, 0.0f, tex.Value.Centre, new Vector2(10f, 1f),
						SpriteEffects.None, 0.0f);

				if (entries[i] != null)
					TextMan.DrawText(batch, gameEntryPos, entries[i], textCol, 0.7f, 0.0f, TextMan.DrawFlags.HorCentreVertCentre, false);

				gameEntryPos.Y += 32;
			}


			// Then we draw any message on top, like "No games found" or "Searching for games..", etc.

			DrawMessage();

			batch.End();

			// Then, draw the buttons.

			DrawNewButton(ButtonFlags.ABut, new Vector2(-220f, 208f));
			DrawNewButton(ButtonFlags.BBut, new Vector2(220f, 208f), true);
			DrawNewButton(ButtonFlags.XBut, new Vector2(-220f, 280f), false, BannerType.Large);
		}

		void DrawMessage()
		{
			TextMan.DrawFlags flags = TextMan.DrawFlags.None;
			ShugTex banner = GfxMenu.cantfind_banner[0];
			Vector2 bannerPos = Global.CentreScreen();
			Vector2 textPos = bannerPos + new Vector2(0f, 30f);

			string msg;
			if (state == State.Searching)
			{
				msg = TextMan.GetString("SEARCHING_FOR_GAMES");
				textPos.X -= 120f;

				// searchdots runs 0 to 23, so this gives 0, 1 or 2 dots, each lasting eight
				// frames.
				int i = searchdots / 8;
				while (i-- > 0)
					msg += ".";
			}
			else if (state == State.NoGamesFound)
			{
				msg = TextMan.GetString("NO_GAMES_FOUND");
				flags = TextMan.DrawFlags.HorCentre;
			}
			else
			{
				// ListingGames
				return;
			}

			banner.Draw(batch, bannerPos, Color.White, 0f, banner.Centre, 1f, SpriteEffects.None, 0f);
			TextMan.DrawText(batch, textPos, msg, Color.Black, 0.8f, 0f, flags, false);
		}

		public override GameScene.Result Update()
		{
			// Check if we're still connected to XBL, and make sure the Guide isn't open.
			SignedInGamer me = ProfileSignInCheck.GetMySignedInToLiveGamer(ProfileSignInCheck.XBLAGamer1);
			// Does nothing this frame while no Live gamer is signed in.
			if (me == null)
				return base.Update();

			// For now, on instead issue if the Guide is open is to restart the "browse games" sequence.
			// The reason is that if we open the online menu from the pause screen, that means that our current
			// thread need to die, but a new network session may or may not need to be created.
			// So we basically tell it to retry from scratch by "going back to square one".
			if (state != State.ListingGames)
				for (int i = 0; i < 10; i++)
					entries[i] = null;

			if (Global.GuideVisible)
			{
				state = State.NoGamesFound;
				MultiplayerService.DisposeAvailableSessions();
			}

			// If the back button is pressed, we go a step backwards.
			if (Input.GameKeyUp(player, Input.GameKey.Back, true))
			{
				bool retval = true;
				// A search in progress has to be cancelled first; if that fails, the menu stays
				// and tries again on a later press.
				if (state == State.Searching)
					retval = MultiplayerService.QuickMatchCancel();

				if (retval)
				{
					MultiplayerService.DisposeAvailableSessions();
					return new GameScene.Result(GameScene.Result.Value.Back, GameScene.Result.Transition.None);
				}
			}

			// If the button is pressed, retry to find games. But only if we were NOT still searching.
			if (state != State.Searching && Input.GameKeyUp(player, Input.GameKey.XButton, true))
			{
				SignedInGamer tryLive = ProfileSignInCheck.GetMySignedInToLiveGamer(ProfileSignInCheck.XBLAGamer1);
				if (tryLive == null)
					return new GameScene.Result(new NetworkErrorMenu(MultiplayerService.MP_NetworkError.NotConnected), GameScene.Result.Transition.None);
				
				state = State.Searching;
				MultiplayerService.quickMatchStartTrigger = true;
			}

			// Update net input.
			if (state == State.ListingGames)
			{
				int last = selected;

				if (Input.GameKeyUp(player, Input.GameKey.Up, true))
				{
					// Steps up past empty slots; stopping at index 0 keeps the index in range, and
					// if slot 0 is empty as well the previous selection is restored.
					do
					{
						selected--;
					} while (selected > 0 && entries[selected] == null);

					if (selected < 0)
						selected = 0;

					if (entries[selected] == null)
						selected = last;
				}

				if (Input.GameKeyUp(player, Input.GameKey.Down, true))
				{
					// Steps down past empty slots, stopping at the last index; if that slot is
					// empty too, the selection is left where it was.
					do
					{
						++selected;
					} while (selected < entries.Length - 1 && entries[selected] == null);

					if (selected >= entries.Length || entries[selected] == null)
						selected = last;
				}

				if (Input.GameKeyUp(player, Input.GameKey.MenuSelect, true))
				{
					// selected is the slot index in the list filled by ListAvailableSessions, so
					// the join uses the session behind that row.
					MultiplayerService.JoinMatchStart(selected);
					return new GameScene.Result(new LiveJoinMatchMenu(), GameScene.Result.Transition.None, true);
				}
			}
			else if (state == State.Searching)
			{
				MultiplayerService.MP_UpdateResult res = MultiplayerService.QuickMatchUpdate();

				if (res == MultiplayerService.MP_UpdateResult.Success)
				{
					state = State.ListingGames;
					// Fills entries from the sessions that were found; selection starts again at
					// the top row.
					MultiplayerService.ListAvailableSessions(ref entries);
					selected = 0;
				}
				else if (res == MultiplayerService.MP_UpdateResult.Failed ||
					res == MultiplayerService.MP_UpdateResult.VeryBad)
				{
					state = State.NoGamesFound;
				}

				// Wraps at 24 so the dot count cycles through 0 to 2.
				if (++searchdots == 24)
					searchdots = 0;
			}

			return base.Update();
		}
	}
}
