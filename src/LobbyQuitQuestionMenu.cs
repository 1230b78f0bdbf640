/*
 * Asks whether to leave the lobby. Leave resets presence to the front end, shuts down the
 * multiplayer service, and pops back to the match menu, or to the title screen when leaving
 * because an invite was accepted. Back only closes the question.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Shuggy {
	class LobbyQuitQuestionMenu : DemoScene {
		TextBox leave;
    
		public LobbyQuitQuestionMenu() {
			string details = TextMan.GetString("LOBBY_QUIT_QUESTION");
			leave = new TextBox(Global.CentreScreen(), details, Color.Black, 1);
			astr = TextMan.GetString("LEAVE");
			bstr = TextMan.GetString("CANCEL");
		}

		public override void DrawOver() {
			batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
			leave.Draw(batch);
			batch.End();
			
			DrawNewButton(ButtonFlags.ABut, new Vector2(-200,150), false, BannerType.Normal);	
			DrawNewButton(ButtonFlags.BBut, new Vector2(200,150), true, BannerType.Normal);	
		}

		public override GameScene.Result Update() {
			if (Input.GameKeyUp(0, Input.GameKey.MenuSelect, true)) {
				ProfileSignInCheck.ChangeRichPresence(ProfileSignInCheck.PresenceType.FrontEndMenu);
				// The number of scenes to pop is 3 plus howFarBackToMatchMenu, for example 4 after
				// coming through the custom match menu, which set it to 1.
				int back = 3 + MultiplayerService.howFarBackToMatchMenu;
				MultiplayerService.Shutdown();
				// A nonzero sequence means an invite was accepted; it and the join trigger are
				// cleared before going to the title screen rather than the match menu.
				if (MultiplayerService.inviteJoinAcceptedSeq != 0) {
					// if quitting lobby/match due to accepted invite 
					MultiplayerService.inviteJoinAcceptedSeq = 0;
					MultiplayerService.inviteJoinTrigger = false;
					return new GameScene.Result(GameScene.Result.Value.TitleScreen, GameScene.Result.Transition.None);
				} else {
					return new GameScene.Result(GameScene.Result.Value.Back, GameScene.Result.Transition.None, back);
				}
			}
			if (Input.GameKeyUp(0, Input.GameKey.Back, true)) {
				return new GameScene.Result(GameScene.Result.Value.Back, GameScene.Result.Transition.None);
			}
			return base.Update();
		}
	}
}
