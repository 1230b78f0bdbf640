/*
 * Shows a boxed prompt about connecting for leaderboards. Each update, once the guide is closed
 * and the first gamer's profile qualifies for leaderboard viewing, it opens the totals
 * leaderboard; Back leaves.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Shuggy {
	class LeaderboardConnectSignInMenu : DemoScene
	{
		BackingBox box;
		
		public LeaderboardConnectSignInMenu()
		{
			string title = TextMan.GetString("CONNECT_LIVE_LEADERBOARDS");
			// The box is the measured title plus 32 pixels in each dimension (16 per side), so a
			// longer localised string widens it.
			Vector2 strSize = Global.gamefont.MeasureString(title);
			strSize += new Vector2(32, 32);
			box = new BackingBox(Global.CentreScreen(), strSize, true);
			
			title = TextMan.GetString("CONNECT_LIVE_LEADERBOARDS");
		}
		
		public override GameScene.Result Update()
		{
			// The profile is not checked while the system guide is open, so the leaderboard
			// appears only after the guide closes.
			if (!Global.GuideVisible) {
				if (ProfileSignInCheck.ValidProfileForLeaderboardView(ProfileSignInCheck.XBLAGamer1)) {
					LeaderboardMenu leaders = new LeaderboardMenu(LeaderboardMenu.Type.Totals, 0, null);
					GameScene.Result menuRes = new GameScene.Result(leaders, GameScene.Result.Transition.None, false);
					return menuRes;
				}
			}
			
			if (Input.GameKeyUp(0, Input.GameKey.Back, true))
			{
				return new GameScene.Result(GameScene.Result.Value.Back, GameScene.Result.Transition.None);
			}
			return base.Update();
		}
		
		public override void DrawOver()
		{
			batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
			box.Draw(batch, null);
			TextMan.DrawText(batch, box.Pos, TextMan.GetString("CONNECT_LIVE_LEADERBOARDS"), Color.Black, 1, 0, TextMan.DrawFlags.HorAndVertCentre, false);
			batch.End();
			
			DrawNewButton(ButtonFlags.BBut, new Vector2(0,220), true, BannerType.Normal);
		}
	}
}
