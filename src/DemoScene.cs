/*
 * Serves as the base for menu scenes, keeping one demo level running behind every menu and
 * supplying shared drawing helpers. The demo, its level number and the SpriteBatch are static, so
 * moving between menus continues the same demo. Update advances the demo and swaps in a different
 * level when the demo's update returns Back or when ForceNewDemo was set. Draw renders the demo
 * into a render target, then draws the version text, the subclass's DrawOver and DrawBase on top
 * of it. Subclasses call the button, tab and topper helpers from DrawOver and return base.Update()
 * when no input chose another scene.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace Shuggy
{
	abstract class DemoScene : GameScene
	{
		static Level demo = null;
		static int currentdemo = 0;
		/// <summary>
		/// Level numbers the demo picks from.
		/// </summary>
		static int[] demolevs = { 21, 91, 101, 108, 121, 125 };
		static bool forcenewdemo = false;
		protected static SpriteBatch batch;
		protected string astr = TextMan.GetString("MENU_SELECT");
		protected string bstr = TextMan.GetString("MENU_BACK");
		protected string xstr;
		protected string ystr;
		protected string startstr = TextMan.GetString("MENU_START");
		protected string leftthumbstr;
		protected static bool demopause = false;
		protected static int player = 0;
		public static int Player { get { return player; } }

		/// <summary>
		/// Runs once before the first DemoScene is used, so the graphics device must exist by then.
		/// All subclasses share this batch.
		/// </summary>
		static DemoScene()
		{
			batch = new SpriteBatch(Global.graphics.GraphicsDevice);
		}

		public static bool ForceNewDemo
		{
			set { forcenewdemo = value; }
		}

		/// <summary>
		/// Keeps drawing until the level differs from the current one, so the same demo never plays
		/// twice in a row. currentdemo starts at 0, which is not in the list, so the first pick may
		/// be any entry.
		/// </summary>
		protected static void PickNewDemo()
		{
			int r;
			int l;

			do
			{
				r = Global.rnd.Next(demolevs.Length);
				l = demolevs[r];
			}
			while (l == currentdemo);

			currentdemo = l;

			// Built as a silent demo level and initialised at once, so the next Update can advance
			// it.
			demo = new Level_Normal(l, null, Level_Regular.RegFlags.Silent | Level_Regular.RegFlags.Demo, 0);
			demo.InitScene();
		}

		protected void MoveSound()
		{
			Global.soundman.PlaySound("MenuMove");
		}

		protected void SelectSound()
		{
			Global.soundman.PlaySound("MenuSelect");
		}

		public override GameScene.Result Update()
		{
			// While demopause is set, the demo freezes and a pending ForceNewDemo request waits.
			if (!demopause)
			{
				if (DemoScene.forcenewdemo)
				{
					DemoScene.forcenewdemo = false;
					PickNewDemo();
				}

				if (demo != null)
				{
					GameScene.Result res = demo.Update();
					// A Back result from the demo means it has ended, so another level replaces
					// it.
					if (res != null)
						if (res.value == GameScene.Result.Value.Back)
							PickNewDemo();
				}
			}

			// Null is what subclasses pass on as their result when their own input chose no new
			// scene.
			return null;
		}

		public override bool Draw(out Texture2D target)
		{

			// Order matters: DrawDemo binds the Other render target, so the version text, the
			// subclass overlay and DrawBase all land on top of the demo image in that target.
			DrawDemo();
			DrawVersion();
			DrawOver();
			DrawBase();
			// The target is unbound before it is returned, since XNA cannot use a render target as
			// a texture while it is still set on the device.
			Global.graphics.GraphicsDevice.SetRenderTarget(null);

			target = RenderTargetMan.GetTarget(RenderTargetMan.Type.Other);
			return true;
		}

		protected void DrawDemo()
		{
			Texture2D src;
			if (demo != null)
				demo.Draw(out src);
			else
				src = GfxMain.titlescreen;

			RenderTarget2D renderscene = RenderTargetMan.GetTarget(RenderTargetMan.Type.Other);
			Global.graphics.GraphicsDevice.SetRenderTarget(renderscene);
			batch.Begin(SpriteSortMode.Deferred, BlendState.Opaque);
			// Opaque blending ignores alpha. The tint keeps red at 192 and green and blue at 224,
			// dimming the demo behind the menu.
			batch.Draw(src, Vector2.Zero, new Color(192, 224, 224, 255));
			batch.End();
		}

		private void DrawVersion()
		{
			batch.Begin();
			// The minor version is padded to two digits, so major 1 and minor 5 give "v1.05".
			string vstr = "v" + VersionInfo.MajorVersion + "." + VersionInfo.MinorVersion.ToString("00");
			Vector2 pos = new Vector2(100, Global.screenHeight - 30);
			TextMan.DrawText(batch, pos, vstr, Color.White,
				0.7f, 0, TextMan.DrawFlags.VerBottom, true);
			batch.End();
		}


		/// <summary>
		/// Bit values, so flags can be combined, though DrawNewButton lets the last matching flag
		/// win.
		/// </summary>
		protected enum ButtonFlags
		{
			None = 0,
			ABut = 1,
			BBut = 2,
			XBut = 4,
			YBut = 8,
			StartBut = 16,
			LeftThumb = 32
		}


		//Helper function to draw a button with couple of flags
		//the position is treated as a reference to screen centre,
		//so if you want it at (0,-100),simply pass in that value.
		//The last boolean isn't required for start button :)

		protected void DrawNewButton(ButtonFlags button, Vector2 offset, bool imgonleft = true,
			BannerType type = BannerType.Normal)
		{
			// Flags are tested in order and each match overwrites imgid and text, so ABut | BBut
			// draws B's icon with bstr. StartBut alone sets only the text, so its banner gets no
			// icon.
			int? imgid = null;
			string text = "";

			if ((button & ButtonFlags.ABut) != 0)
			{
				imgid = 0;
				text = this.astr;
			}

			if ((button & ButtonFlags.BBut) != 0)
			{
				imgid = 1;
				text = this.bstr;
			}

			if ((button & ButtonFlags.XBut) != 0)
			{
				imgid = 2;
				text = this.xstr;
			}

			if ((button & ButtonFlags.YBut) != 0)
			{
				imgid = 3;
				text = this.ystr;
			}

			if ((button & ButtonFlags.StartBut) != 0)
				text = this.startstr;

			if ((button & ButtonFlags.LeftThumb) != 0)
			{
				imgid = 4;
				text = this.leftthumbstr;
			}

			// offset is relative to the screen centre.
			DrawIconOnBanner(imgid, text, Global.CentreScreen() + offset, imgonleft, type);



		}


		public enum BannerType
		{
			Normal = 0,
			Large = 1,
			Start = 2
		}

		/// <summary>
		/// Opens and ends its own batch, so callers must end theirs first.
		/// </summary>
		public static void DrawIconOnBanner(int? imgid, string text, Vector2 pos, bool imgonleft = true, BannerType type = BannerType.Normal)
		{
			batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

			ShugTex banimg;

			if (type == BannerType.Normal)
			{
				banimg = GfxMenu.button_banner[0];
			}
			else if (type == BannerType.Large)
			{
				banimg = GfxMenu.button_banner[1];
			}
			else
			{
				banimg = GfxMenu.button_banner[2];
			}

			banimg.Draw(batch, pos, Color.White,
				0, banimg.Centre, 1, SpriteEffects.None, 0);

			// buttextpos places the key or button icon 8 above pos, and btntextpos places the
			// label 12 above; the two are then pushed to opposite sides.
			Vector2 buttextpos = pos + new Vector2(0, -8);
			Vector2 btntextpos = pos + new Vector2(0, -12);
			TextMan.DrawFlags btntextflags = TextMan.DrawFlags.VerCentre | TextMan.DrawFlags.HorCentre;
			float btnscale = 0.7f;

			// The icon moves 72 (Normal) or 128 (Large) toward its side and the label moves 24 the
			// other way. A Start banner keeps its icon centred, and with imgonleft false its label
			// ends at pos + (-14, 4).
			if (imgonleft)
			{
				btntextpos.X += 24;

				if (type == BannerType.Normal)
					buttextpos.X -= 72;
				else if (type == BannerType.Large)
					buttextpos.X -= 128;
			}
			else
			{
				btntextpos.X -= 24;

				if (type == BannerType.Normal)
					buttextpos.X += 72;
				else if (type == BannerType.Large)
					buttextpos.X += 128;
				else
					btntextpos += new Vector2(10, 16);
			}

			Vector2 size = TextMan.MeasureText(text);
			// Shrinks the label to fit. Normal caps the width at 128: text 200 wide would be 140
			// at 0.7, so the scale drops to 0.64. Large caps at 232, and Start has no cap.
			if (type == BannerType.Normal)
			{
				if (size.X * btnscale > 128)
					btnscale = 128 / size.X;
			}
			if (type == BannerType.Large)
			{
				if (size.X * btnscale > 232)
					btnscale = 232 / size.X;
			}
			if (imgid != null)
			{

				// Keyboard players see the mapped key for the matching game key; gamepad players
				// see the button image.
				if (Input.keysused)
				{
					if (imgid.Value == 0)
					{
						TextMan.DrawKey(batch, buttextpos, Color.White, 0.6f,
							Input.GetMappedKey(Input.GameKey.MenuSelect, 0));
					}

					if (imgid.Value == 1)
					{
						TextMan.DrawKey(batch, buttextpos, Color.White, 0.6f,
							Input.GetMappedKey(Input.GameKey.Back, 0));
					}
					if (imgid.Value == 2)
					{
						TextMan.DrawKey(batch, buttextpos, Color.White, 0.6f,
							Input.GetMappedKey(Input.GameKey.XButton, 0));
					}
					if (imgid.Value == 3)
					{
						TextMan.DrawKey(batch, buttextpos, Color.White, 0.6f,
							Input.GetMappedKey(Input.GameKey.YButton, 0));
					}
					if (imgid.Value == 4)
					{
						// Image 4 shows the MenuLeft and MenuRight keys 48 apart, the pair
						// extending away from the label.
						if (imgonleft)
						{
							TextMan.DrawKey(batch,
								buttextpos - new Vector2(48, 0),
								Color.White, 0.6f,
								Input.GetMappedKey(Input.GameKey.MenuLeft, 0));

							TextMan.DrawKey(batch,
								buttextpos,
								Color.White, 0.6f,
								Input.GetMappedKey(Input.GameKey.MenuRight, 0));
						}
					}
					if (imgid.Value == 4 && (!imgonleft))
					{

						TextMan.DrawKey(batch,
							buttextpos,
							Color.White, 0.6f,
							Input.GetMappedKey(Input.GameKey.MenuLeft, 0));

						TextMan.DrawKey(batch,
							buttextpos + new Vector2(48, 0),
							Color.White, 0.6f,
							Input.GetMappedKey(Input.GameKey.MenuRight, 0));
					}

					// Image 5 shows player 1's action key in two-player games and player 0's
					// otherwise.
					if (imgid.Value == 5)
					{
						TextMan.DrawKey(batch, buttextpos,
							Color.White, 0.6f,
							Input.GetMappedKey(Input.GameKey.ActionPrimary,
							Global.twoplayer ? 1 : 0));
					}

				}

				else
				{
					// On gamepad, 5 uses the same image as 0.
					if (imgid.Value == 5)
						imgid = 0;
					var theimg = GfxMenu.menu_buttons[imgid.Value];
					theimg.Draw(batch, buttextpos, Color.White, 0,
					   theimg.Centre, 1, SpriteEffects.None, 0);

				}

			}

			// xstr, ystr and leftthumbstr start null, so such a banner shows only its icon unless
			// a subclass sets them.
			if (text != null)
				TextMan.DrawText(batch, btntextpos, text, Color.Black, btnscale, 0f, btntextflags, false);
			batch.End();
		}


		protected Color INFO_TEXT = Color.DarkKhaki;
		protected Color ITEM_NORM = new Color(0, 0, 0, 255);
		protected Color ITEM_HIGH = new Color(255, 255, 255, 255);
		protected Color ITEM_DISABLED = new Color(64, 64, 64, 255);


		/// <summary>
		/// Draws into the caller's open batch. Only large tabs shrink the text, capping its width
		/// at 320, so text 500 wide gets scale 0.64 instead of 0.8.
		/// </summary>
		public static void DrawTab(string text, Vector2 pos, bool large)
		{
			ShugTex back;
			float scale = 0.8f;

			Vector2 size = TextMan.MeasureText(text);

			if (!large)
			{
				back = GfxMenu.menutab[0];
			}
			else
			{

				back = GfxMenu.menutab[2];
				if (size.X * scale > 320)
					scale = 320 / size.X;
			}


			back.Draw(batch, pos, Color.White, 0, back.Centre, 1, SpriteEffects.None, 0);
			TextMan.DrawText(batch, pos, text, Color.Black, scale, 0, TextMan.DrawFlags.VerCentre | TextMan.DrawFlags.HorCentre, false);
		}

		protected enum TopperType
		{
			None,
			Exit,
			Help,
			Main,
			Pause
		}

		/// <summary>
		/// Draws into the caller's open batch. renderpos is a copy, so the per-type shifts do not
		/// reach the caller.
		/// </summary>
		protected void RenderTopper(TopperType toptype, Vector2 renderpos, string topstring)
		{
			if (toptype == TopperType.None)
				return;

			SpriteSheetStrip img = null;
			string texttodisplay = null;
			float yoffset = 0;
			float textscale = 0;

			if (toptype == TopperType.Exit)
			{
				img = GfxMenu.topper_exit;
				renderpos.Y -= 64;
				texttodisplay = TextMan.GetString("PAUSEMENU_GIVEUP");
				yoffset = 60;
				textscale = 1.5f;
			}

			if (toptype == TopperType.Help)
			{
				img = GfxMenu.topper_help;
				texttodisplay = TextMan.GetString("HELPOPTMENU_SETTINGS");
				yoffset = 56;
				textscale = 1.3f;
				renderpos.Y -= 16;

			}

			// Main has no default caption, so text appears only when topstring is given.
			if (toptype == TopperType.Main)
			{
				img = GfxMenu.topper_main;
				renderpos.Y += 48;

			}

			if (toptype == TopperType.Pause)
			{
				img = GfxMenu.topper_pause;
				texttodisplay = TextMan.GetString("PAUSEMENU_TITLE");
				yoffset = 60;
				textscale = 1.5f;
				renderpos.Y -= 32;
			}


			// A non-null topstring replaces the type's default caption.
			if (topstring != null)
				texttodisplay = topstring;


			ShugTex thetopper = img[0];
			thetopper.Draw(batch, renderpos,
				Color.White, 0, img[0].Centre,
				1, SpriteEffects.None, 1f);

			if (texttodisplay != null)
			{
				renderpos.Y += yoffset;
				TextMan.DrawText(batch, renderpos, texttodisplay,
					Color.Black, textscale, 1, TextMan.DrawFlags.VerCentre | TextMan.DrawFlags.HorCentre,
					false);
			}
		}

		public override GameScene.Result BackToYou()
		{
			// Returning to a menu restarts menu music and turns vibration off, unless the demo is
			// paused.
			if (!DemoScene.demopause)
			{
				Global.soundman.PlayMusic("Shuggy_Menu");
				Input.Vibration = false;
				Input.SetVibratePlayers(1);
			}

			return base.BackToYou();
		}
	}

}
