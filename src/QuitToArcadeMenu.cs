/*
 * A yes/no confirmation box: MenuSelect returns a Quit result, Back returns a Back result, and
 * otherwise the base scene update runs.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Shuggy
{
	class QuitToArcadeMenu : DemoScene
	{
		const float HORSPACE = 620;
		const float SCALE = 1.0f;

		BackingBox box;
		Vector2 textpos;

		public QuitToArcadeMenu()
		{
			// Box and text share one centre, horizontally centred and 320 pixels down.
			textpos = new Vector2(Global.screenWidth/2f, 320);
			Vector2 boxsize = new Vector2(684,150);
			box = new BackingBox ( textpos, boxsize, true );

			astr = TextMan.GetString("SUREMENU_YES");
			bstr = TextMan.GetString("SUREMENU_NO");
		}

		public override void DrawOver()
		{
            batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
			box.Draw( batch );

			string str = TextMan.GetString("QUIT_TO_WINDOWS");
			// Wraps the prompt to 620 pixels so it fits inside the 684-wide box.
			str = TextMan.LineBreak(str, HORSPACE, false);
			TextMan.DrawCentreText( batch, textpos, str, Color.Black, 1.0f, 0 );

            batch.End();
            DrawNewButton(ButtonFlags.ABut, new Vector2(-320,120), false, BannerType.Normal);
            DrawNewButton(ButtonFlags.BBut, new Vector2(320,120), true, BannerType.Normal);
        }

		public override GameScene.Result Update()
		{
			// Quit and Back are both read from the scene's player.
			if(Input.GameKeyUp(player, Input.GameKey.MenuSelect))
			{
				return new GameScene.Result(GameScene.Result.Value.Quit);
			}

			if(Input.GameKeyUp(player, Input.GameKey.Back))
			{
				return new GameScene.Result(GameScene.Result.Value.Back);
			}

			return base.Update ();
		}
	}
}
