/*
 * A collectable gem that bounces in place, is pushed up while floating, tilts with its vertical
 * speed and sparkles at random intervals. Collection is tracked by one frame number, collectTime.
 * PlayerHit or a network message stamps it, Collected turns true from the next frame, and Update
 * spawns the particle burst and sound on exactly that frame. In live multiplayer the gem sends
 * pickups, launches and positions through MultiplayerMessages. A pending delayMultiPlayerShow
 * frame keeps the gem hidden, frozen and uncollectable until that frame arrives.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Shuggy
{
	class Gem : GameObject
	{
		const int SPARKLE_FRAMES = 4;
		const int SPARKLE_DELAY = 4;
		const float GRAVITY = 0.01f;
		const float BOUNCE_SPEED = 0.12f;
		bool slip = true;

		bool dulled;
		int sparkle;
		int invulnerable;
		/// <summary>
		/// int.MaxValue means not collected. The getter uses a strict greater-than, so a gem
		/// stamped at frame N counts as collected from frame N+1.
		/// </summary>
		int collectTime = int.MaxValue;
		/// <summary>
		/// Picks which way the Draw tilt leans. It is flipped on every floor bounce.
		/// </summary>
		bool invangle = Global.rnd.Next(2) == 0;
		int delayMultiPlayerShow;

		public override bool Popable { get { return !Collected; } }
		public bool Slip { set { slip = value; } }

		public bool Dulled
		{
			set
			{
				dulled = value;
				if (dulled) frame = 1;
				else frame = 0;
			}
		}

		public int DelayMultiPlayerShow
		{
			get { return delayMultiPlayerShow; }
		}

		public bool Collected
		{
			get { return levdata.gameFrame > collectTime; }
			set
			{
				if (value)
				{
					// With -2, Collected is true for any frame from -1 up. No frame equals
					// collectTime + 1, so no particle burst or sound plays, and
					// CollectedAtSomePoint stays false.
					collectTime = -2;
				}
				else
				{
					Relaunch();
					if (MultiplayerService.liveMultiPlayer)
					{
						UpdateMultiPlayerTicker = 60 * 4;
						// Hides the relaunched gem for 18 frames, the same delay used for bursts.
						delayMultiPlayerShow = levdata.gameFrame + 18;
						MultiplayerMessages.SendLaunchGem(this);
					}

				}
			}



		}

		/// <summary>
		/// Puts the gem back at startpos, uncollected, without telling other players.
		/// </summary>
		private void Relaunch()
		{
			frame = 0;
			collectTime = int.MaxValue;
			vector = Vector2.Zero;
			pos = startpos;
			ab &= ~Flags.EarlyRemove; // No longer removed
		}

		public bool CollectedAtSomePoint
		{
			get
			{
				// Only a real stamped frame counts. Both the -2 set by the Collected setter and
				// the initial int.MaxValue give false.
				return (collectTime >= 0 && collectTime != int.MaxValue);
			}
		}

		public Gem(LevelReader reader, LevelData levdata)
			: base(reader, levdata)
		{
			Init();
		}

		public Gem(Vector2 pos, Direction up, bool burst, LevelData levdata)
			: base(up, levdata)
		{
			this.pos = pos;
			startpos = pos;
			this.levdata = levdata;
			// Random upward start speed in the range -0.3 to 0.
			this.vector.Y = (float)(-0.30 * Global.rnd.NextDouble());
			Init();
			if (burst)
			{
				// A burst overrides the start speed: X falls in -0.2..0.2 and Y in -0.3..-0.1.
				this.vector.X = 0.4f * (float)(Global.rnd.NextDouble() - 0.5);
				this.vector.Y = -0.2f * (float)(Global.rnd.NextDouble() + 0.5);

				if (MultiplayerService.liveMultiPlayer)
				{
					UpdateMultiPlayerTicker = 60;
					delayMultiPlayerShow =  levdata.gameFrame + 18;
					vector = MultiplayerMessages.MakeVectorHalfCompatible(vector, false);
				}

				invulnerable = 10;
				// Shifts pos back by half the size, treating the given point as the gem's centre.
				this.pos -= this.Size / 2;
			}
		}


		//Incoming Gem created by an incoming multiplayer message
		public Gem(MultiplayerMessages.ReceivedMessage incomingMessage, Direction up, LevelData levdata)
			: base(up, levdata)
		{
			this.pos = incomingMessage.position;
			startpos = pos;
			this.levdata = levdata;
			Init();
			this.vector = incomingMessage.movementVector;
			this.delayMultiPlayerShow = incomingMessage.timeDelay;
			invulnerable = 10;
			this.pos -= this.Size / 2;
			// This must come after Init, which sets MultiPlayerID to the local ID.
			this.MultiPlayerID = incomingMessage.beastieID;

		}

		private void Init()
		{
			texstrip = GfxMain.Objects.gem;
			ab |= Flags.NoEcho;
			CueSparkle();
			depth = 0.85f;
			MultiPlayerID = MultiplayerMessages.MultiPlayerID;

		}

		public override UpdateAction Update(Map map, GameObjects objects)
		{
			if (levdata.gameFrame == 0)
			{
				// On the level's first frame, every gem returns to its start with a fresh random
				// hop. Gems whose slip flag is cleared are removed instead.
				pos = startpos;
				vector = Vector2.Zero;
				vector.Y = (float)(-BOUNCE_SPEED * Global.rnd.NextDouble());
				if (!slip)
					return UpdateAction.Remove;
			}
			if (delayMultiPlayerShow > 0)
			{
				// Until the show frame arrives, the gem does not move, sparkle or report its
				// position.
				if (levdata.gameFrame < delayMultiPlayerShow)
					return GameObject.UpdateAction.None;
				delayMultiPlayerShow = 0;
			} 
			if (invulnerable > 0) invulnerable--;
			if (MultiplayerService.liveMultiPlayer && (Collected == false))
			{
				MultiplayerMessages.SendGameObjectPosition(this,60*4); 
			}

			// sparkle counts up from a negative value and is re-cued when it reaches 16.
			if ((++this.sparkle) == 4 * SPARKLE_DELAY)
				CueSparkle();

			if (map.AmIFloating(pos, Size))
			{
				// Combined with the gravity added below, a floating gem gains 0.01 of upward speed
				// per frame, capped at -0.2.
				vector.Y -= 2 * GRAVITY;
				if (vector.Y < -0.2f) vector.Y = -0.2f;
			}
			vector.X = Global.TendToZero(vector.X, 0.002f);
			vector.Y += GRAVITY;
			Direction hit = Move(map, objects);
			if ((hit & Direction.Down) != 0)
			{
				vector.Y = -BOUNCE_SPEED;
				invangle = !invangle;
				// A second Move applies the bounce speed in the same frame as the landing.
				Move(map, objects);
			}

			if (Collected)
			{
				if (levdata.gameFrame == collectTime + 1)
				{
					Particles gb = new Particles(Centre, GfxMain.Effects.greenblobs[1], levdata);
					gb.Pops = false;
					gb.ExplodeEm(50, 1.0f, 2.0f, 0.02f, 0.05f);
					gb.MaxRotate = 0.02f;
					gb.FadeOutTime = 64;
					gb.Alpha = 0.5f;
					gb.ParticleScale = scale;
					gb.Timer = 30;
					gb.Create(false);
					gb.Background = true;
					objects.all.Add(gb);
					Global.soundman.PlaySound("collecting_gem", Centre);
					return UpdateAction.GemBlobs;
				}
				else
				{
					return UpdateAction.None;
				}
			}
			return base.Update(map, objects);
		}


		public override void Draw(RenderOpts render, Map map)
		{
			if (Collected) return;
			if (delayMultiPlayerShow > 0) return;
			// Example: vector.Y = 0.12 gives a tilt of 0.48, or -0.48 when invangle is set. The
			// result is clamped to -1..1.
			float vecrot = 4 * this.vector.Y;
			if (invangle) vecrot = -vecrot;
			if (vecrot < -1.0f) vecrot = -1.0f;
			if (vecrot > 1.0f) vecrot = 1.0f;
			Draw(render, map, Color.White, Vector2.One, vecrot);

			if (sparkle >= 0)
			{
				// sparkle runs from 0 to 15 here, so dividing by 4 selects sparkle frames 0
				// through 3.
				ShugTex tex = GfxMain.Objects.gemsparkle[this.sparkle / 4];
				Vector2 texcentre = new Vector2(tex.Width / 2, tex.Height / 2);
				DrawExtra(render, map, tex, Vector2.Zero, Color.White, Vector2.One, texcentre, 0);
			}
		}

		public override HitAction PlayerHit()
		{
			if (!Collected && invulnerable == 0 && (delayMultiPlayerShow <= 0))
			{
				if (MultiplayerService.liveMultiPlayer)
				{
					// Once the host has sent the head-to-head win, touches no longer collect gems.
					if (MultiplayerService.hostSentHeadToHeadWon) return HitAction.None;
					MultiplayerMessages.SendGemPickedUp(this);
				}
				this.frame = 1;
				collectTime = levdata.gameFrame;
				return HitAction.Score;
			}
			return HitAction.None;
		}

		public override void Vacuum(Vector2 pos, float strength)
		{
			if (Collected) return;
			if (delayMultiPlayerShow > 0) return;
			Vector2 vec = pos - Centre;
			float dist = vec.Length();

			// Only pulls within distance 10. Example: at distance 6, speed = 4 + 4 = 8 and amount
			// = 0.016 × strength.
			float minvalue = 10;
			float speed = minvalue - dist;
			if (speed < 0) return;
			speed += 4;
			float amount = 0.002f * speed * strength;
			if (amount <= 0) return;
			vec.Normalize();
			Vector2 boost = vec * amount;
			// Rotates boost a quarter turn for each right shift of dir needed to reach
			// Direction.Up. A gem whose Up is already Direction.Up gets no rotation.
			for (Direction dir = this.Up; dir != Direction.Up; dir = (Direction)((int)dir >> 1))
			{
				float temp = boost.X;
				boost.X = boost.Y;
				boost.Y = -temp;
			}
			this.vector += boost;
		}

		private void CueSparkle()
		{
			// Keeps the sparkle hidden for 100 to 249 updates before its 16 visible frames.
			this.sparkle = -(100 + Global.rnd.Next(150));
		}

		public override void ApplyNetworkGameData(MultiplayerMessages.ReceivedMessage incomingMessage)
		{
			switch (incomingMessage.packetType)
			{
				case MultiplayerMessages.PacketTypes.GemPickedUp:
					if (Collected == false)
					{
						// The setter writes -2, which the next line replaces with the current
						// frame. Because of this, the particle burst still plays on the following
						// frame.
						Collected = true;
						frame = 1;
						collectTime = levdata.gameFrame;
					}
					break;
				case MultiplayerMessages.PacketTypes.GameObjectPositionExtra:
					break;
				case MultiplayerMessages.PacketTypes.GameObjectPosition:
					this.pos = incomingMessage.position;
					this.vector = incomingMessage.movementVector;
					break;
				case MultiplayerMessages.PacketTypes.LaunchGem:
					startpos = incomingMessage.position;
					Relaunch();
					UpdateMultiPlayerTicker = 60 * 4;
					// The sender's delay is taken as given, rather than computed from the local
					// frame.
					delayMultiPlayerShow = incomingMessage.timeDelay;
					break;
			}



		}

	}
}
