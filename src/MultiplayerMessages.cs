using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using SpriteSheetRuntime;
using System.Runtime;

namespace Shuggy
{
	static class MultiplayerMessages
	{
		public enum PacketTypes : int
		{
			LobbyPlayerData,
			RestrictiveChat,
			InGameStatus,
			PlayerPosition,
			PlayerDeath,
			GameObjectPosition,
			GameObjectPositionExtra,
			LaunchGem,
			LaunchGemBurst,
			CreateGem,
			GemPickedUp,
			LaunchPowerup,
			PowerupPickedUp,
			TriggerRotate,
			Total,
		};

		//I know the structure is extensible, but let's try to keep limited to minimize latency.
		//Send updates more often for better response.

		public const int PLAYER_UPDATE_DELAY = 3;
		public const int BEASTIE_UPDATE_DELAY = 10;
		public const int GEM_FIRST_UPDATE_DELAY = 60;
		public const int GEM_UPDATE_DELAY = 240;
		public const int POWERUP_FIRST_UPDATE_DELAY = 6;
		public const int POWERUP_UPDATE_DELAY = 15;
		public const int STATUS_UPDATE_DELAY = 15;
		public const int GEM_LAUNCH_FRAME_DELAY = 18;		//Launch delay for gem burst
	
		// XNA Networking
		// When sending a message always start by writing packetWriter.Write((byte)PacketTypes.messagetype);
		// if you have more messages it goes packetWriter.Write((byte)PacketTypes.anothermessagetype);
		// At the end call a SendMessage
		// Don't hang around between writing messages and calling SendMessage->

		// Reading
		// When it reads a particular message type, it calls one of the ReceiveMessage routines
		// Check YOU aren't sending the message, otherwise you'll get horrible glitches
		// The received messages are just stored into variables
		// The messages are then processed when the gamer gets around to looking
		static PacketWriter packetWriter = null;
		static PacketReader packetReader = null;
		/// <summary>
		/// Highest message ID taken in per packet type; readMessageIDs tracks what the game has
		/// already applied.
		/// </summary>
		static uint[] receivedMessageIDs = new uint [(int)PacketTypes.Total];
		static uint[] readMessageIDs = new uint[(int)PacketTypes.Total];

		public struct PlayerPosition
		{
			public int SkipSendMessage;
			public Vector2 Position;
			public Vector2 MovementVector;
			public uint FrameAndFlags;
			public bool DeathMessageReceived;

			public void Init()
			{
				SkipSendMessage = 0;
				Position = Vector2.Zero;
				MovementVector = Vector2.Zero;
				FrameAndFlags = 0;
				DeathMessageReceived = false;
			}
		};

		static PlayerPosition receivedPlayer;
		static PlayerPosition sentPlayer;
		static uint sendMessageID;
		public struct ReceivedMessage
		{
			public uint messageID;
			public PacketTypes packetType;
			public uint beastieID;
			public Vector2 position;
			public Vector2 movementVector;
			public int timeDelay;
			public int whichPowerup;
			public Vector2 movementVectorChange;
		};
		static LinkedList<ReceivedMessage> beastieMessagesReceived = new LinkedList<ReceivedMessage>();
		static uint multiPlayerID = 1;
		public static uint MultiPlayerID
		{
			get
			{
				// Each read hands out the next ID and advances it; IDs start at 1 after
				// GetReadyToPlay, and 0 means an object is not networked.
				return multiPlayerID++;
			}
		}
		static int rotateTriggerReceived = 0;
		public static int RotateTriggerReceived
		{
			get
			{
				return rotateTriggerReceived;
			}
			set
			{
				rotateTriggerReceived = value;
			}
		}
		public enum InGameMessages : int
		{
			StartGame,
			GameWon,
			Scores,
			QuitGame
		};
		static int countGameObjectPositionMessagesSent;
		public const int MAX_GAME_OBJECT_POSITION_MESSAGES = 10;		//Quite relaxed value 

		//Clear down static data
		public static void GetReadyToPlay()
		{
			// Everything is reset here so IDs and queues from an earlier match cannot be mistaken
			// for new ones.
			receivedPlayer.Init();
			sentPlayer.Init();
			sendMessageID = 1;
			for (int i=0; i < (int)PacketTypes.Total; i++)
			{
				receivedMessageIDs[i] = 0;
				readMessageIDs[i] = 0;
			}
			multiPlayerID = 1;
			rotateTriggerReceived= 0;
			countGameObjectPositionMessagesSent = 0;
			beastieMessagesReceived.Clear();
		}

