using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Shuggy
{
    /// <summary>
    /// Reports a network error; Continue shuts the multiplayer service down and goes back.
    /// </summary>
    class NetworkErrorMenu : DemoScene
    {
        /// <summary>
        /// Text label per MultiplayerService.MP_NetworkError, in enum order.
        /// </summary>
        static string[] labels = { "NETWORK_ERROR_LOST_CONNECTION", "NETWORK_ERROR_CABLE", "NETWORK_ERROR_PLAYER_LEFT",
            "NETWORK_ERROR_NOT_CONNECTED", "NETWORK_ERROR_PERMISSIONS", "NETWORK_ERROR_COULDNT_CONNECT",
            "NETWORK_ERROR_PLAYER_LEFT", "NETWORK_ERROR_NO_SHOW", "NETWORK_ERROR_LOST_CONNECTION" };

        TextBox message;
        protected GameScene.Result.Value onexit = GameScene.Result.Value.Back;
        protected bool shutdown = true;

        public NetworkErrorMenu(MultiplayerService.MP_NetworkError error)
            : this(labels[(int)error])
        {
        }

        protected NetworkErrorMenu(string label)
        {
            message = new TextBox(Global.CentreScreen(), TextMan.GetString(label), Color.Black, 1f);
            astr = TextMan.GetString("CONTINUE");
        }

        public override void DrawOver()
        {
            batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            message.Draw(batch);
            batch.End();

            DrawNewButton(ButtonFlags.ABut, new Vector2(0f, 100f), true, DemoScene.BannerType.Normal);
        }

        public override GameScene.Result Update()
        {
            if (Input.GameKeyUp(0, Input.GameKey.MenuSelect, true))
            {
                if (shutdown)
                    MultiplayerService.Shutdown();
                return new GameScene.Result(onexit, GameScene.Result.Transition.None);
            }
            return base.Update();
        }
    }

    /// <summary>
    /// Reports that the leaderboards can't be reached; Continue returns onexit (Back, or Quit to
    /// close the pause menu a level board was opened from).
    /// </summary>
    class LeaderboardErrorMenu : NetworkErrorMenu
    {
        public LeaderboardErrorMenu(GameScene.Result.Value onexit, bool ethernetDisconnect)
            : base(ethernetDisconnect ? "NETWORK_ERROR_CABLE" : "STATS_ERROR_2")
        {
            this.onexit = onexit;
            shutdown = false;
        }
    }
}
