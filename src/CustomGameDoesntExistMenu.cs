/*
 * Shows a "custom game not available" message with an A-button prompt and waits for MenuSelect to
 * be released. It then sets rich presence back to the front-end menu and shuts down the
 * multiplayer service. If an accepted invite sequence is pending, it clears it and jumps to the
 * title screen; otherwise it goes back through the menu stack by a count that depends on
 * MultiplayerService.howFarBackToMatchMenu.
 */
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
	class CustomGameDoesntExistMenu : DemoScene
	{
		TextBox notavailable;

		public CustomGameDoesntExistMenu()
		{
			string str = TextMan.GetString("LOBBY_CUSTOM_GAME_NOT_AVAILABLE");
			notavailable = new TextBox(Global.CentreScreen(), str, Color.Black, 1f);

			// astr holds the CONTINUE label for the A button drawn in DrawOver.
			astr = TextMan.GetString("CONTINUE");
		}

		public override void DrawOver()
		{
			batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

			notavailable.Draw(batch);

			batch.End();

			DrawNewButton(ButtonFlags.ABut, new Vector2(0f, 100f), true, DemoScene.BannerType.Normal);
		}

		public override GameScene.Result Update()
		{
			if (Input.GameKeyUp(0, Input.GameKey.MenuSelect, true))
			{
				ProfileSignInCheck.ChangeRichPresence(ProfileSignInCheck.PresenceType.FrontEndMenu);
				// Shutdown runs before either exit path, so both the title-screen return and the
				// menu-stack return leave with the session torn down.
				MultiplayerService.Shutdown();

				// If we accepted the invite from the TitleScreen, then we go back to the title screen
				if (MultiplayerService.inviteJoinAcceptedSeq != 0)
				{
					// Both invite fields are cleared, so the invite is not treated as still
					// pending once the title screen is reached.
					MultiplayerService.inviteJoinAcceptedSeq = 0;
					MultiplayerService.inviteJoinTrigger = false;
					return new GameScene.Result(GameScene.Result.Value.TitleScreen, GameScene.Result.Transition.None);
				}

				// The count travels with the Back result: it is 2 when howFarBackToMatchMenu is 0,
				// and 3 when it is 1, which is the value LiveQuickMatchSearchMenu stores before
				// opening LiveCreateMatchMenu.
				int goto_Menu = 2 + MultiplayerService.howFarBackToMatchMenu;
				return new GameScene.Result(GameScene.Result.Value.Back, GameScene.Result.Transition.None, goto_Menu);
			}

			return base.Update();
		}
	}
}