		//These two routines are required at the beginning and end of every message sent
		//No need to worry about these at the receiving end
		static bool StartSendMessage(PacketTypes newSendPacketType)
		{
			if (packetWriter != null && MultiplayerService.IsNetworkOk())
			{
				packetWriter.Write((byte)newSendPacketType);
				// Lobby and chat packets carry no message ID, so their receive routines must not
				// call ReadMessageID; every other type writes three ID bytes straight after the
				// type byte.
				if (newSendPacketType != PacketTypes.LobbyPlayerData && newSendPacketType != PacketTypes.RestrictiveChat)
				{
					sendMessageID++;
					// The message ID goes out as three bytes, low byte first, so only the low 24
					// bits survive; ReadMessageID rebuilds it in the same order and the receiver
					// compares IDs as plain unsigned numbers.
					packetWriter.Write((byte)sendMessageID);
					packetWriter.Write((byte)(sendMessageID >> 8));
					packetWriter.Write((byte)(sendMessageID >> 16));
				}
				return true;
			}
			return false;
		}

		static void SendMessage(SendDataOptions newSendDataOption)
		{
			LocalNetworkGamer LocalGamer = MultiplayerService.GetLocalNetworkGamer();
			if (LocalGamer != null)
			{
				NetworkGamer RemoteGamer = MultiplayerService.GetRemoteNetworkGamer();
				if (RemoteGamer != null)
				{
					// Data goes only to the one remote gamer; without both gamers present the
					// written bytes are flushed and dropped.
					LocalGamer.SendData(packetWriter, newSendDataOption, RemoteGamer);
					return;
				}
			}
			packetWriter.Flush();
		}

		static uint ReadMessageID()
		{
			uint newMessageID;
			newMessageID = (uint)packetReader.ReadByte();
			newMessageID += (uint)packetReader.ReadByte()<<8;
			newMessageID += (uint)packetReader.ReadByte()<<16;
			return newMessageID;
		}

		//Keep the floating point down to use normal ints
		//High bit is sign so we need to shift to right rather than left
		static void WriteVector(Vector2 vectorToWrite, bool position)
		{
			short x, y;
			if (position)
			{
				// Positions use a fixed scale of 512 per unit in a signed short, so the range is
				// about -64 to +64 with a step of 1/512; for example 10.25 is sent as 5248. Values
				// outside that range do not fit in a short.
				x = (short)(vectorToWrite.X * 512.0f);
				y = (short)(vectorToWrite.Y * 512.0f);
			}
			else
			{
				// Movement vectors use 16384 per unit, so they only fit between about -2 and +2,
				// with a step of 1/16384; 0.5 is sent as 8192.
				x = (short)(vectorToWrite.X * 16384.0f); ;
				y = (short)(vectorToWrite.Y * 16384.0f);
			}

			packetWriter.Write(x);
			packetWriter.Write(y);
		}

		//Vector2 is read out as floats
		static Vector2 ReadVector(bool position)
		{
			Vector2 newVector = Vector2.Zero;
			short x, y;

			x = packetReader.ReadInt16();
			y= packetReader.ReadInt16();
			if (position)
			{
				newVector.X = ((float)x) / 512.0f;
				newVector.Y = ((float)y) / 512.0f;
			}
			else
			{
				newVector.X = ((float)x) / 16384.0f;
				newVector.Y = ((float)y) / 16384.0f;
			}
			return newVector;
		}

		//When sending directly using local variables, we can just write normally and read null and void
		//But when sending from the received variable, we don't want to send on exact floats, we want to change to shorts.
		//Because a sent float is the same as a read float we missed the distillation to half
		//This routine does on Write, one Read, but can be discarded
		//Local and sent variables are different.
		public static Vector2 MakeVectorHalfCompatible(Vector2 vectorToWrite, bool position)
		{
			// This gives back the same value the far side will read from WriteVector, so a value
			// can be made identical on both machines before it is used locally. Example: 10.2507
			// at the position scale comes back as 5248 / 512 = 10.25.
			short x, y;
			if (position)
			{
				x = (short)(vectorToWrite.X * 512.0f);
				y = (short)(vectorToWrite.Y * 512.0f);
			}
			else
			{
				x = (short)(vectorToWrite.X * 16384.0f); ;
				y = (short)(vectorToWrite.Y * 16384.0f);
			}

			Vector2 newVector = Vector2.Zero;

			if (position)
			{
				newVector.X = ((float)x) / 512.0f;
				newVector.Y = ((float)y) / 512.0f;
			}
			else
			{
				newVector.X = ((float)x) / 16384.0f;
				newVector.Y = ((float)y) / 16384.0f;
			}
			return newVector;
		}

