/*
 * Tracks which controller pads belong to player one and player two, listens for profile sign-in
 * and sign-out events, and on each Update decides whether a profile change must send the game back
 * to the start menu. The event handlers only record that something happened and on which assigned
 * pad. Update compares the signed-in gamers with the gamertag and Live status captured by
 * SetGamerID, raises a pending start-menu signal and clears the event markers. HasSignInChanged
 * then reports that signal. SetGamerID has to assign the pads first, because while both stay at -1
 * Update finds nothing to check.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;

namespace Shuggy
{
	static class ProfileSignInCheck
	{
		/// <summary>
		/// Explicit values. ChangeRichPresence records one of these as the request, and Update
		/// copies it into currentPresenceType.
		/// </summary>
		public enum PresenceType
		{
			NotSet = 0,
			FrontEndMenu = 1,
			IdleNotPlaying = 2,
			InLobbyStandard = 3,
			InLobbyRanked = 4,
			PlayingSinglePlayer = 5,
			PlayingMultiPlayerCoop = 6,
			PlayingMultiPlayerHead = 7,
			PlayingMultiPlayerChallenge = 8,
			PlayingSinglePlayer_dungeon = 9,
			PlayingSinglePlayer_clocktower = 10,
			PlayingSinglePlayer_gallery = 11,
			PlayingSinglePlayer_graveyard = 12,
			PlayingSinglePlayer_boilerroom = 13
		};

		/// <summary>
		/// Pad index of player one held as an int, with -1 for no player. Update skips every check
		/// for a gamer whose value is negative.
		/// </summary>
		public static int XBLAGamer1 = -1;
		public static int XBLAGamer2 = -1;

		/// <summary>
		/// Player 0 always maps to player one's pad. Any other player maps to player two's pad,
		/// except during a live multiplayer session, where it also maps to player one. For example,
		/// player 1 with liveMultiPlayer false gives XBLAGamer2.
		/// </summary>
		public static int GetGamerForAchievements(int player)
		{
			int ret;

			ret = XBLAGamer1;
			if ((player != 0) && (!MultiplayerService.liveMultiPlayer))
			{
				ret = XBLAGamer2;
			}

			return ret;
		}

		static bool sendToStartMenuSignal = false;
		static bool sendToStartMenuShowScreen = false;
		static string gamer1Gamertag = null;
		static string gamer2Gamertag = null;
		static bool gamer1IsSignedInToLive = false;
		static bool gamer2IsSignedInToLive = false;
		/// <summary>
		/// Reset value for the per-player event markers. A handler overwrites it with the pad index
		/// of the matching player, so Update's comparison with XBLAGamer1 or XBLAGamer2 matches
		/// only when an event hit that pad since the last Update.
		/// </summary>
		static int gamer1SignedInOutEvent = 1000;
		static int gamer2SignedInOutEvent = 1000;
		/// <summary>
		/// While this is false, Update refreshes the stored Live status instead of comparing
		/// against it.
		/// </summary>
		static bool signedInOutEventOccured = false;
		static bool signedInOutEventMPActive = false;

		/// <summary>
		/// Presence is kept as a requested value and an applied value. The sign-in handlers and
		/// SetGamerID reset the applied one to NotSet.
		/// </summary>
		static PresenceType currentPresenceType = PresenceType.NotSet;
		static PresenceType newPresenceType = PresenceType.FrontEndMenu;

		public static bool firstTimeTryAgain = false;
		/// <summary>
		/// While set, HasSignInChanged swallows the start-menu signal and returns 0.
		/// </summary>
		public static bool isFirstTime = false;

		public static void Update(bool activeMP)
		{
			// Returning early while the guide is visible leaves the event markers untouched, so
			// they are judged on the first Update after the guide closes.
			if ( Global.GuideVisible ) {
				return;
			}

			bool gamer1NotSignedIn = false;
			bool gamer2NotSignedIn = false;
			bool gamer1DifferentSignedInGamer = false;
			bool gamer2DifferentSignedInGamer = false;

			// Each assigned player starts out flagged as missing. The loop clears that flag only
			// if some signed-in gamer sits on that pad, so an empty pad raises the signal. With
			// player two assigned, fewer than two signed-in gamers also counts as not signed in.
			if (XBLAGamer2 >= 0)
			{
				gamer2DifferentSignedInGamer = true;

				if (SignedInGamer.SignedInGamers.Count < 2)
				{
					gamer2NotSignedIn = true;
				}
			}
			if (XBLAGamer1 >= 0)
			{
				gamer1DifferentSignedInGamer = true;

				if (SignedInGamer.SignedInGamers.Count < 1)
				{
					gamer1NotSignedIn = true;
				}
			}
			// In active multiplayer, any event on player one's pad forces the signal, whatever the
			// loop finds.
			if ((activeMP) && (gamer1SignedInOutEvent == XBLAGamer1))
			{
				gamer1NotSignedIn = true;
			}

			if (SignedInGamer.SignedInGamers.Count > 0)
			{
				foreach (SignedInGamer signedInGamer in SignedInGamer.SignedInGamers)
				{
					if ((int)signedInGamer.PlayerIndex == XBLAGamer1)
					{
						gamer1DifferentSignedInGamer = false;

						// After an event, a different gamertag on the pad means the profile was
						// swapped. With the same gamertag, an event on this pad with an unchanged
						// Live status also counts, while a flipped Live status is tolerated.
						if (signedInOutEventOccured)
						{
							if (signedInGamer.Gamertag != gamer1Gamertag)
							{
								gamer1NotSignedIn = true;
							}
							else
							{
								if ((signedInGamer.IsSignedInToLive == gamer1IsSignedInToLive) && (gamer1SignedInOutEvent == XBLAGamer1))
								{
									gamer1NotSignedIn = true;
								}
							}
						}
						else
						{
							// With no event pending, keeping the Live status current means the
							// next event is compared with the latest value.
							gamer1IsSignedInToLive = signedInGamer.IsSignedInToLive;
						}
					}

					if ((int)signedInGamer.PlayerIndex == XBLAGamer2)
					{
						gamer2DifferentSignedInGamer = false;

						if (signedInOutEventOccured)
						{
							if (signedInGamer.Gamertag != gamer2Gamertag)
							{
								gamer2NotSignedIn = true;
							}
							else
							{
								if ((signedInGamer.IsSignedInToLive == gamer2IsSignedInToLive) && (gamer2SignedInOutEvent == XBLAGamer2))
								{
									gamer2NotSignedIn = true;
								}
							}
						}
						else
						{
							gamer2IsSignedInToLive = signedInGamer.IsSignedInToLive;
						}
					}
				}
			}

			if ((gamer2NotSignedIn) || (gamer2DifferentSignedInGamer))
			{
				sendToStartMenuSignal = true;
			}

			if ((gamer1NotSignedIn) || (gamer1DifferentSignedInGamer))
			{
				sendToStartMenuSignal = true;
			}

			// Event state is cleared on every pass, so each event is judged only once.
			signedInOutEventOccured = false;
			signedInOutEventMPActive = false;
			gamer1SignedInOutEvent = 1000;
			gamer2SignedInOutEvent = 1000;

			// Nothing here clears the signal, so every Update calls Shutdown again until
			// HasSignInChanged or SetGamerID clears it.
			if (sendToStartMenuSignal)
			{
				if (currentPresenceType != PresenceType.NotSet)
				{
					newPresenceType = PresenceType.NotSet;
				}
					MultiplayerService.Shutdown();
			}

			if (currentPresenceType != newPresenceType)
			{
				currentPresenceType = newPresenceType;
			}
		}

		/// <summary>
		/// Consumes the pending signal on every call. It returns 1 at most once between SetGamerID
		/// calls, because sendToStartMenuShowScreen latches, and it returns 0 otherwise or while
		/// isFirstTime is set.
		/// </summary>
		public static int HasSignInChanged()
		{
			if (sendToStartMenuSignal)
			{
				sendToStartMenuSignal = false;

				if (isFirstTime)
				{
					return 0;
				}

				if (!sendToStartMenuShowScreen)
				{
					sendToStartMenuShowScreen = true;
					return 1;
				}
			}
			return 0;
		}

		public static bool ValidProfileSignedIn(int checkGamerID)
		{
			return true;
		}

		public static bool CanPurchaseContent()
		{
			// True only when a non-null gamer for player one's pad has the purchase privilege.
			SignedInGamer gamer = GetMySignedInGamer(XBLAGamer1);

			if (gamer != null && gamer.Privileges.AllowPurchaseContent)
			{
				return true;
			}
			return false;
		}
		
		public static SignedInGamer GetMySignedInGamer(int checkGamerID)
		{
			return null;
		}

		public static string GetMySignedInGamertag(int checkGamerID)
		{
			return null;
		}

		public static bool GetMySignedInStatus(int checkGamerID)
		{
			return false;
		}

		public static int GetMySignedInGamerPartyCount(int checkGamerID)
		{
			return 0;
		}

		public static bool ValidProfileForLeaderboardView(int checkGamerID)
		{
			return true;
		}

		public static bool SignedInToLiveAllowedToSeeProfile(int checkGamerID, Gamer otherPlayerGamer)
		{
			return true;
		}

		public static SignedInGamer GetMySignedInToLiveGamer(int checkGamerID, bool checkAllowOnlineSessions = true)
		{
			return null;
		}

		public static StorageDevice GetStorageDevice(int checkGamerID)
		{
			return null;
		}

		public static void SetStorageDevice(int checkGamerID, StorageDevice choosenStorageDevice)
		{
		}

		/// <summary>
		/// Each call adds another subscription, so repeated calls make each handler run several
		/// times per event.
		/// </summary>
		public static void AddSignInOutEvents()
		{
			SignedInGamer.SignedIn += new EventHandler<SignedInEventArgs>(GamerSignedInEvent);
			SignedInGamer.SignedOut += new EventHandler<SignedOutEventArgs>(GamerSignedOutEvent);

			StorageDevice.DeviceChanged += new EventHandler<EventArgs>(DeviceChangedEvent);
		}

		public static void GamerSignedOutEvent(object sender, SignedOutEventArgs e)
		{
			Trace.WriteLine(string.Format("GamerSignedOutEvent {0} {1}",  e.Gamer.Gamertag, e.Gamer.PlayerIndex.ToString()));

			signedInOutEventOccured = true;
			// A pad value of -1 casts to a PlayerIndex that no real gamer has, so an unassigned
			// player never matches. Only player one's sign-out consults
			// MultiplayerService.profileChangedEvent.
			if (e.Gamer.PlayerIndex == (PlayerIndex)XBLAGamer1)
			{
				gamer1SignedInOutEvent = (int)XBLAGamer1;
				signedInOutEventMPActive = MultiplayerService.profileChangedEvent();
			}

			if (e.Gamer.PlayerIndex == (PlayerIndex)XBLAGamer2)
			{
				gamer2SignedInOutEvent = (int)XBLAGamer2;
			}
			// Clearing the applied presence makes the next Update reapply newPresenceType.
			currentPresenceType = PresenceType.NotSet;
		}

		public static void GamerSignedInEvent(object sender, SignedInEventArgs e)
		{
			Trace.WriteLine(string.Format("GamerSignedInEvent {0} {1}", e.Gamer.Gamertag, e.Gamer.PlayerIndex.ToString()));

			signedInOutEventOccured = true;

			if (e.Gamer.PlayerIndex == (PlayerIndex)XBLAGamer1)
			{
				gamer1SignedInOutEvent = (int)XBLAGamer1;
			}

			if (e.Gamer.PlayerIndex == (PlayerIndex)XBLAGamer2)
			{
				gamer2SignedInOutEvent = (int)XBLAGamer2;
			}
			currentPresenceType = PresenceType.NotSet;
		}

		public static void DeviceChangedEvent(object sender, EventArgs e)
		{
			Trace.WriteLine(string.Format("DeviceChangedEvent"));
		}

		public static void ChangeRichPresence(PresenceType newPresence)
		{
			// Only records the request, and Update applies it. A pending start-menu signal
			// overrides it with NotSet.
			newPresenceType = newPresence;
		}

		public static void SetGamerID(int Which, int PadNum, bool FirstTime)
		{
			// Every call wipes the event and signal state, so changes made before the new baseline
			// are forgotten.
			signedInOutEventOccured = false;
			signedInOutEventMPActive = false;
			gamer1SignedInOutEvent = 1000;
			gamer2SignedInOutEvent = 1000;

			isFirstTime = false;
			sendToStartMenuSignal = false;
			sendToStartMenuShowScreen = false;
			currentPresenceType = PresenceType.NotSet;

			// Which 1 assigns player one, drops player two and resets invite state. Which 2
			// assigns only player two. Any other value just resets.
			if (Which == 1)
			{
				isFirstTime = FirstTime;
				gamer2Gamertag = null;
				gamer2IsSignedInToLive = false;
				XBLAGamer1 = PadNum;
				XBLAGamer2 = -1;
				MultiplayerService.inviteJoinAcceptedSeq = 0;
				MultiplayerService.inviteJoinTrigger = false;
				SetGamertag(1);

				Trace.WriteLine(string.Format("tag={0} live={1}",gamer1Gamertag, gamer1IsSignedInToLive));
			}
			else if (Which == 2)
			{
				XBLAGamer2 = PadNum;
				SetGamertag(2);
			}
		}

		/// <summary>
		/// Captures the gamertag and Live status that Update compares against after a sign-in or
		/// sign-out event.
		/// </summary>
		public static void SetGamertag(int Which)
		{
			if (Which == 1)
			{
				gamer1Gamertag = GetMySignedInGamertag(XBLAGamer1);
				gamer1IsSignedInToLive = GetMySignedInStatus(XBLAGamer1);
			}
			else if (Which == 2)
			{
				gamer2Gamertag = GetMySignedInGamertag(XBLAGamer2);
				gamer2IsSignedInToLive = GetMySignedInStatus(XBLAGamer2);
			}
		}


	}
}
