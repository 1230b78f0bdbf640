/*
 * A three-row settings list: row 0 is sound volume, row 1 music volume and row 2 the fullscreen
 * toggle. Up and Down move the highlight with wrap-around, Left and Right change the highlighted
 * volume directly in GameScene.savegame0, and MenuSelect on row 2 toggles fullscreen. Drawing
 * reads the same values back, and leaving saves only when GameScene.device0 is set.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;

namespace Shuggy
{
	class SettingsMenu : DemoScene
	{
		BackingBox box;
		int selected = 0;

		public SettingsMenu()
		{
			Vector2 boxsize = new Vector2 ( 640,384 );
			Vector2 pos = Global.CentreScreen();
			pos.Y += 64;
			box = new BackingBox ( pos, boxsize, true );
		}

		public override GameScene.Result Update()
		{
			if(Input.GameKeyUp(player, Input.GameKey.Back))
			{
				return new GameScene.Result(GameScene.Result.Value.Back);
			}

			Direction dir = Input.MenuDirn(false, player);

			int rows = 3;
			if(dir == Direction.Up)
			{
				// Up from row 0 goes to 3 and then steps to 2; Down from row 2 reaches 3 and wraps
				// to 0.
				if(selected == 0) selected = rows;
				selected--;
			}
			if(dir == Direction.Down)
			{
				selected++;
				if(selected == rows) selected = 0;
			}

			dir = Input.MenuDirn(false, player, false);
			if(dir == Direction.Left)
			{
				// Volumes move in steps of 2 and stay inside the byte range: lowering needs more
				// than 1, so 1 stays 1 and 2 becomes 0; raising needs less than 254, so 253
				// becomes 255 and 254 stays.
				if(selected == 0 && GameScene.savegame0.SoundVol > 1) GameScene.savegame0.SoundVol-=2;
				if(selected == 1 && GameScene.savegame0.MusicVol > 1) GameScene.savegame0.MusicVol-=2;
			}

			if(dir == Direction.Right)
			{
				if(selected == 0 && GameScene.savegame0.SoundVol < 254) GameScene.savegame0.SoundVol+=2;
				if(selected == 1 && GameScene.savegame0.MusicVol < 254) GameScene.savegame0.MusicVol+=2;
			}

			//select action: toggle fullscreen
			if(Input.GameKeyUp(player, Input.GameKey.MenuSelect))
			{
				if(selected == 2){
					SelectSound();
					Global.graphics.ToggleFullScreen();
				}

			}

			return base.Update();
		}

		public override void DrawOver ()
		{
			// Rows start 180 above the box centre and are 150 apart; each volume row draws its
			// label with the bar 64 below, and the fullscreen row sits 30 below its y.
			float y = box.Pos.Y - 180;

            batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
			box.Draw ( batch );

			DrawVolume( TextMan.GetString("SETTINGSMENU_SFX"), y, GameScene.savegame0.SoundVol, 0);
			y+=150;
			DrawVolume( TextMan.GetString("SETTINGSMENU_MUSIC"), y, GameScene.savegame0.MusicVol, 1);
			y+=150;

			Vector2 pos = new Vector2 ( 730, y+30 );
			ShugTex tex;
			// tickbox[1] marks the highlighted row, and tickbox[2] is drawn over it while
			// fullscreen is on.
			if(selected == 2) tex = GfxMenu.tickbox[1];
			else tex = GfxMenu.tickbox[0];
			tex.Draw ( batch, pos, Color.White, 0, tex.Centre, 1, SpriteEffects.None, 0 );
			if(Global.graphics.IsFullScreen)
			{
				tex = GfxMenu.tickbox[2];
				tex.Draw(batch, pos, Color.White, 0, tex.Centre, 1, SpriteEffects.None, 0 );
			}

			pos.X -= 64;
			TextMan.DrawText ( batch, pos, TextMan.GetString("SETTINGSMENU_FULLSCREEN"), Color.Black, 1, 0,
							   TextMan.DrawFlags.VertCentre | TextMan.DrawFlags.HorRight) ;

			Vector2 topperpos = box.Pos;
			topperpos.Y -= box.Height/2;
			RenderTopper( TopperType.Help, topperpos, null );

            batch.End();
            DrawNewButton(ButtonFlags.BBut, new Vector2(0, 300), true, BannerType.Normal);
        }

		void DrawVolume ( string name, float y, byte vol, int item)
		{
			float wide = 28;
			ShugTex tex = GfxMenu.volumebar[0];
			float x = Global.screenWidth/2f - wide*8;
			Color col;
			if(selected == item) col = new Color(255,255,157);
			else col = Color.White;

			Vector2 pos = new Vector2 ( Global.screenWidth/2f, y );
			TextMan.DrawText ( batch, pos, name, Color.Black, 1, 0.5f, TextMan.DrawFlags.VertCentre | TextMan.DrawFlags.HorCentre);
			y+=64;

			pos = new Vector2 ( x, y );
			Vector2 texcentre = new Vector2 ( 0, tex.Height/2 );
			// (vol+8)/16 rounds to the nearest of 16 bars: 0 gives none, 8 gives 1, 128 gives 8
			// and 255 gives 16, which fills the 448 pixels centred on the screen.
			foreach ( int n in Enumerable.Range(0,(vol+8)/16) )
			{
				tex.Draw ( batch, pos, col, 0, texcentre, 1, SpriteEffects.None, 0.5f );
				pos.X += wide;
			}

			tex = GfxMenu.volumeicons[0];
			texcentre = tex.Centre;
			pos = new Vector2(x - 32, y);
			tex.Draw(batch, pos, Color.White, 0, texcentre, 1, SpriteEffects.None, 0.5f);

			tex = GfxMenu.volumeicons[1];
			pos = new Vector2(x + 32 + wide * 16, y);
			tex.Draw(batch, pos, Color.White, 0, texcentre, 1, SpriteEffects.None, 0.5f);
		}

		public override void YoureDone ()
		{
			if(GameScene.device0 != null) Save ( 0 );
		}
	}
}