		//Lobby messages
		//Send the ready state, selected character, and selected level, plus a flag to resend others
		//The message will be send when the state is ready, so there is no timer here, just the manual timer
		public static void LobbyPlayerDataSend()
		{
			if (StartSendMessage(PacketTypes.LobbyPlayerData))
			{
				//Client and host use the same structure just swapping who they are
				if (MultiplayerService.AmITheHost())
				{
					// Host and client write the same four bytes in the same order, each giving its
					// own ready state and character.
					packetWriter.Write((byte)MultiplayerService.hostIsReady);
					packetWriter.Write((byte)Global.playchars[(int)PlayerType.Host]);
					packetWriter.Write((byte)MultiplayerService.levelNum);
					packetWriter.Write((byte)MultiplayerService.resendLobby);
				}
				else
				{
					packetWriter.Write((byte)MultiplayerService.clientIsReady);
					packetWriter.Write((byte)Global.playchars[(int)PlayerType.Client]);
					packetWriter.Write((byte)MultiplayerService.levelNum);
					packetWriter.Write((byte)MultiplayerService.resendLobby);
				}
				SendMessage(SendDataOptions.ReliableInOrder);
			}
			MultiplayerService.SetReadyStates();
		}

		//Second half of lobby
		//As above, host and client use a sinlge read, just swapping who they are.
		static void LobbyPlayerDataReceive()
		{
			if (MultiplayerService.AmITheHost())
			{
				MultiplayerService.clientIsReady = packetReader.ReadByte();
				Global.playchars[(int)PlayerType.Client] = packetReader.ReadByte();
				packetReader.ReadByte();				//Level number ignore on host
				int resendLobbyMessages = packetReader.ReadByte();
				// A resend request is answered with our own lobby data, and our own resend flag is
				// then cleared.
				if (resendLobbyMessages == 1)
				{
					LobbyPlayerDataSend();
					MultiplayerService.resendLobby = 0;
				}
			}
			else
			{
				MultiplayerService.hostIsReady = packetReader.ReadByte();
				Global.playchars[(int)PlayerType.Host] = packetReader.ReadByte();
				MultiplayerService.levelNum = packetReader.ReadByte();	//This ensures that both client and host are on the same level
				int resendLobbyMessages = packetReader.ReadByte();	//And that all messages were received 
				if (resendLobbyMessages == 1)
				{
					LobbyPlayerDataSend();		//We're broadcast in the sending not receiving
					MultiplayerService.resendLobby = 0;
				}
			}
		}

		//Whilst in game send the start of level and gameWon messages
		//Start of level is important to sync up the start, with everthing resetting from there with random generators initialised
		public static void InGameStatusSend(InGameMessages newInGameMessage, int timeLeftMinutes, int timeLeftSeconds)
		{
			if (newInGameMessage == InGameMessages.StartGame)		//We send the level every loop, so reduce this more
			{
				// StartGame, GameWon and player position all count down the same SkipSendMessage,
				// so they share one send timer.
				if (--sentPlayer.SkipSendMessage > 0)
				{
					return;
				}
				sentPlayer.SkipSendMessage = STATUS_UPDATE_DELAY;
			}

			//If the times are he same, there has been no game change - avoid clogging up the network
			if (newInGameMessage == InGameMessages.Scores)
			{
				// Scores are only sent when the time left has changed since the last send; the new
				// time is stored here so the next call compares against it.
				if (timeLeftMinutes == MultiplayerService.timeLeftMins && timeLeftSeconds == MultiplayerService.timeLeftSecs)
				{
					return;
				}
				MultiplayerService.timeLeftMins = timeLeftMinutes;
				MultiplayerService.timeLeftSecs = timeLeftSeconds;
			}

			//The client receiving the GameWon can stop whenever, so we need to rebroadcast for a long time.
			//So a fixed number of messages in that mode (15) plus the above improvements for status messages will stop the network clutter.
			if (newInGameMessage == InGameMessages.GameWon)
			{
				if (!MultiplayerService.AmITheHost())
				{
					return;
				}
				MultiplayerService.timeLeftMins = 0;
				MultiplayerService.timeLeftSecs = 0;
				// On the first GameWon the counter goes to -1 so the decrement below reaches -2
				// and the message goes out straight away; after that it repeats every
				// STATUS_UPDATE_DELAY calls.
				if (!MultiplayerService.hostSentHeadToHeadWon)
				{
					sentPlayer.SkipSendMessage = -1;
					MultiplayerService.WriteRankedLeaderboardScores(1000000);
				}
				MultiplayerService.hostSentHeadToHeadWon = true;
				if (--sentPlayer.SkipSendMessage > 0)
				{
					return;
				}
				sentPlayer.SkipSendMessage = STATUS_UPDATE_DELAY;
			}
			if (StartSendMessage(PacketTypes.InGameStatus))
			{
				packetWriter.Write((byte)newInGameMessage);
				packetWriter.Write((byte)MultiplayerService.timeLeftMins);
				packetWriter.Write((byte)MultiplayerService.timeLeftSecs);
				int RotatedAngle = 0;
				if (MultiplayerService.currentLevel != null)
				{
					RotatedAngle = MultiplayerService.currentLevel.RotatedAngle;
				}
				// The angle is sent as one byte, so only values from 0 to 255 arrive unchanged.
				packetWriter.Write((byte)RotatedAngle);
				packetWriter.Write(MultiplayerService.hostScore);
				packetWriter.Write(MultiplayerService.clientScore);
				SendMessage(SendDataOptions.ReliableInOrder);
			}
		}

