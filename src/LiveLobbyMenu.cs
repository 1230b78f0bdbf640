/*
 * Runs the two-player online lobby in two modes. In pre-match mode each side toggles ready and
 * picks a character, and the host starts the head-to-head level. In post-match mode it shows
 * gamertags, connection state and scores. Each update animates a ring of twelve fading blobs,
 * which is drawn in place of a missing player's head. The button labels in astr, bstr, xstr and
 * ystr follow the mode and whether a client has joined. A pre-match lobby that regains control
 * after a completed match replaces itself with a post-match one, and in a player match A from
 * there switches back to pre-match.
 */
using System;
using System.Diagnostics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;

namespace Shuggy {
	class LiveLobbyMenu : DemoScene {
		
		/// <summary>
		/// One blob of the waiting ring. Each Update moves alpha 0.02 toward 1 or 0, as fadeup
		/// says, and clamps it, so a full fade takes 50 updates.
		/// </summary>
		class WaitBlob {
			
			public void Update()
			{
				if (fadeup) {
					alpha += 0.02f;
					if (alpha > 1)
					{
						alpha = 1;
					}
				} else {
					alpha -= 0.02f;
					if (alpha < 0)
					{
						alpha = 0;
					}
				}
			
			}
			
			public float alpha = 1;
			public bool fadeup = true;
		}
		
		BackingBox box;
		/// <summary>
		/// Twelve blobs that DrawWaitingIcon spaces evenly around a circle.
		/// </summary>
		WaitBlob[] waitblobs = new WaitBlob[12];
		/// <summary>
		/// The direction the sweep in Update currently applies; it flips after each full cycle.
		/// </summary>
		bool fadeblobsup = false;
		/// <summary>
		/// The step within the sweep cycle, from 0 to 127.
		/// </summary>
		int fadeblobcount = 0;
		/// <summary>
		/// True for the ready and character-select lobby, false for the results lobby; Update can
		/// switch it to true for a rematch.
		/// </summary>
		bool prematch;
		/// <summary>
		/// Set for a newly created private match, or by Y while invites are offered; Update opens
		/// the invite UI once the guide is not visible, then clears it.
		/// </summary>
		bool doShowInvite;

		public LiveLobbyMenu(bool prematch) {
			this.prematch = prematch;
			doShowInvite = false;
			if (prematch && MultiplayerService.XBLAMatchType == MultiplayerService.MP_MatchType.CreatePrivate) {
				doShowInvite = true;
			}
			box = new BackingBox(Global.CentreScreen(), new Vector2(448,320), true);
			for (int i=0; i<waitblobs.Length; ++i) {
				waitblobs[i] = new WaitBlob();
			}

			if (prematch) {
				astr = TextMan.GetString("LOBBY_PLAYER_READY");
				bstr = TextMan.GetString("LEAVE_LOBBY");
				xstr = TextMan.GetString("LOBBY_CHANGE_CHARACTER");
				ystr = TextMan.GetString("SHOW_GAMER_CARD");
			} else {
				astr = TextMan.GetString("CONTINUE");
				xstr = TextMan.GetString("SUBMIT_FEEDBACK");
				ystr = TextMan.GetString("SHOW_GAMER_CARD");
				// In the results lobby only player matches get a Leave label, matching the B
				// button that DrawOver and Update offer only for that session type.
				if (MultiplayerService.XBLASessionType == NetworkSessionType.PlayerMatch) {
					bstr = TextMan.GetString("LEAVE_LOBBY");
				}
			}
		}

