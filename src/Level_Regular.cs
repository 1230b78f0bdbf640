/*
 * Holds the logic shared by regular levels, plus two animated HUD counters. Level_Regular can show
 * an intro info plate, timed by displayCount, before play starts. It can also hold back a win with
 * keywondelay or newbesttimedelay so a message plays before Won is returned. LivesCounter and
 * KeyCounter both swing a drawn angle with a damped spring and add light shafts to the object list
 * when their count changes. LoadContent fills the static per-graphics-set messages and must run
 * before any level shows them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Shuggy
{
	class LivesCounter
	{
		LevelData levdata;
		Vector2 pos;
		float angle; // animated spinning around
		float speed; // spin speed
		int spincount; // spin speed count
		LivesChange change;
		bool addshafts;
		int player;
		int lives; // number of lives

		public int Lives
		{
			get { return lives; }
		}

		enum LivesChange
		{
			Increase,
			Decrease,
		}

		public LivesCounter(Vector2 pos, int player, int startlives, LevelData levdata)
		{
			this.pos = pos;
			this.player = player;
			this.lives = startlives;
			this.levdata = levdata;
		}

		public void ExtraLife()
		{
			addshafts = true;
			speed = 0.5f;
			spincount = 50;
			change = LivesChange.Increase;
		}

		/// <summary>
		/// Starts the same 50-frame spin as ExtraLife, but the count only drops when the spin ends
		/// in Update, so true means this loss takes the last life.
		/// </summary>
		public bool LoseLife()
		{
			addshafts = true;
			speed = 0.5f;
			spincount = 50;
			change = LivesChange.Decrease;

			if (lives == 1)
			{
				return true;
			}

			return false;
		}

		public void Update(List<GameObject> objects)
		{
			angle += speed;

			// While spinning, angle is wrapped back a full turn whenever it passes π, so the
			// spring brings it to rest near zero; 50 frames at 0.5 turn it 25 radians.
			if (spincount > 0)
			{
				if (angle > MathHelper.Pi)
				{
					angle -= MathHelper.TwoPi;
				}
				if ((--spincount) == 0)
				{
					if (change == LivesChange.Increase)
					{
						lives++;
					}
					else
					{
						lives--;
					}
				}
			}
			else
			{
				// Damped spring: a tenth of the angle is taken from speed and speed then loses a
				// tenth of itself each frame, so the image wobbles and settles upright.
				speed -= angle * 0.1f;
				speed *= 0.9f;
			}

			if (addshafts)
			{
				Color col = Color.White;

				if (change == LivesChange.Decrease)
				{
					col = Color.Red;
				}

				LightShafts shaft = new LightShafts(pos, new Vector2(0.0002f),
					false, col, 220, levdata);
				objects.Add(shaft);
				addshafts = false;
			}
		}

		public void Draw(SpriteBatch batch)
		{
			int playnum = Global.playchars[player];

			ShugTex tex = GfxMain.Objects.lifehead[playnum];

			Vector2 org = new Vector2(78f, 37f);

			tex.Draw(batch, pos, Color.White,
				0f, org, 1f, SpriteEffects.None, 0f);

			// The count image sits at index 4 + lives, so 3 lives uses entry 7; only it turns with
			// angle, over the upright head.
			tex = GfxMain.Objects.lifehead[4 + lives];

			tex.Draw(batch, pos, Color.White,
				angle, org, 1f, SpriteEffects.None, 0f);
		}
	}

	class KeyCounter
	{
		LevelData levdata;
		Vector2 pos;
		float angle; // angle shifted a bit by key being collected
		float speed; // angular speed
		int area;
		int keycount;

		public KeyCounter(Vector2 pos, int area, int keycount, LevelData levdata)
		{
			this.pos = pos;
			this.area = area;
			this.keycount = keycount;
			this.levdata = levdata;
		}

		public void Update(List<GameObject> objects)
		{
			angle += speed;
			speed -= angle * 0.1f;
			speed *= 0.9f;
		}

		public void AddKey(List<GameObject> objects = null)
		{
			// A null list only raises the count, with no shafts or wobble.
			if (objects != null)
			{
				Color col = Global.AREA_COLORS[area];
				LightShafts shaft = new LightShafts(pos, new Vector2(0.0002f),
					false, col, 150, levdata);
				objects.Add(shaft);
				speed = 0.5f;
			}
			keycount++;
		}

		public void Draw(SpriteBatch batch)
		{
			ShugTex idle_key = GfxMain.smallkeys[area];

			Vector2 drawpos = pos;

			Vector2 org = Vector2.Zero;
			org.X = idle_key.Width / 2;
			org.Y = idle_key.Height / 2;

			idle_key.Draw(batch, pos, Color.White,
				0f, org, 1f, SpriteEffects.None, 0f);

			string numtext = keycount.ToString();
			Vector2 numsize = Global.gamefont.MeasureString(numtext) / 2;
			Vector2 shadowpos = drawpos;
			// The shadow sits 4 pixels out along angle plus 3π/4; at angle 0 that is about 2.8
			// right and 2.8 down, and it turns with the text.
			float shadowangle = angle + MathHelper.PiOver2 + MathHelper.PiOver4;
			shadowpos.X += (float)(4 * Math.Sin(shadowangle));
			shadowpos.Y -= (float)(4 * Math.Cos(shadowangle));

			// number of keys
			batch.DrawString(Global.gamefont, numtext, shadowpos, Color.Black,
				angle, numsize, 1f, SpriteEffects.None, 0f);

			batch.DrawString(Global.gamefont, numtext, drawpos, Color.White,
				angle, numsize, 1f, SpriteEffects.None, 0f);
		}
	}

	abstract class Level_Regular : Level
	{
		[FlagsAttribute]
		public enum RegFlags
		{
			None = 0,
			Demo = 1,
			NoKeyWin = 2,
			Silent = 4,
		}

		const int START_PAUSE = 20;

		protected int displayCount = -1;
		protected RegFlags regflags;

		static GlowBlobText[] keyswon = new GlowBlobText[5];
		static GlowBlobText[] newbesttime = new GlowBlobText[5];

		protected int keywondelay;
		protected int newbesttimedelay;

		/// <summary>
		/// Only true has an effect; setting false never clears TimeUp.
		/// </summary>
		public bool ShowTimeTaken 
		{
			set
			{
				if (value)
				{
					this.flags |= Flags.TimeUp;
				}
			}
		}

		public void SetTimeLimit(
			TimeSpan timelimit,
			bool kill)
		{
			this.flags |= Flags.TimeDown;
			this.timelimit = timelimit;

			if (kill)
			{
				this.flags |= Flags.DieAfterTime;
			}
		}

		public bool HasTeleported
		{
			get { return players[0].HasTeleported; }
		}

		public bool UsedRope
		{
			get { return players[0].UsedRope; }
		}

		public Level_Regular(
			int level,
			StartInfo info)
			: base(level, info)
		{
			if (this.startinfo == null)
			{
				// Only a level started without start info shows the intro plate; otherwise
				// displayCount stays -1 and play starts at once.
				this.displayCount = START_PAUSE;
			}

			Friend.ResetCharacters();
		}

		protected override UpdateAction UpdateInternal()
		{
			// The first countdown frame (20 to 19) still runs the base update; later frames return
			// None until the count reaches 1.
			if (displayCount > 1)
			{
				displayCount--;

				if (displayCount < 19)
				{
					return UpdateAction.None;
				}
			}
			else if (displayCount >= 0)
			{
				// At 1 the game waits for either player to release Action or Jump, then sends the
				// plate below the screen and sets 0. From 0, play runs while the plate moves off,
				// and -1 is set once info.Update reports done.
				if (displayCount == 1)
				{
					if (Input.GameKeyUp(0, Input.GameKey.Action, true) ||
						Input.GameKeyUp(0, Input.GameKey.Jump, true) ||
						Input.GameKeyUp(1, Input.GameKey.Action, true) ||
						Input.GameKeyUp(1, Input.GameKey.Jump, true))
					{
						this.info.SetTargetPos(
							Global.screenHeight + 400,
							LevelInfo.PlateOrigin.Bottom);
						displayCount = 0;
						return UpdateAction.None;
					}
				}

				if (this.info.Update() && displayCount == 0)
				{
					displayCount = -1;
				}

				if (displayCount == 1)
				{
					return UpdateAction.None;
				}
			}

			UpdateAction action = base.UpdateInternal();

			// The base update keeps running during these delays, but its result is replaced by
			// None; from 180 the key text appears after 20 frames and Won is returned at zero.
			if (keywondelay > 0)
			{
				if ((--keywondelay) == 0)
				{
					return UpdateAction.Won;
				}
				else if (keywondelay == 160)
				{
					FoundKey();
				}

				return UpdateAction.None;
			}

			if (newbesttimedelay > 0)
			{
				if ((--newbesttimedelay) == 0)
				{
					return UpdateAction.Won;
				}
				else if (newbesttimedelay == 210)
				{
					newbesttime[this.map.GfxSet].Start(150);
					this.objects.Add(newbesttime[this.map.GfxSet]);
				}

				return UpdateAction.None;
			}

			return action;
		}

		protected void FoundKey()
		{
			// Indexed by the map's graphics set, so the text takes that set's hue; setting
			// Global.keywon stops the co-op level from starting another key delay.
			keyswon[map.GfxSet].Start(100);
			this.objects.Add(keyswon[map.GfxSet]);
			Global.keywon = new KeyWon(this.map.GfxSet, null);
		}

		protected override void DrawOverlay()
		{
			base.DrawOverlay();

			if (displayCount >= 0)
			{
				this.info.Draw();
			}
		}

		public static void LoadContent()
		{
			for (int i = 0; i < 5; ++i)
			{
				keyswon[i] = new GlowBlobText(
					TextEffectBase.Type.OnScreen,
					new Vector2(0f, 0.3f),
					TextMan.GetString("KEYFOUND"),
					3f,
					0.04f);

				keyswon[i].Create(
					GlowBlobText.TextColorType.Specified,
					Global.AREA_HUES[i],
					0.04f);

				newbesttime[i] = new GlowBlobText(
					TextEffectBase.Type.OnScreen,
					new Vector2(0f, 0f),
					TextMan.GetString("NEWBESTTIME"),
					3f,
					0.04f);

				newbesttime[i].Create(
					GlowBlobText.TextColorType.Specified,
					Global.AREA_HUES[i],
					0.04f);
			}
		}
	}
}