		static void InGameStatusReceive()
		{
			// Any status packet, even an old or duplicate one, marks the other side as loaded and
			// ready.
			MultiplayerService.otherPlayerLevelLoadedAndReadyToPlay = true;

			uint messageID = ReadMessageID();
			InGameMessages receivedInGameMessage = (InGameMessages)packetReader.ReadByte();
			int timeLeftMinutes = (int)packetReader.ReadByte();
			int timeLeftSeconds = (int)packetReader.ReadByte();
			int RotatedAngle = (int)packetReader.ReadByte();
			int hostScore = packetReader.ReadInt32();
			int clientScore = packetReader.ReadInt32();

			//Both clients need to record a leaderboard message
			if (MultiplayerService.AmITheHost())	
			{
				if (receivedInGameMessage == InGameMessages.QuitGame)
				{
					MultiplayerService.hostScore = 1;
					MultiplayerService.clientScore = 0;
					MultiplayerService.WriteRankedLeaderboardScores(1000000);
				}
			}
			else
			{
				if (receivedInGameMessage == InGameMessages.QuitGame)
				{
					MultiplayerService.hostScore = 0;
					MultiplayerService.clientScore = 1;
					MultiplayerService.WriteRankedLeaderboardScores(1000000);
				}
				else if (receivedInGameMessage == InGameMessages.GameWon)
				{
					MultiplayerService.timeLeftMins = 0;
					MultiplayerService.timeLeftSecs = 0;
					MultiplayerService.hostScore = hostScore;
					MultiplayerService.clientScore = clientScore;
					if (!MultiplayerService.hostSentHeadToHeadWon)
					{
						MultiplayerService.WriteRankedLeaderboardScores(1000000);
					}
					MultiplayerService.hostSentHeadToHeadWon = true;
				}
				else if (messageID > receivedMessageIDs[(int)PacketTypes.InGameStatus])
				{
					receivedMessageIDs[(int)PacketTypes.InGameStatus] = messageID;
					MultiplayerService.timeLeftMins = timeLeftMinutes;
					MultiplayerService.timeLeftSecs = timeLeftSeconds;
					MultiplayerService.currentLevelRotateAngle = RotatedAngle;
					MultiplayerService.hostScore = hostScore;
					MultiplayerService.clientScore = clientScore;
				}
			}
		}

		//So I can force player state on both sides
		public static bool IsThisTheRightPlayer(Player player)
		{
			if (MultiplayerService.AmITheHost())
			{
				if (player.PlayerNumber != (int)PlayerType.Host)
				{
					return false;
				}
			}
			else if (player.PlayerNumber != (int)PlayerType.Client)
			{
				return false;
			}
			return true;
		}

		//We only need to send position, velocity, direction and frame to reconstruct.
		//Sending water logged or not isn't convenient for reconstruction, so I send that.
		//The position message is sent every frame, so keep the message to a minimum.
		public static void SendPlayerInfo(Player player)
		{
			if (!IsThisTheRightPlayer(player))
			{
				return;
			}
			if (--sentPlayer.SkipSendMessage > 0)
			{
				return;
			}
			if (StartSendMessage(PacketTypes.PlayerPosition))
			{
				sentPlayer.SkipSendMessage = MultiplayerMessages.PLAYER_UPDATE_DELAY;
				WriteVector(player.Pos, true);
				WriteVector(player.Vector, false);

				uint FrameAndFlags = player.CombinedFrameAndFlags();

				packetWriter.Write(FrameAndFlags);
				SendMessage(SendDataOptions.None);
			}
		}