		public override void DrawOver() {
			batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
			box.Draw(batch, null);
			ShugTex divider = GfxMenu.menudivider[0];
			divider.Draw(batch, Global.CentreScreen(), Color.White, 0, divider.Centre, 1f, SpriteEffects.None, 0);
			Vector2 iconPos = new Vector2((int)(Global.screenWidth / 2), (int)(140));
			divider = GfxMenu.topper_general[0];
			divider.Draw(batch, iconPos, Color.White, 0, divider.Centre, 1f, SpriteEffects.None, 0);
			iconPos.Y += 2;
			string lobby = TextMan.GetString("LOBBY");
			TextMan.DrawText(batch, iconPos, lobby, Color.Black, 1f, 0, TextMan.DrawFlags.HorCentre, false);
			// The host goes in slot 0, 176 pixels left of centre, and the client in slot 1, 130
			// pixels right of centre.
			DrawPlayInfo(0, Global.screenWidth / 2f - (32 + 144));
			DrawPlayInfo(1, Global.screenWidth / 2f + (32 + 98));
			batch.End();
			
			if (prematch) {
				DrawNewButton(ButtonFlags.ABut, new Vector2(-256, 216), false, BannerType.Large);
				DrawNewButton(ButtonFlags.BBut, new Vector2(256, 216), true, BannerType.Large);
				DrawNewButton(ButtonFlags.YBut, new Vector2(320, 288), true, BannerType.Large);
				// The change-character prompt shows only while the local side is not ready,
				// because UpdatePreMatch ignores X after readying.
				if (MultiplayerService.AmITheHost()) {
					if (!MultiplayerService.IsHostReady()) {
						DrawNewButton(ButtonFlags.XBut, new Vector2(-320,288), false, BannerType.Large);
					}
				} else {
					if (!MultiplayerService.IsClientReady()) {
						DrawNewButton(ButtonFlags.XBut, new Vector2(-320,288), false, BannerType.Large);
					}
				}

				if (MultiplayerService.AmITheHost()) {
					// Start is offered only to the host, and only when both players are ready.
					if (MultiplayerService.IsEveryoneReady()) {
						DrawNewButton(ButtonFlags.StartBut, new Vector2(0,288), false, BannerType.Start);
					}
				}
			} else {
				DrawNewButton(ButtonFlags.ABut, new Vector2(-256, 216), false, BannerType.Large);
				if (MultiplayerService.XBLASessionType == NetworkSessionType.PlayerMatch) {
					DrawNewButton(ButtonFlags.BBut, new Vector2(256, 216), true, BannerType.Large);
				}
			}

		}

		/// <summary>
		/// Draws one player's column: head background, then the character head or the waiting ring,
		/// then shield tag, gamertag or a waiting message, and below it ready state before the
		/// match or score after. Before the match a player counts as connected when a gamertag
		/// exists; after it, the service reports connection per player.
		/// </summary>
		private void DrawPlayInfo(int player, float xpos) {
			string gt = null;
			bool connected = false;
			if (prematch) {
				if (player == 0) {
					gt = MultiplayerService.GetHostGamertag();
				} else {
					gt = MultiplayerService.GetClientGamertag();
				}
				if (gt != null) {
					connected = true;
				}
			} else {
				gt = MultiplayerService.GetMatchGamertag(player);
				connected = MultiplayerService.GetMatchStillConnected(player);
			}
			
			Vector2 iconPos = new Vector2(xpos, (int)(Global.screenHeight / 2 - 32));
			ShugTex headbg = GfxMenu.menuheads[5];
			headbg.Draw(batch, iconPos, Color.White, 0, headbg.Centre, 1f, SpriteEffects.None, 0);
			
			if (connected) {
				// The playchars entry is used directly as a menuheads index; UpdatePreMatch keeps
				// it in 0 to 4, and index 5 is the head background.
				ShugTex head = GfxMenu.menuheads[Global.playchars[player]];
				head.Draw(batch, iconPos, Color.White, 0, head.Centre, 1f, SpriteEffects.None, 0);
			} else {
				DrawWaitingIcon(iconPos);
			}
			
			Vector2 tagpos = iconPos + new Vector2(42, -56);
			ShugTex tag = GfxMain.charsel_shields[player];
			tag.Draw(batch, tagpos, Color.White, 0, tag.Centre, 1f, SpriteEffects.None, 0);

			iconPos.X += 24;
			iconPos.Y = 448;
			TextMan.DrawFlags drawFlags = TextMan.DrawFlags.HorCentre;
			if (gt == null) {
				gt = TextMan.GetString("LOBBY_WAITING_FOR_PLAYER");
			}
			TextMan.DrawText(batch, iconPos, gt, Color.Black, 0.7f, 0, TextMan.DrawFlags.HorCentre, false);


			
			if (prematch) {
				bool ready = PlayerReady(player);
				if (ready) {
					gt = TextMan.GetString("LOBBY_PLAYER_READY");
				} else {
					gt = TextMan.GetString("LOBBY_PLAYER_NOT_READY");
				}
			} else {
				if (player == 0) {
					gt = MultiplayerService.hostScore.ToString();
				} else {
					gt = MultiplayerService.clientScore.ToString();
				}
			}
			iconPos.Y += 32;
			TextMan.DrawText(batch, iconPos, gt, Color.Black, 1f, 0, drawFlags, false);
		}

