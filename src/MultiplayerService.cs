/*
 * Holds the two-player network session and all lobby and match bookkeeping as static state: ready
 * flags, characters, scores, time left, rotate powerup state and which machine played which side.
 * Lobby screens read gamertags and readiness from it, and changes to the local ready state are
 * pushed to the other machine through MultiplayerMessages.LobbyPlayerDataSend. InitLobby clears
 * lobby data and then calls GetReadyToPlay, which resets per-match values; BackToLobby records
 * both players on leaving a match. Shutdown and the session event handlers tear the session down
 * through NetworkSessionDispose, which ends a game in progress before disposing.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;


namespace Shuggy
{
    static class MultiplayerService
    {
        /// <summary>
        /// A session holds two gamers in total, with one signed in per machine.
        /// </summary>
        public const int MaxGamers = 2;
        public const int maxLocalGamers = 1;

        static Microsoft.Xna.Framework.Net.NetworkSession networkSession = null;
        static AvailableNetworkSessionCollection availableSessions = null;
        static NetworkSessionProperties networkSessionProperties = null;

        public static bool liveMultiPlayer = false;
        public static bool liveMatch = false;
        public static bool otherPlayerLevelLoadedAndReadyToPlay = false;
        public static int waitingForPlayersTimeOut = 0;
        public static bool otherPlayerSentPosition = false;

        /// <summary>
        /// AmITheClient reads Client1 and GetMatchStillConnected reads Client2. GetReadyToPlay
        /// clears both, while Shutdown clears only Client1.
        /// </summary>
        public static bool iAmOrWasTheClient1 = false;
        public static bool iAmOrWasTheClient2 = false;

        public static NetworkSessionType XBLASessionType = NetworkSessionType.Local;

        public enum MP_AsyncType
        {
            None,
            Create,
            Find,
            Join,
            JoinInvited,
        }
        public enum MP_MatchType
        {
            Quick,
            Custom,
            Create,
            CreatePrivate,
        }

        public static MP_MatchType XBLAMatchType = MP_MatchType.Quick; 

        public static bool createMatchStartTrigger = false;
        public static bool quickMatchStartTrigger = false;
        public static bool joinQuickMatchStartTrigger = false;

        public static int inviteJoinAcceptedSeq = 0;
        public static bool inviteJoinTrigger = false;
        public static int inviteJoinPlayerIndex = -1; 

        static SignedInGamer[] lobbySignedInGamers = new SignedInGamer[1] { null };
        static Gamer otherPlayerGamer = null;
        static Gamer matchRemoteGamer = null;
        /// <summary>
        /// Set by BackToLobby so that player 1 is always the host side and player 2 the client
        /// side.
        /// </summary>
        static Gamer matchPlayer1Gamer = null;
        static Gamer matchPlayer2Gamer = null;
        static bool otherPlayerLeftPostMatchLobby = false;
        public static int howFarBackToMatchMenu = 0;


        /// <summary>
        /// Integer flags where any nonzero value means ready.
        /// </summary>
        public static int hostIsReady = 0;
        public static int clientIsReady = 0;
        public static int hostCharacter = 0;
        public static int clientCharacter = 0;
        public static int hostScore = 0;
        public static int clientScore = 0;
        public static int levelNum = 0;
        public static int resendLobby = 0;

        public static int timeLeftMins = 0;
        public static int timeLeftSecs = 0;
        public static bool matchCompleted = false;
        public static bool matchAdjustedScores = false;

        public static bool hostSentHeadToHeadWon = false;
        static int ticker = 0;

        public enum MP_NetworkError
        {
            None,
            CableDisconnect,
            PlayerLeft,
            NotConnected,
            Permissions,
            CouldntConnect,
            PlayerLeftPlayerMatchLobby,
            ClientHasntTurnedUp,
            LostConnection,
        }
        public enum MP_UpdateResult
        {
            Waiting,
            Success,
            Failed,
            VeryBad,
            NetworkError,
        }

        public static Level currentLevel = null;


        public static int activeRotatePowerup = 0;
        public static int currentLevelRotateAngle = 0;
        public static bool rotateCompleted = false;

        public static void Update()
        {
        }

        /// <summary>
        /// When a session exists, tears it down and returns true so the caller knows it was lost;
        /// otherwise returns false.
        /// </summary>
        public static bool profileChangedEvent()
        {
            if (networkSession != null)
            {
                Shutdown();
                return true;
            }
            return false;
        }
        /// <summary>
        /// Returns 0 when there is no session.
        /// </summary>
        public static int GetBytesSent()
        {
            if (networkSession != null)
                return networkSession.BytesPerSecondSent;

            return 0;
        }

        /// <summary>
        /// Reads only the local flag and does not need a session.
        /// </summary>
        public static bool IsHostReady()
        {
            if (hostIsReady != 0) return true;
            return false;
        }

        public static bool IsClientReady()
        {
            // Also requires a session with at least one remote gamer, so a stale flag reads as not
            // ready once the other player is gone.
            if (networkSession != null && networkSession.RemoteGamers.Count > 0 && clientIsReady != 0)
                return true;

            return false;
        }

        public static bool IsEveryoneReady()
        {
            // AmITheHost is checked first, so networkSession is non-null before it is used. The
            // session's own IsEveryoneReady reflects the IsReady values set by SetReadyStates.
            if (AmITheHost() == true && networkSession.RemoteGamers.Count > 0 && networkSession.IsEveryoneReady == true)
                return true;
            return false;
        }

        /// <summary>
        /// Flips the flag for this machine's role and then sends lobby data so the other side sees
        /// the change; without a session nothing happens.
        /// </summary>
        public static void ToggleReadyState()
        {
            if (networkSession != null)
            {
                if (networkSession.IsHost)
                {
                    if (hostIsReady != 0)
                        hostIsReady = 0;
                    else
                        hostIsReady = 1;
                }
                else
                {
                    if (clientIsReady != 0)
                        clientIsReady = 0;
                    else
                        clientIsReady = 1;
                }

                MultiplayerMessages.LobbyPlayerDataSend();
            }
        }

        public static void SetReadyStates()
        {
            if (networkSession != null)
            {
                bool isReady = false;
                // Only the host writes Host.IsReady. Both sides then give every local gamer the
                // same IsReady value.
                if (networkSession.IsHost)
                {
                    if (hostIsReady != 0)
                    {
                        networkSession.Host.IsReady = true;
                        isReady = true;
                    }
                    else
                        networkSession.Host.IsReady = false;
                }
                else
                {
                    if (clientIsReady != 0)
                        isReady = true;
                }

                foreach (LocalNetworkGamer networkGamer in networkSession.LocalGamers)
                    networkGamer.IsReady = isReady;
            }
        }

        public static void TogglePlayerCharacter()
        {
            if (networkSession != null)
            {
                // Only resends the lobby player data; it changes neither hostCharacter nor
                // clientCharacter.
                MultiplayerMessages.LobbyPlayerDataSend();
            }
        }

        public static string GetHostGamertag()
        {
            if (networkSession != null && networkSession.Host != null)
                return networkSession.Host.Gamertag;

            return null;
        }

        public static string GetClientGamertag()
        {
            if (networkSession != null)
            {
                // On the host the client is the first remote gamer; on the client it is the first
                // local gamer.
                if (networkSession.IsHost)
                {
                    if (networkSession.RemoteGamers.Count > 0)
                        return networkSession.RemoteGamers[0].Gamertag;
                }
                else
                {
                    if (networkSession.LocalGamers.Count > 0)
                        return networkSession.LocalGamers[0].Gamertag;
                }
            }

            return null;
        }

        public static string GetMatchGamertag(int Player)
        {
            // Player 0 maps to matchPlayer1Gamer and any other value to matchPlayer2Gamer; both
            // are null until BackToLobby records them.
            if (Player == 0)
            {
                if (matchPlayer1Gamer != null)
                    return matchPlayer1Gamer.Gamertag;
            }
            else
            {
                if (matchPlayer2Gamer != null)
                    return matchPlayer2Gamer.Gamertag;
            }

            return null;
        }

        public static bool GetMatchStillConnected(int Player)
        {
            // Player 0 always counts as connected unless this machine was Client2, in which case a
            // live network is required. Any other player counts as connected if this machine was
            // Client2, or else until the other player leaves the post-match lobby.
            if (Player == 0)
            {
                if (!iAmOrWasTheClient2)
                    return true;

                if (IsNetworkOk() == true)
                    return true;
            }
            else
            {
                if (iAmOrWasTheClient2)
                    return true;

                if (otherPlayerLeftPostMatchLobby == false)
                    return true;
            }
            return false;
        }

        public static bool AmITheHost()
        {
            if (networkSession != null && networkSession.IsHost == true)
                return true;

            return false;
        }

        public static bool AmITheClient()
        {
            if (iAmOrWasTheClient1)
                return true;

            return false;
        }

        public static bool IsNetworkOk()
        {
            // Needs a session with at least one local and one remote gamer, which makes index 0
            // valid in GetLocalNetworkGamer and GetRemoteNetworkGamer.
            if (((networkSession != null) &&
                (networkSession.LocalGamers.Count > 0)) &&
                    (networkSession.RemoteGamers.Count > 0))
            {
                return true;
            }
            return false;
        }

        public static LocalNetworkGamer GetLocalNetworkGamerForParty()
        {
            // Needs only a local gamer, so it works before anyone else has joined.
            if (networkSession != null && networkSession.LocalGamers.Count > 0)
                return networkSession.LocalGamers[0];

            return null;
        }

        public static LocalNetworkGamer GetLocalNetworkGamer()
        {
            if (IsNetworkOk())
                return networkSession.LocalGamers[0];

            return null;
        }

        public static NetworkGamer GetRemoteNetworkGamer()
        {
            if (IsNetworkOk())
                return networkSession.RemoteGamers[0];

            return null;
        }

        public static void GetReadyToPlay()
        {
            // Resets only per-match values; ready flags, recorded gamers and liveMultiPlayer are
            // left alone, and InitLobby clears those before calling this.
            hostScore = 0;
            clientScore = 0;
            timeLeftMins = 0;
            timeLeftSecs = 0;
            hostSentHeadToHeadWon = false;
            otherPlayerLevelLoadedAndReadyToPlay = false;
            waitingForPlayersTimeOut = 0;
            otherPlayerSentPosition = false;
            activeRotatePowerup = 0;
            matchCompleted = false;
            otherPlayerLeftPostMatchLobby = false;
            rotateCompleted = false;
            currentLevelRotateAngle = 0;
            iAmOrWasTheClient1 = false;
            iAmOrWasTheClient2 = false;
            MultiplayerMessages.GetReadyToPlay();
        }

        public static void InitLobby()
        {
            liveMultiPlayer = false;
            currentLevel = null;
            hostIsReady = 0;
            clientIsReady = 0;
            otherPlayerGamer = null;
            matchRemoteGamer = null;
            matchPlayer1Gamer = null;
            matchPlayer2Gamer = null;
            resendLobby = 0;

            GetReadyToPlay();
        }

        public static void Shutdown()
        {
            // Clears the session list and flags, and resets message state, before disposing the
            // session.
            DisposeAvailableSessions();
            liveMultiPlayer = false;
            iAmOrWasTheClient1 = false;
            MultiplayerMessages.GetReadyToPlay();
            NetworkSessionDispose();
        }

        static void NetworkSessionUpdate()
        {
            if (networkSession != null)
            {
                try
                {
                    // Exceptions are swallowed so that a failing update cannot stop teardown.
                    networkSession.Update();
                }
                catch (Exception)
                {
                }
            }
        }
        static void NetworkSessionDispose()
        {
            if (networkSession != null)
            {
                // Pumps the session once first. The second null check covers event handlers run
                // during that update, such as networkSession_GamerLeft calling Shutdown, which may
                // already have disposed and cleared the session.
                NetworkSessionUpdate();
                if (networkSession != null)
                {
                    if (networkSession.SessionState == NetworkSessionState.Playing)
                    {
                        try
                        {
                            // A game in progress is ended and the session pumped again before
                            // Dispose, with each step guarded on its own.
                            networkSession.EndGame();
                        }
                        catch (Exception)
                        {
                        }
                        NetworkSessionUpdate();
                    }
                    try
                    {
                        networkSession.Dispose();
                    }
                    catch (Exception)
                    {
                    }
                }
                networkSession = null;
            }

            if (networkSessionProperties != null)
                networkSessionProperties = null;
        }


        public static void BackToLobby()
        {
            // Records both players before the ready flags reset: the host stores local as player 1
            // and remote as player 2, the client the reverse. With no session the else branch runs
            // and the local entry is null.
            matchRemoteGamer = GetRemoteNetworkGamer();
            if (AmITheHost() == true)
            {
                matchPlayer1Gamer = GetLocalNetworkGamer();
                matchPlayer2Gamer = GetRemoteNetworkGamer();

                // host moves back to lobby screen when he is in the game screen
                if (networkSession.SessionState == NetworkSessionState.Playing)
                {
                    try
                    {
                        networkSession.EndGame();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            else
            {
                matchPlayer2Gamer = GetLocalNetworkGamer();
                matchPlayer1Gamer = GetRemoteNetworkGamer();
            }

            hostIsReady = 0;
            clientIsReady = 0;
            liveMultiPlayer = false;
            // Marks the match as finished.
            matchCompleted = true;
            MultiplayerMessages.GetReadyToPlay();
        }


        public static void DisposeAvailableSessions()
        {
            if (availableSessions != null)
            {
                availableSessions.Dispose();
                availableSessions = null;
            }
        }



        public static int ListAvailableSessions(ref string[] MenuOptions)
        {
            // Every slot is cleared first, so entries left over from an earlier call never remain.
            for (int i = 0; i < MenuOptions.Length; i++)
                MenuOptions[i] = null;

            if (availableSessions != null)
            {
                // Fills min(slots, sessions) entries with host gamertags and returns that count;
                // for example, 5 slots and 3 sessions fill slots 0 to 2, leave 3 and 4 null, and
                // return 3.
                int lp = MenuOptions.Length;
                if (availableSessions.Count < MenuOptions.Length)
                    lp = availableSessions.Count;

                for (int i = 0; i < lp; i++)
                    MenuOptions[i] = availableSessions[i].HostGamertag;

                return lp;
            }

            return 0;
        }

        private static bool QuickMatchStart()
        {
            ticker = 0;
            return true;
        }

        private static void EndJoinTidyUp()
        {
            DisposeAvailableSessions();
        }

        public static MP_UpdateResult QuickMatchUpdate()
        {
            // Returns Waiting for the first 100 calls after the ticker was last set to 0 and
            // Success from the 101st call on; the ticker is shared with CreateMatchUpdate.
            ticker++;

            if (ticker > 100)
                return MP_UpdateResult.Success;

            return MP_UpdateResult.Waiting;
        }

        public static bool QuickMatchCancel()
        {
            return true;
        }

        public static void JoinMatchStart(int joinSessionNum)
        {
        }

        public static bool JoinMatchCancel()
        {
            // Clears any pending invite join.
            inviteJoinTrigger = false;
            return true;
        }

        private static bool CreateMatchStart()
        {
            ticker = 0;
            return true;
        }

        public static MP_UpdateResult CreateMatchUpdate()
        {
            // Counts on the same shared ticker as QuickMatchUpdate, so both updates advance one
            // count.
            ticker++;
            if (ticker > 100)
                return MP_UpdateResult.Success;

            return MP_UpdateResult.Waiting;
        }
        private static void EndCreateTidyUp()
        {

        }
        public static bool CreateMatchCancel()
        {
            return true;
        }

        static void networkSession_GamerJoined(object sender, GamerJoinedEventArgs e)
        {
            // maybe rejoined the lobby
            if (networkSession.LocalGamers.Count > 0 && e.Gamer.IsLocal == true)
                InitLobby();

            MultiplayerMessages.LobbyPlayerDataSend();
        }

        static void networkSession_GamerLeft(object sender, GamerLeftEventArgs e)
        {
            if (networkSession != null)
            {
                // Tidy up to go to lobby after this call returns!
                if (AmITheHost() == true)
                {
                    if (networkSession.SessionState == NetworkSessionState.Playing)
                        Shutdown();
                }
                else
                    Shutdown();
            }
        }

        static void networkSession_HostChanged(object sender, HostChangedEventArgs e)
        {
        }

        public static bool StartPlayingGame()
        {
            return false;
        }

        public static bool HasHostSignalledStartPlayingGame()
        {
            return false;
        }

        public static void QuitRankedMatch()
        {
        }

        public static void WriteRankedLeaderboardScores(int NewTicker)
        {
        }
        
        public static void ShowGamercardFromLobby()
        {
        }

        public static void AddInviteAcceptEvent()
        {
        }

        public static void InviteAcceptedEvent(object sender, InviteAcceptedEventArgs e)
        {
        }

        public static void InviteAcceptedBeginJoin()
        {
            // Clears the invite trigger so the join starts only once.
            inviteJoinTrigger = false;
        }
    }
}