		static void PlayerPositionReceive()
		{
			uint messageID = ReadMessageID();
			Vector2 Postion = ReadVector(true);
			Vector2 MovementVector = ReadVector(false);
			uint FrameAndFlags = (uint)packetReader.ReadUInt32();

			MultiplayerService.otherPlayerSentPosition = true;

			if (messageID > receivedMessageIDs[(int)PacketTypes.PlayerPosition])
			{
				receivedMessageIDs[(int)PacketTypes.PlayerPosition] = messageID;
				receivedPlayer.Position = Postion;
				receivedPlayer.MovementVector = MovementVector;
				receivedPlayer.FrameAndFlags = FrameAndFlags;
			}
		}

		//We need a copy of the scores and apply to both players, Do in here.
		public static bool PickupPlayerInfo(Player player, out bool deathMessageReceived)
		{
			deathMessageReceived = false;
			if (MultiplayerService.AmITheHost())
			{
				// For the local player this only copies the score out and returns true; the remote
				// player's score and network state are applied below and false is returned.
				if (player.PlayerNumber != (int)PlayerType.Client)
				{
					MultiplayerService.hostScore = player.Score;
					return true;
				}
				player.Score = MultiplayerService.clientScore;
			}
			else
			{
				if (player.PlayerNumber != (int)PlayerType.Host)
				{
					player.Score = MultiplayerService.clientScore;
					return true;
				}
				player.Score = MultiplayerService.hostScore;
			}

			// Received state is applied once per new ID; a later call with no newer packet leaves
			// the player alone.
			if (receivedMessageIDs[(int)PacketTypes.PlayerPosition] > readMessageIDs[(int)PacketTypes.PlayerPosition])
			{
				readMessageIDs[(int)PacketTypes.PlayerPosition] = receivedMessageIDs[(int)PacketTypes.PlayerPosition];

				//Player death message has precedences and overrides position message
				if (receivedPlayer.DeathMessageReceived)
				{
					deathMessageReceived = true;
					receivedPlayer.DeathMessageReceived = false;
					player.NetworkFlyToPos = receivedPlayer.Position;
				}
				else
				{
					player.ApplyNetworkedGameData(receivedPlayer);
				}
			}
			return false;
		}

		//Keep this sort of critical event maesages to once only (if possible)
		public static void SendPlayerDeath(Player player)
		{
			if (StartSendMessage(PacketTypes.PlayerDeath))
			{
				WriteVector(player.Pos, true);
				SendMessage(SendDataOptions.Reliable);
			}
		}

		static void PlayerDeathReceive()
		{
			uint messageID = ReadMessageID();
			Vector2 position = ReadVector(true);
			receivedPlayer.DeathMessageReceived = true;
			// The death takes the latest position ID, so an older or equal position packet
			// arriving later fails the ID check and cannot move the player back; PickupPlayerInfo
			// then sees the new ID and handles the death.
			receivedMessageIDs[(int)PacketTypes.PlayerPosition] = messageID;	//To stop the position message overwriting player position
			receivedPlayer.Position = position;
			receivedPlayer.MovementVector = Vector2.Zero;
		}
				
		public static void SendGameObjectPosition(GameObject sendGameObject, int NextDelay)
		{
			SendGameObjectPosition(sendGameObject, sendGameObject.Vector, NextDelay, PacketTypes.GameObjectPosition);
		}

		public static void SendGameObjectPositionExtra(GameObject sendGameObject, Vector2 VectorChange, int NextDelay)
		{
			SendGameObjectPosition(sendGameObject, VectorChange, NextDelay, PacketTypes.GameObjectPositionExtra);
		}

		static void SendGameObjectPosition(GameObject sendGameObject, Vector2 VectorChange, int NextDelay, PacketTypes packetType)
		{
			if (sendGameObject.MultiPlayerID > 0 && MultiplayerService.AmITheHost())
			{
				// The ticker runs below zero before a send, so an object with NextDelay n sends
				// about once every n+1 calls.
				if (--sendGameObject.UpdateMultiPlayerTicker < 0)
				{
					// The count is cleared once per frame in AnyOtherMessagesForBeasties; only
					// gems are held back once more than MAX_GAME_OBJECT_POSITION_MESSAGES are sent
					// in a frame, and a held-back gem keeps its negative ticker so it tries again
					// next frame.
					countGameObjectPositionMessagesSent++;
					if (sendGameObject is Gem)
					{
						if (countGameObjectPositionMessagesSent > MAX_GAME_OBJECT_POSITION_MESSAGES)
						{
							return;		//Quite a few gems on the screen and we don't want to overwhelm the network. It doesn't overwhelm here it overwhelms the receiving side
						}
					}

					sendGameObject.UpdateMultiPlayerTicker = NextDelay;

					if (StartSendMessage(packetType))
					{
						// Object IDs are sent as 16 bits, so the receiver only sees the low 16
						// bits of MultiPlayerID.
						packetWriter.Write((UInt16)sendGameObject.MultiPlayerID);
						WriteVector(sendGameObject.Pos, true);
						WriteVector(sendGameObject.Vector, false);
						if (packetType == PacketTypes.GameObjectPositionExtra)
						{
							WriteVector(VectorChange, false);
						}
						SendMessage(SendDataOptions.None);
					}
				}
			}
		}