		private void DrawWaitingIcon(Vector2 pos) {
			pos += new Vector2(4, 28);
			ShugTex waitbg = GfxMenu.menuwaiting[0];
			waitbg.Draw(batch, pos, Color.White, 0, waitbg.Centre, 1f, SpriteEffects.None, 0);
			
			ShugTex waitblob = GfxMenu.menuwaiting[1];
			// 2π / 12 ≈ 0.524 radians, so the blobs sit 30 degrees apart on a circle of radius 36
			// around the offset position.
			float da = (float)(Math.PI * 2) / waitblobs.Length;
			for (int i=0; i<waitblobs.Length; ++i) {
				float ang = i * da;
				Vector2 wpos = pos + Global.AngleDistToVector(ang, 36);
				Color col = new Color(1f, 1f, 1f, waitblobs[i].alpha);
				waitblob.Draw(batch, wpos, col, 0, waitblob.Centre, 1f, SpriteEffects.None, 0);
			}
		}

		public override GameScene.Result Update() {
			// When UpdateBase reports true, nothing else in this update runs and no scene change
			// is returned.
			if (this.UpdateBase())
				return null;

			LaunchTutorial(SaveGame.Tutorial.HeadToHead, false, true);

			bool allowGamercardShowLeaderboard = false;
			if (prematch) {
				allowGamercardShowLeaderboard = true;
				// With more than one signed-in party member, party invites are sent; otherwise the
				// friends list opens. While this is pending, the rest of the update is skipped,
				// including the blob animation and the ready and start handling.
				if (doShowInvite) {
					if (!Global.GuideVisible) {
						LocalNetworkGamer gamer;
						if (ProfileSignInCheck.GetMySignedInGamerPartyCount(ProfileSignInCheck.XBLAGamer1) > 1) {
							gamer = MultiplayerService.GetLocalNetworkGamerForParty();
							if (gamer != null) {
								gamer.SendPartyInvites();
							}
						} else {
							Guide.ShowFriends((PlayerIndex)ProfileSignInCheck.XBLAGamer1);
						}
						doShowInvite = false;
					}
					return base.Update();
				}
				
				if (MultiplayerService.AmITheHost()) {
					if (MultiplayerService.XBLASessionType == NetworkSessionType.PlayerMatch) {
						ystr = TextMan.GetString("SHOW_GAMER_CARD");
						// While a player-match host has no client, Y is relabelled as an invite,
						// and a Y press sets doShowInvite instead of showing a gamercard.
						if (MultiplayerService.GetClientGamertag() == null) {
							
							allowGamercardShowLeaderboard = false; // disallow leaderboards and gamercard while looking for players
							
							if (ProfileSignInCheck.GetMySignedInGamerPartyCount(ProfileSignInCheck.XBLAGamer1) > 1) {
								ystr = TextMan.GetString("INVITE_LIVE_PARTY");
							} else {
								ystr = TextMan.GetString("INVITE_FRIENDS");
							}
						}
					}
				}
			}
			
			if (prematch && Input.GameKeyUp(0, Input.GameKey.YButton, true)) {
				if (allowGamercardShowLeaderboard) {
					MultiplayerService.ShowGamercardFromLobby();
				} else {
					doShowInvite = true;
				}
			}
			
			for (int i=0; i<waitblobs.Length; ++i) {
				waitblobs[i].Update();
			}
			// The cycle is 128 steps. For counts 0 to 95, each count sets the direction of blob
			// count/8, so the blobs switch one at a time every 8 updates; for example, count 17
			// sets blob 2. Counts 96 to 127 leave all blobs alone. Reaching 128 flips the
			// direction and restarts at blob 0.
			if (++fadeblobcount == (waitblobs.Length * 8 + 32)) {
				fadeblobsup = !fadeblobsup;
				fadeblobcount = 0;
			}
			if (fadeblobcount < (waitblobs.Length * 8)) {
				waitblobs[fadeblobcount / 8].fadeup = fadeblobsup;
			}
			
			if (prematch) {
				GameScene.Result r = UpdatePreMatch();
				if (r != null)
					return r;

			} else if (MultiplayerService.XBLASessionType == NetworkSessionType.PlayerMatch) {
				// In a player match's results lobby, A starts a rematch in place. If this side was
				// the client and the network is no longer ok, an error screen opens instead.
				// Otherwise it switches to pre-match, restores the pre-match labels and
				// reinitialises the lobby state.
				if (Input.GameKeyUp(0, Input.GameKey.MenuSelect, true)) {
					if (MultiplayerService.iAmOrWasTheClient2 && !MultiplayerService.IsNetworkOk()) {
						return new GameScene.Result(new NetworkErrorMenu(MultiplayerService.MP_NetworkError.PlayerLeftPlayerMatchLobby), GameScene.Result.Transition.None, false);
					}
					prematch = true;
					astr = TextMan.GetString("LOBBY_PLAYER_READY");
					bstr = TextMan.GetString("LEAVE_LOBBY");
					xstr = TextMan.GetString("LOBBY_CHANGE_CHARACTER");
					ystr = TextMan.GetString("SHOW_GAMER_CARD");
					MultiplayerService.InitLobby();
					// ensure correct info regarding chars selected is up to date, will not be sent until once updated else
					MultiplayerService.resendLobby = 1;
					MultiplayerService.TogglePlayerCharacter()	;// force update
				}
				if (Input.GameKeyUp(0, Input.GameKey.Back, true)) {
					return new GameScene.Result(new LobbyQuitQuestionMenu(), GameScene.Result.Transition.None, true);
				}
			} else if (Input.GameKeyUp(0, Input.GameKey.MenuSelect, true)) {
				return new GameScene.Result(new LobbyQuitQuestionMenu(), GameScene.Result.Transition.None, true);
			}
			
			return base.Update();
		}
		
