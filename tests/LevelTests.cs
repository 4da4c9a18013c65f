/*
 * Checks choosing and loading levels through the game's own LevelsManager and shipped level
 * content, not maps from TestGame.Map. It covers the level-select screen, the trial limit set by
 * Guide.IsTrialMode, and the shape of the shipped levels. Guide.IsTrialMode is static and shared
 * by every test, so the test that changes it sets it back.
 */
using System.Collections.Generic;
using Lode_Runner;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace LodeRunner.Tests
{
    public class LevelTests
    {
        [Fact]
        public void LevelSelectOpensTheGameAtTheChosenLevel()
        {
            TestGame.Run(game =>
            {
                // With LevelsUnlocked at 2, the button at index 2 opens level 2, while the one at
                // index 3 leaves the select screen showing.
                TestGame.Get<Settings>(game, "settings").LevelsUnlocked = 2;
                TestGame.Tap(game, TestGame.Get<Dictionary<string, Control>>(TestGame.Screens(game).CurrentScreen, "buttons")["Play"]);
                List<Button> levelButtons = TestGame.Get<List<Button>>(TestGame.Screens(game).CurrentScreen, "Buttons");

                // A level not yet unlocked does not open.
                TestGame.Tap(game, levelButtons[3]);
                Assert.IsType<SelectLevelScreen>(TestGame.Screens(game).CurrentScreen);

                TestGame.Tap(game, levelButtons[2]);
                GameScreen screen = Assert.IsType<GameScreen>(TestGame.Screens(game).CurrentScreen);
                // Game1 holds its LevelsManager in a field named Levels, whereas the game screen's
                // own is named levels.
                Assert.Equal(2, TestGame.Get<LevelsManager>(game, "Levels").LevelNumber);
                Assert.Equal(3, screen.lives);
                Assert.Equal(0, screen.score);
                // Four chests and two bandits come from shipped level 2, and a new game starts
                // with three lives and no score.
                Assert.Equal(4, screen.gold.Count);
                Assert.Equal(2, screen.gangsters.Count);
            });
        }

        [Fact]
        public void TrialLimitRefusesLevelSixWithThePurchasePrompt()
        {
            TestGame.Run(game =>
            {
                LevelsManager levels = TestGame.Get<LevelsManager>(game, "Levels");
                int[] map = null;
                // In trial mode, level 5 loads and level 6 is refused.
                levels.SetCurrentLevel(5);
                Assert.True(levels.TryLoadLevel(ref map));
                levels.SetCurrentLevel(6);
                Assert.False(levels.TryLoadLevel(ref map));

                // Asking the game screen to open level 6 leaves the main menu current.
                TestGame.Screens(game).SendData(6);
                TestGame.Screens(game).SetCurrentScreen("GameScreen");
                Assert.IsType<MainMenuScreen>(TestGame.Screens(game).CurrentScreen);

                // Bought, the game still has no level 6 to load.
                Guide.IsTrialMode = false;
                // The finally block restores trial mode even when the assertion fails, since later
                // tests share the same process.
                try
                {
                    Assert.False(levels.TryLoadLevel(ref map));
                }
                finally
                {
                    Guide.IsTrialMode = true;
                }
            });
        }

        [Fact]
        public void ShippedLevelsHaveAHeroGoldAndAnExitToTheTop()
        {
            TestGame.Run(game =>
            {
                LevelsManager levels = TestGame.Get<LevelsManager>(game, "Levels");
                // Each of levels 0 to 5 must have 32 * 15 = 480 cells, exactly one hero, at least
                // one chest and an exit ladder in row 0, cells 0 to 31.
                for (int level = 0; level <= 5; level++)
                {
                    int[] map = null;
                    levels.SetCurrentLevel(level);
                    Assert.True(levels.TryLoadLevel(ref map));
                    Assert.Equal(32 * 15, map.Length);
                    Assert.Single(map, cell => cell == (int)ElementsType.Hero);
                    Assert.Contains(map, cell => cell == (int)ElementsType.Gold);
                    Assert.Contains((int)ElementsType.WinLadder, map[0..32]);
                }
            });
        }
    }
}