		static void GameObjectPositionReceive(bool extra)
		{
			ReceivedMessage newReceivedMessage = new ReceivedMessage();

			newReceivedMessage.messageID = ReadMessageID();
			// Extra and plain position messages are both queued as GameObjectPosition; only
			// movementVectorChange tells them apart.
			newReceivedMessage.packetType = PacketTypes.GameObjectPosition;
			newReceivedMessage.beastieID = packetReader.ReadUInt16();
			newReceivedMessage.position = ReadVector(true);
			newReceivedMessage.movementVector = ReadVector(false);
			if (extra)
			{
				newReceivedMessage.movementVectorChange = ReadVector(false);
			}

			//If received in a rotate sequence, throw away
			if (MultiplayerService.currentLevel != null)
			{
				if (MultiplayerService.currentLevelRotateAngle != MultiplayerService.currentLevel.RotatedAngle)
				{
					return;
				}
			}

			beastieMessagesReceived.AddLast(newReceivedMessage);
		}
	
		//Launch Gem differs from CreateGem only because the sending routine is different
		public static bool SendLaunchGem(Gem sendGem)
		{
			if (sendGem.MultiPlayerID > 0 && MultiplayerService.AmITheHost())
			{
				if (StartSendMessage(PacketTypes.LaunchGem))
				{
					packetWriter.Write((UInt16)sendGem.MultiPlayerID);
					packetWriter.Write((UInt16)sendGem.DelayMultiPlayerShow);
					WriteVector(sendGem.Pos, true);
					SendMessage(SendDataOptions.Reliable);
				}
			}
			return true;
		}

		static void LaunchGemReceive()
		{
			ReceivedMessage newReceivedMessage = new ReceivedMessage();

			// The ID is read only to move past it; launch, pickup and rotate messages are not
			// checked for order.
			ReadMessageID();		//We always send a creat beastie
			newReceivedMessage.packetType = PacketTypes.LaunchGem;
			newReceivedMessage.beastieID = packetReader.ReadUInt16();
			newReceivedMessage.timeDelay = packetReader.ReadUInt16();
			newReceivedMessage.position = ReadVector(true);
			beastieMessagesReceived.AddLast(newReceivedMessage);
		}
	
		//Gem burst sends in one messasge a number of gems to create together.
		//The gems are positioned exactly the same so they can all expand either side
		//The gems are created exactly on the screen
		//The gems are created exactly expanding shouty ball
		//The gems are launched immediately as well.
		//The message has to arrive so it's reliable
		public static void SendLaunchGemBurst(int count, GameObjects gameObjects, Vector2 pos, LevelData levdata)
		{
            if (count <= 0)
            {
                return;
            }

			if (MultiplayerService.AmITheHost())
			{
				if (StartSendMessage(PacketTypes.LaunchGemBurst))
				{
					// The count goes out as one byte, so a burst of more than 255 gems would wrap;
					// zero or less returns early above.
					packetWriter.Write((byte)count);
					int triggerLaunch = levdata.gameFrame + GEM_LAUNCH_FRAME_DELAY;
					// The launch frame goes out as 16 bits, so the receiver gets it modulo 65536.
					packetWriter.Write((UInt16)triggerLaunch);
					// The burst position is snapped to the wire precision first, so the host's new
					// gems start exactly where the client's will.
					pos = MultiplayerMessages.MakeVectorHalfCompatible(pos, true);
					WriteVector(pos, true);     //Send position the same to both sides
					for (int i = 0; i < count; i++)
					{
						// Each gem is made here with a new ID and added on the host, and its ID
						// and velocity are written in the same order the receiver reads them, one
						// pair per gem after the shared header.
						Gem newGem  = new Gem (pos, Direction.Up, true, levdata);
						packetWriter.Write((UInt16)newGem.MultiPlayerID);
						WriteVector(newGem.Vector, false); //Send the velocity because this one can change
						gameObjects.all.Add(newGem);
					}
					SendMessage(SendDataOptions.Reliable);
				}
			}
		}

