/*
 * In-game menus: a pause menu, a yes/no confirmation, and a help and options menu. Each builds its
 * item list, then on each Update maps the chosen item to a result that opens a submenu, goes back
 * or quits. The pause menu records the player's choice in action. For restart, give up or main
 * menu, it sets action and then opens a confirmation. While the pause menu is open, vibration is
 * off and the demo scene is paused; YoureDone switches these back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Shuggy
{
	class PauseMenu : MenuBase
	{
		/// <summary>
		/// Resume for back-to-game or cancel; otherwise the choice being confirmed.
		/// </summary>
		public PauseMenu.Action action;
		/// <summary>
		/// Any item not added keeps -1, which matches no list position.
		/// </summary>
		private readonly int backgame=-1,restart=-1,helpopts=-1,leaderboards=-1,achievements=-1,giveup=-1,backmenu=-1;

		public enum Type
		{
			InLevel,
			Normal,
			/// <summary>
			/// InGame is another name for InLevel and builds the same menu.
			/// </summary>
			InGame = InLevel,
		}

		public enum Action
		{
			Resume,
			Restart,
			Quit,
			MainMenu
		};

		public PauseMenu(Type type, int player)
		{
			List<string> strings=new List<string>();

			// Each index is the list length just before its string is added. For InLevel this
			// gives 0 back, 1 restart, 2 help, 3 give up and 4 menu; for Normal, 0 back, 1 help
			// and 2 menu.
			backgame=strings.Count;
			strings.Add(TextMan.GetString("PAUSEMENU_BACKGAME"));

			if(type==Type.InLevel)
			{
				restart=strings.Count;
				strings.Add(TextMan.GetString("PAUSEMENU_RESTARTLEVEL"));
			}

			helpopts=strings.Count;
			strings.Add(TextMan.GetString("MAINMENU_HELPOPTS"));

			if(type==Type.InLevel)
			{
				giveup=strings.Count;
				strings.Add(TextMan.GetString("PAUSEMENU_GIVEUP"));
			}

			backmenu=strings.Count;
			strings.Add(TextMan.GetString("PAUSEMENU_BACKMENU"));

			toptype=DemoScene.TopperType.Pause;
			// The shorter Normal list is moved down 32 units.
			if(type==Type.Normal)
				menupos.Y+=32;

			Init(strings.ToArray());
			// These three settings hold while the menu is open; YoureDone restores them.
			Input.Vibration=false;
			DemoScene.demopause=true;
			DemoScene.player=player;
		}

		public override GameScene.Result Update()
		{
			switch(UpdateMenu())
			{
			case MenuBase.MenuOut.Selected:
				if(selected==backgame)
				{
					action=Action.Resume;
					// Back to the game closes the menu at once, with no confirmation.
					return new GameScene.Result(GameScene.Result.Value.Quit);
				}
				else if(selected==restart)
				{
					action=Action.Restart;
					// The action is set before asking, so the choice is on record when the
					// confirmation returns.
					return new GameScene.Result(new SureQuitMenu(TextMan.GetString("SUREMENU_RESTART"),TextMan.GetString("PAUSEMENU_RESTARTLEVEL")));
				}
				else if(selected==helpopts)
				{
					return new GameScene.Result(new HelpOptions());
				}
				else if(selected==leaderboards)
				{
					return new GameScene.Result(new LeaderboardMenu(LeaderboardMenu.Type.Totals,0));
				}
				else if(selected==giveup)
				{
					action=Action.Quit;
					return new GameScene.Result(new SureQuitMenu(TextMan.GetString("SUREMENU_QUIT"),TextMan.GetString("PAUSEMENU_GIVEUP")));
				}
				else if(selected==backmenu)
				{
					action=Action.MainMenu;
					return new GameScene.Result(new SureQuitMenu(TextMan.GetString("SUREMENU_QUIT"),TextMan.GetString("PAUSEMENU_BACKMENU")));
				}
				break;
			// Cancelling the pause menu counts as resuming.
			case MenuBase.MenuOut.Back:
				action=Action.Resume;
				return new GameScene.Result(GameScene.Result.Value.Quit);
			}
			return (base.Update());
		}

		public override void DrawOver()
		{
			base.DrawOver();

			// Prompts show A on the left and B on the right, at the same height.
			DrawNewButton(DemoScene.ButtonFlags.ABut,new Vector2(-200,260),false,DemoScene.BannerType.Normal);
			DrawNewButton(DemoScene.ButtonFlags.BBut,new Vector2( 200,260),true,DemoScene.BannerType.Normal);
		}

		public override void YoureDone()
		{
			Input.Vibration=true;
			DemoScene.demopause=false;
			DemoScene.player=0;
		}
	}

	class SureQuitMenu : MenuBase
	{
		public SureQuitMenu(string str,string topstring)
		{
			string[] strings={TextMan.GetString("SUREMENU_YES"),TextMan.GetString("SUREMENU_NO")};

			title=str;
			toptype=DemoScene.TopperType.Exit;
			this.topstring=topstring;
			Init(strings);
			// The cursor starts on No, so an immediate select does not confirm.
			selected=1;
		}

		public override GameScene.Result Update()
		{
			switch(UpdateMenu())
			{
			// Cancelling and choosing No both return Back; only Yes returns Quit.
			case MenuBase.MenuOut.Back:
				return new GameScene.Result(GameScene.Result.Value.Back);
			case MenuBase.MenuOut.Selected:
				{
					if(selected==0)
						return new GameScene.Result(GameScene.Result.Value.Quit);
					else if(selected==1)
						return new GameScene.Result(GameScene.Result.Value.Back);
				}
				break;
			}
			return (base.Update());
		}

		public override void DrawOver()
		{
			base.DrawOver();

			DrawNewButton(DemoScene.ButtonFlags.ABut,new Vector2(-180,260),false,DemoScene.BannerType.Normal);
			DrawNewButton(DemoScene.ButtonFlags.BBut,new Vector2( 180,260),true,DemoScene.BannerType.Normal);
		}
	}

	class HelpOptions : MenuBase
	{
		public HelpOptions()
		{
			toptype=DemoScene.TopperType.Help;
			string[] strings={
				TextMan.GetString("HELPOPTMENU_HELP"),
				TextMan.GetString("HELPOPTMENU_SETTINGS"),
				TextMan.GetString("HELPOPTMENU_CONTROLS"),
				TextMan.GetString("HELPOPTMENU_CREDITS"),
			};
			Init(strings);
		}

		/// <summary>
		/// Each item opens its own menu; Back leaves this one.
		/// </summary>
		public override GameScene.Result Update()
		{
			switch(UpdateMenu())
			{
			case MenuBase.MenuOut.Selected:
				if(selected==0)
				{
					return new GameScene.Result(new HelpMenu());
				}
				else if(selected==1)
				{
					return new GameScene.Result(new SettingsMenu());
				}
				else if(selected==2)
				{
					return new GameScene.Result(new ControllerMenu());
				}
				else if(selected==3)
				{
					return new GameScene.Result(new Credits(false));
				}
				break;
			case MenuBase.MenuOut.Back:
				return new GameScene.Result(GameScene.Result.Value.Back);
			}
			return (base.Update());
		}

		public override void DrawOver()
		{
			base.DrawOver();

			// These prompts sit 60 units higher than in the other two menus.
			DrawNewButton(DemoScene.ButtonFlags.ABut,new Vector2(-180,200),false,DemoScene.BannerType.Normal);
			DrawNewButton(DemoScene.ButtonFlags.BBut,new Vector2( 180,200),true,DemoScene.BannerType.Normal);
		}
	}
}
