/*
 * Shows an animated "creating game" message and polls the multiplayer service each update for the
 * result of match creation. On success it sets rich presence by session type and opens the lobby
 * in pre-match mode. The two failure results open a network error screen with different reasons.
 * Otherwise the text keeps animating, and after a short delay Back can cancel.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Shuggy {
	class LiveCreateMatchMenu : DemoScene {
	
		TextBox creating;

		/// <summary>
		/// Starts at 60 and drops once per update; the cancel button is neither drawn nor accepted
		/// until it goes negative, which takes 61 updates.
		/// </summary>
		int waitTicker; // wait some time before offering cancel
		
		public LiveCreateMatchMenu() {
			string details = TextMan.GetString("CREATING_GAME");
			creating = new TextBox(Global.CentreScreen(), details, Color.Black, 1);
			creating.DotTicker = true;
			
			waitTicker = 60;
			
			bstr = TextMan.GetString("CANCEL");
		}

		public override void DrawOver() {
			batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
			creating.Draw(batch);
			batch.End();
			
			if (waitTicker < 0) {
				DrawNewButton(ButtonFlags.BBut, new Vector2(0, 100), true, BannerType.Normal);
			}
		}

		public override GameScene.Result Update() {
			waitTicker--;

			MultiplayerService.MP_UpdateResult match = MultiplayerService.CreateMatchUpdate();
			if (match == MultiplayerService.MP_UpdateResult.Success) {
				if (MultiplayerService.XBLASessionType == Microsoft.Xna.Framework.Net.NetworkSessionType.Ranked) {
					ProfileSignInCheck.ChangeRichPresence(ProfileSignInCheck.PresenceType.InLobbyRanked);
				} else {
					ProfileSignInCheck.ChangeRichPresence(ProfileSignInCheck.PresenceType.InLobbyStandard);
				}
				// The lobby is built with prematch true, so it opens in the ready and
				// character-select mode.
				return new GameScene.Result(new LiveLobbyMenu(true), GameScene.Result.Transition.None, true);
			} else if (match == MultiplayerService.MP_UpdateResult.VeryBad) {
				return new GameScene.Result(new NetworkErrorMenu(MultiplayerService.MP_NetworkError.CouldntConnect), GameScene.Result.Transition.None, true);
			} else if (match == MultiplayerService.MP_UpdateResult.NetworkError) {
				return new GameScene.Result(new NetworkErrorMenu(MultiplayerService.MP_NetworkError.NotConnected), GameScene.Result.Transition.None, true);
			} else {
				creating.Update();
				
				// Check for cancel
				if (waitTicker < 0 && 
				    Input.GameKeyUp(DemoScene.player, Input.GameKey.Back, true) && 
				    MultiplayerService.CreateMatchCancel()) {
					return new GameScene.Result(GameScene.Result.Value.Back, GameScene.Result.Transition.None);
				}
			}
			return base.Update();
		}
	}
}