		static void LaunchGemBurstReceive()		//Cleaned up with append the other message would have to have a second collector routine
		{
			ReadMessageID();
			int count = (int)packetReader.ReadByte();
			int timeDelay = packetReader.ReadUInt16();
			Vector2 position = MultiplayerMessages.ReadVector(true);
			for (int i = 0; i < count; i++)
			{
				ReceivedMessage newReceivedMessage = new ReceivedMessage();

				newReceivedMessage.packetType = PacketTypes.CreateGem;
				newReceivedMessage.beastieID = packetReader.ReadUInt16();
				newReceivedMessage.position = position;
				newReceivedMessage.movementVector =ReadVector(false);
				newReceivedMessage.timeDelay = timeDelay;
				beastieMessagesReceived.AddLast(newReceivedMessage);
			}
		}

		public static void SendGemPickedUp(Gem sendGem)
		{
			if (sendGem.MultiPlayerID > 0)
			{
				if (!MultiplayerService.hostSentHeadToHeadWon && !MultiplayerService.AmITheHost())
				{
					MultiplayerService.clientScore += 10;
				}
				if (StartSendMessage(PacketTypes.GemPickedUp))
				{
					packetWriter.Write((UInt16)sendGem.MultiPlayerID);
					SendMessage(SendDataOptions.Reliable);
				}
			}
		}
		
		static void GemPickedUpReceive()
		{
			ReceivedMessage newReceivedMessage = new ReceivedMessage();

			ReadMessageID();
			newReceivedMessage.packetType = PacketTypes.GemPickedUp;
			newReceivedMessage.beastieID = packetReader.ReadUInt16();
			// Scores for pickups by the other side go up by 10 here, and the client adds its own
			// 10 when it sends, so each side adds each pickup once; no score changes once the game
			// is won.
			if (!MultiplayerService.hostSentHeadToHeadWon)
			{
				if (MultiplayerService.AmITheHost())
				{
					MultiplayerService.clientScore += 10;
				}
				else
				{
					MultiplayerService.hostScore += 10;
				}
			}

			beastieMessagesReceived.AddLast(newReceivedMessage);
		}

		//More gentle delay - so that power ups appear with high certainty - may not be needed - only one agent can pick up a powerup
		public static bool SendLaunchPowerup(PowerUp sendPowerUp)
		{
			if (sendPowerUp.MultiPlayerID > 0)
			{
				sendPowerUp.UpdateMultiPlayerTicker = POWERUP_FIRST_UPDATE_DELAY;
				if (MultiplayerService.AmITheHost())
				{
					if (StartSendMessage(PacketTypes.LaunchPowerup))
					{
						packetWriter.Write((UInt16)sendPowerUp.MultiPlayerID);
						packetWriter.Write((UInt16)sendPowerUp.DelayMultiPlayerShow);
						WriteVector(sendPowerUp.Pos, true);
						WriteVector(sendPowerUp.Vector, false);
						packetWriter.Write((byte)sendPowerUp.Frame);
						SendMessage(SendDataOptions.Reliable);
					}
				}
			}
			return true;
		}

		static void LaunchPowerupReceive()
		{
			ReceivedMessage newReceivedMessage = new ReceivedMessage();

			ReadMessageID();
			newReceivedMessage.packetType = PacketTypes.LaunchPowerup;
			newReceivedMessage.beastieID = packetReader.ReadUInt16();
			newReceivedMessage.timeDelay = packetReader.ReadUInt16();
			newReceivedMessage.position = ReadVector(true);
			newReceivedMessage.movementVector = ReadVector(false);
			newReceivedMessage.whichPowerup = (int)packetReader.ReadByte();
			beastieMessagesReceived.AddLast(newReceivedMessage);
		}

		//Could be sent expanded or unexpanded as there is no movement
		public static void SendPowerupPickedUp(PowerUp sendPowerUp)
		{
			if (sendPowerUp.MultiPlayerID > 0)
			{
				if (StartSendMessage(PacketTypes.PowerupPickedUp))
				{
					packetWriter.Write((UInt16)sendPowerUp.MultiPlayerID);
					SendMessage(SendDataOptions.Reliable);
				}
			}
		}
		
