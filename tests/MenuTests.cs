/*
 * Checks the main menu: each button opens its screen and Back returns to the same menu object, the
 * exit confirmation works, and the best-score label is kept up to date. Buttons are found in each
 * screen's buttons dictionary and pressed with TestGame.Tap at the control's centre. Values set on
 * the in-memory Settings are checked against storage by building a new Settings.
 */
using System.Collections.Generic;
using Lode_Runner;
using Microsoft.Xna.Framework;
using Xunit;

namespace LodeRunner.Tests
{
    public class MenuTests
    {
        /// <summary>
        /// The point tapped to go back from each screen the menu opens.
        /// </summary>
        private static readonly Point Back = new Point(1460, 48);

        private static Dictionary<string, Control> Buttons(IScreen screen)
        {
            return TestGame.Get<Dictionary<string, Control>>(screen, "buttons");
        }

        private static string BestScore(Game1 game)
        {
            return TestGame.Get<Label>(TestGame.Screens(game).CurrentScreen, "bestScore").Value;
        }

        [Fact]
        public void MainMenuOpensEachScreenAndBackReturns()
        {
            TestGame.Run(game =>
            {
                IScreen menu = TestGame.Screens(game).CurrentScreen;
                Assert.IsType<MainMenuScreen>(menu);
                // Run clears storage first, so the best score starts at zero, shown in eight
                // digits.
                Assert.Equal("Best score: 00000000", BestScore(game));

                Dictionary<string, System.Type> opens = new Dictionary<string, System.Type> { { "Play", typeof(SelectLevelScreen) },
                    { "Settings", typeof(SettingsScreen) }, { "Help", typeof(HelpScreen) }, { "About", typeof(AboutScreen) } };
                foreach (KeyValuePair<string, System.Type> pair in opens)
                {
                    TestGame.Tap(game, Buttons(menu)[pair.Key]);
                    Assert.IsType(pair.Value, TestGame.Screens(game).CurrentScreen);
                    TestGame.Tap(game, Back);
                    // Back returns the very same menu object, not a new one.
                    Assert.Same(menu, TestGame.Screens(game).CurrentScreen);
                }

                TestGame.Tap(game, Buttons(menu)["Exit"]);
                Assert.IsType<ExitConfirmationScreen>(TestGame.Screens(game).CurrentScreen);
                TestGame.Tap(game, Buttons(TestGame.Screens(game).CurrentScreen)["No"]);
                Assert.Same(menu, TestGame.Screens(game).CurrentScreen);
                // No leaves ExitGame false; the next test shows Yes setting it.
                Assert.False(TestGame.Screens(game).ExitGame);
            });
        }

        [Fact]
        public void ExitThenYesSavesTheSettingsAndCloses()
        {
            TestGame.Run(game =>
            {
                // Only the in-memory settings hold 777, so reading 777 from a new Settings after
                // Yes shows that Yes saved them.
                TestGame.Get<Settings>(game, "settings").HighScore = 777;
                TestGame.Tap(game, Buttons(TestGame.Screens(game).CurrentScreen)["Exit"]);
                TestGame.Tap(game, Buttons(TestGame.Screens(game).CurrentScreen)["Yes"]);

                Assert.True(TestGame.Screens(game).ExitGame);
                Assert.Equal(777, new Settings().HighScore);
            });
        }

        [Fact]
        public void MenuShowsTheBestScoreAgainWhenItComesBack()
        {
            TestGame.Run(game =>
            {
                Settings settings = TestGame.Get<Settings>(game, "settings");
                settings.HighScore = 5000;
                settings.LevelsUnlocked = 4;
                IScreen menu = TestGame.Screens(game).CurrentScreen;

                TestGame.Tap(game, Buttons(menu)["Settings"]);
                TestGame.Tap(game, Back);
                // Coming back from Settings, the menu shows the best score set while it was open.
                Assert.Equal("Best score: 00005000", BestScore(game));

                // The settings screen's reset, applied on the way back.
                TestGame.Tap(game, Buttons(menu)["Settings"]);
                TestGame.Tap(game, TestGame.Get<CheckBox>(TestGame.Screens(game).CurrentScreen, "reset"));
                TestGame.Tap(game, Back);
                // Both the label and the stored LevelsUnlocked, set to 4 above, are back to zero.
                Assert.Equal("Best score: 00000000", BestScore(game));
                Assert.Equal(0, new Settings().LevelsUnlocked);
            });
        }
    }
}
