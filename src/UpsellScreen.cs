/*
 * Trial upsell scene showing three animated picture panels, three localized captions and button
 * banners. The OnQuit type blocks quitting until a countdown ends, while Back returns to the
 * previous scene. The TrialEnd type sends Back to the main menu. Once the game is no longer a
 * trial, it leaves if device0 is set and otherwise sets pickstorage. Draw renders to an off-screen
 * target and hands that target back to the scene manager.
 */
using System;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

namespace Shuggy
{
	class UpsellScreen : GameScene
	{
		public enum Type
		{
			OnQuit,
			TrialEnd
		}

		const int FRAME_COUNT = 3;
		const int FRAME_TIME = 150;
		const int FADE_TIME = 20;

		/// <summary>
		/// Each panel has a counter from 0 to 449 that wraps at 450, which is three frames of 150
		/// updates. The staggered start values make the panels change at different moments.
		/// </summary>
		int[] frametick;
		Type type;

		SpriteBatch batch;

		/// <summary>
		/// The number of updates before MenuSelect is allowed to quit.
		/// </summary>
		int quitdelay = 450;

		public UpsellScreen(Type type)
		{
			batch = new SpriteBatch(Global.graphics.GraphicsDevice);
			this.type = type;
			frametick = new int[FRAME_COUNT];
			frametick[0] = 80;
			frametick[1] = 30;
			frametick[2] = 430;
			Global.soundman.KillSounds();
		}

		public override GameScene.Result Update()
		{
			if (UpdateBase())  return null;
			
			for (int i = 0; i < frametick.Length; i++)
			{
				if (++frametick[i] == 450)
				{
					frametick[i] = 0;
				}
			}
			if (type == Type.OnQuit)
			{
				if (quitdelay > 0)
				{
					quitdelay--;
				}
				
				// Back is still honoured during the countdown.
				if (Input.GameKeyDown(0, Input.GameKey.MenuSelect, true) && quitdelay == 0)
				{
					return new GameScene.Result(GameScene.Result.Value.Quit, GameScene.Result.Transition.None);
				}

				if (Input.GameKeyDown(0, Input.GameKey.Back, true))
				{
					return new GameScene.Result(GameScene.Result.Value.Back, GameScene.Result.Transition.CircleOut);
				}
			}
			else
			{
				if (Input.GameKeyDown(0, Input.GameKey.Back, true))
				{
					return new GameScene.Result(GameScene.Result.Value.MainMenu, GameScene.Result.Transition.CircleOut);
				}
			}
			// Return to frontend if we've upgraded.
			if (!Global.Trial)
			{
				if (device0 != null)
				{
					return new GameScene.Result(GameScene.Result.Value.Back, GameScene.Result.Transition.CircleOut);
				}
				else
				{
					pickstorage = true;
				}
			}

			return base.Update();
		}

		public override bool Draw(out Texture2D target)
		{
			RenderTarget2D prepare = RenderTargetMan.GetTarget(RenderTargetMan.Type.Other);

			Global.graphics.GraphicsDevice.SetRenderTarget(prepare);

			Global.graphics.GraphicsDevice.Clear(ClearOptions.Target, Color.Beige, 0, 0);

			batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
			batch.Draw(GfxMain.upsellback, Vector2.Zero, Color.White);

			DrawFrame(new Vector2(160, 250), 0, frametick[0]);
			DrawFrame(new Vector2(472, 200), 1, frametick[1]);
			DrawFrame(new Vector2(874, 250), 2, frametick[2]);

			batch.Draw(GfxMain.upsellfore, Vector2.Zero, Color.White);

			Vector2 pos = new Vector2(616, 480);
			DrawText(pos, "UPSELL_1");

			pos = new Vector2(264, 532);
			DrawText(pos, "UPSELL_2");

			pos = new Vector2(992, 532);
			DrawText(pos, "UPSELL_3");

			batch.End();

			if (type == Type.OnQuit)
			{
				Vector2 cp;

				string tx = TextMan.GetString("UPSELL_QUIT");
				if (quitdelay > 0)
				{
					// Maps the remaining delay to a countdown. For example, 449 gives 1 + 2245/450
					// = 5, 300 gives 4, and 1 gives 1.
					int i = 1 + (5 * quitdelay) / 450;
					tx = i  + "...";
				}
				cp = Global.CentreScreen() + new Vector2(0, 256);
				
				DemoScene.DrawIconOnBanner(0, tx, cp, true, DemoScene.BannerType.Normal);
			
		
				cp = Global.CentreScreen() + new Vector2(320, 304);
				DemoScene.DrawIconOnBanner(1, TextMan.GetString("PAUSEMENU_BACKGAME"), cp, true);

			}
			else
			{
				Vector2 cp = Global.CentreScreen() + new Vector2(320, 304);

				DemoScene.DrawIconOnBanner(1, TextMan.GetString("UPSELL_TOMENU"), cp, true);
			}

			if (ProfileSignInCheck.CanPurchaseContent())
			{
				Vector2 cp = Global.CentreScreen() + new Vector2(-320 , 304);
				DemoScene.DrawIconOnBanner(2, TextMan.GetString("UPSELL_PURCHASE"), cp, false);
			}

			Global.graphics.GraphicsDevice.SetRenderTarget(null);

			target = prepare;

			return true;
		}

		private void DrawFrame(Vector2 pos, int frame, int frametick)
		{
			// Frame index is frametick / 150, so it falls in the range 0 to 2.
			ShugTex tex = GfxMain.upsellframes[frame][frametick / FRAME_TIME];

			tex.Draw(batch, pos, Color.White);

			// During the last 20 updates of each frame, the next frame fades in on top. For
			// example, tick 140 gives delta 10 and alpha 0.5. Frame 2 wraps to frame 0.
			if (frametick % FRAME_TIME > (FRAME_TIME - FADE_TIME))
			{
				int delta = (frametick % FRAME_TIME) - (FRAME_TIME - FADE_TIME);

				Color col = new Color(1, 1, 1, delta / (float)FADE_TIME);

				int next = (1 + (frametick / FRAME_TIME)) % 3;

				GfxMain.upsellframes[frame][next].Draw(batch, pos, col);
			}
		}

		private void DrawText(Vector2 pos, string text)
		{
			float scale = 0.70f;
			text = TextMan.GetString(text);
			// Breaking at 360 / 0.70, about 514 unscaled units, makes the scaled lines fit in 360
			// pixels. Each line is drawn 32 pixels below the last.
			text = TextMan.LineBreak(text, 360 / scale, true);

			string[] lines = TextMan.NewLinesToArray(text);
			for (int i = 0; i < lines.Length; i++)
			{
				TextMan.DrawText(batch, pos, lines[i], Color.White, scale, 0, TextMan.DrawFlags.HorCentre, false);
				pos.Y += 32;
			}
		}

	}
}