		/// <summary>
		/// Handles pre-match input for one update and returns a scene to switch to, or null to
		/// stay. It checks the ready toggle first, then Back, then the start condition, and
		/// character changes last.
		/// </summary>
		GameScene.Result UpdatePreMatch() {
			bool startNow = false;

			// toggle whether player is ready
			if (Input.GameKeyUp(0, Input.GameKey.MenuSelect, true)) {
				bool ready;
				if (MultiplayerService.AmITheHost()) {
					ready = PlayerReady(0);
				} else {
					ready = PlayerReady(1);
				}
				// The label comes from the state read before ToggleReadyState. A player who was
				// ready, and is about to become unready, sees A offered as the ready action again.
				if (ready) {
					astr = TextMan.GetString("LOBBY_PLAYER_READY");
				} else {
					astr = TextMan.GetString("LOBBY_PLAYER_NOT_READY");
				}
				MultiplayerService.ToggleReadyState();
			}
				
			// check for quit (possibly with message to other as to why)
			if (Input.GameKeyUp(0, Input.GameKey.Back, true)) {
				return new GameScene.Result(new LobbyQuitQuestionMenu(), GameScene.Result.Transition.None, true);
			}

			// see if both ready and start game
			if (MultiplayerService.AmITheHost()) {
				if (MultiplayerService.IsEveryoneReady()) {
					if (Input.GameKeyUp(0, Input.GameKey.Start, true)) {
						if (MultiplayerService.StartPlayingGame()) {
							startNow = true;
						}
					}
				}
			} else {
				if (MultiplayerService.HasHostSignalledStartPlayingGame()) {
					// switch from lobby to playing
					startNow = true;
				}
			}
				
			// The currentLevel null check creates the level only once, even if the start condition
			// holds over several updates. The level is stored on the service and shown with a
			// circle-out transition.
			if (startNow && MultiplayerService.currentLevel == null) {
				Trace.WriteLine("StartPlayingGame");
				ProfileSignInCheck.ChangeRichPresence(ProfileSignInCheck.PresenceType.PlayingMultiPlayerHead);
				MultiplayerService.liveMatch = true;
				MultiplayerService.currentLevel = new Level_HeadToHead(MultiplayerService.levelNum, null);
				return new GameScene.Result(MultiplayerService.currentLevel, DemoScene.Result.Transition.CircleOut, true);
			}

			if (MultiplayerService.AmITheHost()) {
				if (!MultiplayerService.IsHostReady()) {
					if (Input.GameKeyUp(0, Input.GameKey.XButton, true)) {
						// The host's X cycles its character 0 to 4 and back to 0, skipping the
						// client's choice when a client is present. For example, with host 3 and
						// client 4, the host moves to 4, clashes and becomes 0.
						if (++Global.playchars[0] == 5) {
							Global.playchars[0] = 0;
						}
						if (MultiplayerService.GetClientGamertag() != null && Global.playchars[0] == Global.playchars[1]) {
							if (++Global.playchars[0] == 5) {
								Global.playchars[0] = 0;
							}
						}
						MultiplayerService.TogglePlayerCharacter();
					}
				}
				// This runs every update, even after readying: if a present client's character
				// equals the host's, the host's advances by one, so after this step the two
				// differ.
				if (MultiplayerService.GetClientGamertag() != null && Global.playchars[0] == Global.playchars[1]) {
					if (++Global.playchars[0] == 5) {
						Global.playchars[0] = 0;
					}
					MultiplayerService.TogglePlayerCharacter();
				}
			}
				
			if (!MultiplayerService.AmITheHost()) {
				if (!MultiplayerService.IsClientReady()) {
					if (Input.GameKeyUp(0, Input.GameKey.XButton, true)) {
						// The client cycles the same way but always skips the host's character,
						// whether or not anyone else is known to be present.
						if (++Global.playchars[1] == 5) {
							Global.playchars[1] = 0;
						}
						if (Global.playchars[0] == Global.playchars[1]) {
							if (++Global.playchars[1] == 5) {
								Global.playchars[1] = 0;
							}
						}
						MultiplayerService.TogglePlayerCharacter();
					}
				}
			}
			
			return null;
		}
		
