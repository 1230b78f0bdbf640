/*
 * Drives SceneManager from TitleScreen through loading to MainMenu as start-up does, then checks
 * the trial menu. The checks cover its entries, the greyed unlock entry, the highlight skipping
 * that entry, and Return opening UpsellScreen, which quits once its countdown ends. Index 0 of the
 * stack is the top scene.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Shuggy.Tests
{
    [Collection("Game")]
    public class StartTests
    {
        /// <summary>
        /// Runs out a scene wipe, during which input is dropped.
        /// </summary>
        static void Settle(SceneManager manager)
        {
            // The 36 updates cover the wipe, since taps made during it would be lost.
            for (int i = 0; i < 36; i++)
            {
                manager.Update();
            }
        }

        /// <summary>
        /// Starts the scenes as Game1.StartTitleScreen does; the title goes on by itself through
        /// loading to the main menu.
        /// </summary>
        static SceneManager StartToMainMenu()
        {
            SceneManager manager = new SceneManager(new TitleScreen(), false);
            // Runs at most 100 updates, stopping once MainMenu is on top.
            for (int i = 0; i < 100 && !(SceneTests.Stack(manager)[0] is MainMenu); i++)
            {
                manager.Update();
            }
            Settle(manager);
            return manager;
        }

        [Fact]
        public void StartUpReachesMainMenuWithTrialOptions()
        {
            SceneManager manager = StartToMainMenu();
            GameScene[] scenes = SceneTests.Stack(manager);
            Assert.IsType<MainMenu>(scenes[0]);
            Assert.IsType<TitleScreen>(scenes[1]);
            // Only the title stays beneath the menu, and loading has also stored both level lists.
            Assert.Equal(2, scenes.Length);
            Assert.NotNull(Level_QuestMap.LevelList);
            Assert.NotNull(Level_CoOpMap.LevelList);

            object[] options = GameFixture.Field<Array>(scenes[0], "options").Cast<object>().ToArray();
            string[] labels = { "LOBBY_PLAY_GAME", "LOCALMENU_COOP", "MAINMENU_HELPOPTS", "MAINMENU_UNLOCK", "MAINMENU_OTHERGAMES", "MAINMENU_RETURN" };
            // Each option's text is compared with its label key looked up through TextMan.
            Assert.Equal(labels.Select(TextMan.GetString), options.Select(o => GameFixture.Field<string>(o, "text")));
            Assert.Equal("GreyCantSelect", GameFixture.Field<object>(options[3], "type").ToString());

            // The highlight steps over the greyed unlock entry.
            for (int i = 0; i < 3; i++)
            {
                // Three Down taps end on index 4 because the greyed entry at 3 is passed over.
                GameFixture.Tap(Keys.Down, () => manager.Update());
            }
            Assert.Equal(4, GameFixture.Field<int>(scenes[0], "selected"));
        }

        [Fact]
        public void ReturnInTrialQuitsAfterUpsellCountdown()
        {
            SceneManager manager = StartToMainMenu();
            // Up then Enter picks Return, the last entry, which opens the upsell screen.
            GameFixture.Tap(Keys.Up, () => manager.Update());
            GameFixture.Tap(Keys.Enter, () => manager.Update());
            Assert.IsType<UpsellScreen>(SceneTests.Stack(manager)[0]);

            // Enter is refused until the 450-update countdown has run out.
            Settle(manager);
            GameFixture.Tap(Keys.Enter, () => manager.Update());
            Assert.IsType<UpsellScreen>(SceneTests.Stack(manager)[0]);
            for (int i = 0; i < 450; i++)
            {
                manager.Update();
            }
            // Here Enter is held and input is read by hand instead of through Tap. This lets the
            // test check the one update that acts on it: that update returns false and leaves the
            // scene stack empty.
            GameFixture.Hold(Keys.Enter);
            Input.Update();
            Assert.False(manager.Update());
            GameFixture.Hold();
            Assert.Empty(SceneTests.Stack(manager));
        }
    }
}