		static void PowerupPickedUpReceive()
		{
			ReceivedMessage newReceivedMessage = new ReceivedMessage();

			ReadMessageID();
			newReceivedMessage.packetType = PacketTypes.PowerupPickedUp;
			newReceivedMessage.beastieID = packetReader.ReadUInt16();
			beastieMessagesReceived.AddLast(newReceivedMessage);
		}

		//We do trigger rotation by message. The wind tunnels and duplicators can rotate independently on host and client
		//So host is in the middle and sends a message to the client. The client won't process the client message until 
		//it's done it's own, and then the message will be naturally in sync.
		//Only send on trigger press on the right side
		//Send a clock true/false
		public static void SendTriggerRotate(Player player, bool clock)
		{
			if (!IsThisTheRightPlayer(player))
			{
				return;
			}
			if (StartSendMessage(PacketTypes.TriggerRotate))
			{
				int rotateCode = 0;
				if (clock)
				{
					rotateCode |= 0x80;
				}
				packetWriter.Write((byte)rotateCode);
				SendMessage(SendDataOptions.Reliable);
			}
		}

		static void TriggerRotateReceive()
		{
			ReadMessageID();
			int rotateCode = packetReader.ReadByte();
			// Only the top bit is used: set means 1, clear means -1. The value stays until the
			// game sets RotateTriggerReceived back.
			if ((rotateCode & 0x80) != 0)
			{
				rotateTriggerReceived = 1;
			}
			else
			{
				rotateTriggerReceived = -1;
			}
		}

		//Check to see if messages for game objects and update
		//The ids in game objects weren't initialised earlier for multiplayer
		public static void WasThereAMessageForThisBeastie(GameObject checkGameObject, GameObjects gameObjects, LevelData levdata)
		{
			if (checkGameObject.MultiPlayerID == 0)
			{
				return;
			}
			LinkedListNode<ReceivedMessage> message = beastieMessagesReceived.First;
			
			while (message != null)
			{
				// The next node is taken before the current one may be removed, so removal does
				// not break the walk.
				LinkedListNode<ReceivedMessage> nextMessage = message.Next;
				ReceivedMessage receivedMessage = message.Value;
				// Every queued message with this ID is removed once matched, even for object types
				// that do not apply it.
				if (checkGameObject.MultiPlayerID == receivedMessage.beastieID)
				{
					if (checkGameObject is Mozzy || checkGameObject is Gem || checkGameObject is PowerUp)
					{
						checkGameObject.ApplyNetworkGameData(receivedMessage);
					}

					//Do this here because we know the powerup is there - not dependent on the level update to pick that up.
					if (receivedMessage.packetType == PacketTypes.PowerupPickedUp && checkGameObject is PowerUp)
					{
						PowerUp powerUp = (checkGameObject as PowerUp);
						// Only a picked-up powerup with frame 0 starts a big gem burst; the host
						// also sends the gems to the client, while the client only shows the burst
						// effect.
						if (powerUp.Frame == 0)
						{
							if (MultiplayerService.AmITheHost())
							{
								gameObjects.all.Add(new GemBurst(gameObjects.players[(int)PlayerType.Client], GemBurst.Type.BigBurst, levdata));
								SendLaunchGemBurst(12, gameObjects, gameObjects.players[(int)PlayerType.Client].TopCentre, levdata);
							}
							else
							{
								gameObjects.all.Add(new GemBurst(gameObjects.players[(int)PlayerType.Host], GemBurst.Type.BigBurst, levdata));
							}
						}
					}


					beastieMessagesReceived.Remove(message);
				}
				message = nextMessage;
			}
		}

		//Process any messages we haven't picked up
		//Currently, these are only create gem
		public static void AnyOtherMessagesForBeasties(GameObjects gameObjects, LevelData levdata)
		{
			//These were been used to tell the level that the teleports had rotated. They're still here but not now used, 
			MultiplayerService.rotateCompleted = false;

			countGameObjectPositionMessagesSent = 0;

			if (beastieMessagesReceived.Count > 0)
			{
				LinkedListNode<ReceivedMessage> message = beastieMessagesReceived.First;

				while (message != null)
				{
					LinkedListNode<ReceivedMessage> nextMessage = message.Next;
					ReceivedMessage receivedMessage = message.Value;
					// Only CreateGem entries are consumed here; other messages stay queued until
					// an object with a matching ID checks them in WasThereAMessageForThisBeastie.
					if (receivedMessage.packetType == PacketTypes.CreateGem)
					{
						Gem createGem = new Gem(receivedMessage, Direction.Up, levdata);
						gameObjects.all.Add(createGem);
						beastieMessagesReceived.Remove(message);
					}
					message = nextMessage;
				}
			}
		}
	}
}
