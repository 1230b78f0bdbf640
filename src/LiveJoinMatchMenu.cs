/*
 * Shows an animated "joining game" box while MultiplayerService.QuickMatchUpdate is polled once
 * per Update. On success it sets rich presence to ranked or standard lobby from XBLASessionType
 * and replaces itself with LiveLobbyMenu(true). On Failed or VeryBad it clears inviteJoinTrigger
 * and moves to CustomGameDoesntExistMenu. Back is honoured only after a short delay and only if
 * JoinMatchCancel agrees.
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
	class LiveJoinMatchMenu : DemoScene
	{
		TextBox joining;
		int waitTicker;

		public LiveJoinMatchMenu()
		{
			string str = TextMan.GetString("JOINING_GAME");

			joining = new TextBox(Global.CentreScreen(), str, Color.Black, 1f);
			joining.DotTicker = true;

			// waitTicker is decremented at the start of each Update, so it reaches -1 on the 61st
			// call, which is the first frame the Back key can cancel.
			waitTicker = 60;
		}

		public override void DrawOver()
		{
			batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

			joining.Draw(batch);

			batch.End();

			DrawNewButton(ButtonFlags.BBut, new Vector2(0f, 100f), true, DemoScene.BannerType.Normal);
		}

		public override GameScene.Result Update()
		{
			waitTicker--;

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
				// inviteJoinTrigger is cleared before showing the failure menu, which then reads
				// inviteJoinAcceptedSeq to choose between the title screen and the menu stack.
				MultiplayerService.inviteJoinTrigger = false;
				return new GameScene.Result(new CustomGameDoesntExistMenu(), GameScene.Result.Transition.None, true);
			}

			joining.Update();

			// Because of &&, JoinMatchCancel is only called after the delay and on a Back release.
			// If it returns false, the scene stays and polling continues next frame.
			if ((waitTicker < 0 && Input.GameKeyUp(player, Input.GameKey.Back, true)) && MultiplayerService.JoinMatchCancel())
				return new GameScene.Result(GameScene.Result.Value.Back, GameScene.Result.Transition.None);

			return base.Update();
		}
	}
}
