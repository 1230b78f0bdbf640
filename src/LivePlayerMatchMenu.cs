/*
 * Shows a menu of four Xbox LIVE match options: quick match, custom match, create match and create
 * private match. When an option is picked, it first checks that the first player is signed in to
 * LIVE. It then sets the shared MultiplayerService match type, start trigger and back-step count,
 * and returns a scene result that opens the next menu. Otherwise it handles Back, the X-button
 * tutorial and the base update.
 */
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;

namespace Shuggy
{
    class LivePlayerMatchMenu : MenuBase
    {
        public LivePlayerMatchMenu() : base()
        {
            // The order of these strings sets the indices that Update compares against selected.
            string[] list = { TextMan.GetString("QUICK_MATCH"), TextMan.GetString("CUSTOM_MATCH"), TextMan.GetString("CREATE_MATCH"), TextMan.GetString("CREATE_PRIVATE_MATCH") };
            Init(list);

            xstr = TextMan.GetString("INSTRUCTIONS");
        }

        public override GameScene.Result Update()
        {
            MenuOut menuOut = UpdateMenu();
            // While paused, the method returns early, so neither the tutorial check nor the base
            // update runs this frame.
            if (menuOut == MenuOut.Pause)
                return null;
            if (menuOut == MenuOut.Selected)
            {
                // If no gamer is signed in to LIVE, any selection opens a NotConnected error menu
                // instead of a match menu.
                SignedInGamer inCheck = ProfileSignInCheck.GetMySignedInToLiveGamer(ProfileSignInCheck.XBLAGamer1, false);
                if (inCheck == null)
                    return new GameScene.Result(new NetworkErrorMenu(MultiplayerService.MP_NetworkError.NotConnected), GameScene.Result.Transition.None, true);

                if (selected == 0)
                {
                    MultiplayerService.XBLAMatchType = MultiplayerService.MP_MatchType.Quick;
                    // Quick and custom matches set quickMatchStartTrigger, while both create
                    // options set createMatchStartTrigger.
                    MultiplayerService.quickMatchStartTrigger = true;
                    MultiplayerService.howFarBackToMatchMenu = 0;
                    return new GameScene.Result(new LiveQuickMatchSearchMenu(), GameScene.Result.Transition.None, true);
                }
                else if (selected == 1)
                {
                    MultiplayerService.XBLAMatchType = MultiplayerService.MP_MatchType.Custom;
                    MultiplayerService.quickMatchStartTrigger = true;
                    // Custom is the only option that records 1 here; the other three record 0.
                    MultiplayerService.howFarBackToMatchMenu = 1;
                    return new GameScene.Result(new LiveCustomMatchMenu(), GameScene.Result.Transition.None, true);
                }
                else if (selected == 2)
                {
                    MultiplayerService.XBLAMatchType = MultiplayerService.MP_MatchType.Create;
                    MultiplayerService.createMatchStartTrigger = true;
                    MultiplayerService.howFarBackToMatchMenu = 0;
                    return new GameScene.Result(new LiveCreateMatchMenu(), GameScene.Result.Transition.None, true);
                }
                else if (selected == 3)
                {
                    MultiplayerService.XBLAMatchType = MultiplayerService.MP_MatchType.CreatePrivate;
                    MultiplayerService.createMatchStartTrigger = true;
                    MultiplayerService.howFarBackToMatchMenu = 0;
                    // Private creation opens the same LiveCreateMatchMenu as option 2, so only the
                    // match type set above tells them apart.
                    return new GameScene.Result(new LiveCreateMatchMenu(), GameScene.Result.Transition.None, true);
                }


            }
            else if (menuOut == MenuOut.Back)
                return new GameScene.Result(GameScene.Result.Value.Back, GameScene.Result.Transition.None);

            // This check is reached only when no earlier branch returned, so a selection or Back
            // this frame skips the tutorial.
            if (Input.GameKeyUp(DemoScene.player, Input.GameKey.XButton, true))
            {
                LaunchTutorial(SaveGame.Tutorial.HeadToHead, true, false);
            }

            return base.Update();
        }

        public override void DrawOver()
        {
            // The base drawing runs first so the button prompts are drawn on top of it.
            base.DrawOver();

            DrawNewButton(DemoScene.ButtonFlags.ABut, new Vector2(-200, 150), false, DemoScene.BannerType.Normal);
            DrawNewButton(DemoScene.ButtonFlags.BBut, new Vector2(200, 150), true, DemoScene.BannerType.Normal);
            DrawNewButton(DemoScene.ButtonFlags.XBut, new Vector2(0, 210), true, DemoScene.BannerType.Large);
        }
    }
}