		/// <summary>
		/// Slot 0 maps to host readiness and any other slot to client readiness.
		/// </summary>
		bool PlayerReady(int play)
		{
			if (play == 0) {
				return MultiplayerService.IsHostReady();
			} else {
				return MultiplayerService.IsClientReady();
			}
		}
		
		/// <summary>
		/// After a completed match returns to a pre-match lobby, this raises howFarBackToMatchMenu
		/// by one, which LobbyQuitQuestionMenu adds to its back count. It then resets presence to
		/// the lobby type, clears iAmOrWasTheClient1 and returns a post-match lobby.
		/// </summary>
		public override GameScene.Result BackToYou() {

			if (prematch && MultiplayerService.matchCompleted) {
				MultiplayerService.howFarBackToMatchMenu++;
				if (MultiplayerService.XBLASessionType == NetworkSessionType.Ranked) {
					ProfileSignInCheck.ChangeRichPresence(ProfileSignInCheck.PresenceType.InLobbyRanked);
				} else {
					ProfileSignInCheck.ChangeRichPresence(ProfileSignInCheck.PresenceType.InLobbyStandard);
				}
				MultiplayerService.iAmOrWasTheClient1 = false;
				
				return new GameScene.Result(new LiveLobbyMenu(false), GameScene.Result.Transition.None, true);
			}
			return base.BackToYou();
		}
	}
}
