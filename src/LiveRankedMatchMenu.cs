/*
 * Offers quick, custom and create choices for an online match. A choice first requires the first
 * gamer to be signed in to Live, and shows a not-connected error otherwise. A valid choice records
 * the match type, sets the matching start trigger and sets howFarBackToMatchMenu, which the lobby
 * quit question later adds to its back depth, then opens the matching screen. X launches the
 * head-to-head tutorial.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace Shuggy {
	class LiveRankedMatchMenu : MenuBase
	{
		public LiveRankedMatchMenu()
		{
			string[] names = { TextMan.GetString("QUICK_MATCH"), TextMan.GetString("CUSTOM_MATCH"), TextMan.GetString("CREATE_MATCH")};
			Init(names);
			
			xstr = TextMan.GetString("INSTRUCTIONS");
		}

		public override GameScene.Result Update()
		{
			// On Pause this returns null at once, so no selection, Back or X handling runs that
			// update.
			MenuBase.MenuOut menuIn = UpdateMenu();
			if (menuIn == MenuBase.MenuOut.Pause) {
				return null;
			}
			if (menuIn == MenuBase.MenuOut.Selected) {
				SignedInGamer gamer = ProfileSignInCheck.GetMySignedInToLiveGamer(ProfileSignInCheck.XBLAGamer1, false);
				if (gamer == null)
				{
					return new GameScene.Result(new NetworkErrorMenu(MultiplayerService.MP_NetworkError.NotConnected), GameScene.Result.Transition.None, true);
				}
				else if (selected == 0)
				{
					MultiplayerService.XBLAMatchType = MultiplayerService.MP_MatchType.Quick;
					MultiplayerService.quickMatchStartTrigger = true;
					MultiplayerService.howFarBackToMatchMenu = 0;
					return new GameScene.Result(new LiveQuickMatchSearchMenu(), GameScene.Result.Transition.None, true);
				}
				else if (selected == 1)
				{
					MultiplayerService.XBLAMatchType = MultiplayerService.MP_MatchType.Custom;
					MultiplayerService.quickMatchStartTrigger = true;
					// Custom goes through one more menu before searching, so the quit question
					// must pop one extra screen; quick and create use 0.
					MultiplayerService.howFarBackToMatchMenu = 1;
					return new GameScene.Result(new LiveCustomMatchMenu(), GameScene.Result.Transition.None, true);
				}
				else if (selected == 2)
				{
					MultiplayerService.XBLAMatchType = MultiplayerService.MP_MatchType.Create;
					// Create uses its own trigger, createMatchStartTrigger, while both search
					// choices set quickMatchStartTrigger.
					MultiplayerService.createMatchStartTrigger = true;
					MultiplayerService.howFarBackToMatchMenu = 0;
					return new GameScene.Result(new LiveCreateMatchMenu(), GameScene.Result.Transition.None, true);
				}
			}
			if (menuIn == MenuBase.MenuOut.Back)
			{
				return new GameScene.Result(GameScene.Result.Value.Back, GameScene.Result.Transition.None);
			}
			if (Input.GameKeyUp(player, Input.GameKey.XButton, true))
			{
				LaunchTutorial(SaveGame.Tutorial.HeadToHead, true, false);
			}
			return base.Update();
		}
		
		public override void DrawOver()
		{
			base.DrawOver();
			
			DrawNewButton(ButtonFlags.ABut, new Vector2(-200,150), false, BannerType.Normal);	
			DrawNewButton(ButtonFlags.BBut, new Vector2(200,150), true, BannerType.Normal);
			DrawNewButton(ButtonFlags.XBut, new Vector2(0,210), true, BannerType.Large);	
		}
	}
}
