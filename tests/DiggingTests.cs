/*
 * Checks digging: a dug brick opens a hole that stays open and then fills, some cells refuse to
 * break, and a hero shut in a closing hole loses a life or the game. Maps come from TestGame.Map,
 * and cells are read as screen.cells[row * 32 + column]. A dig move is held for one frame through
 * TestGame.Hold, and later frame counts stand for time at 20 ms each.
 */
using Lode_Runner;
using Xunit;

namespace LodeRunner.Tests
{
    public class DiggingTests
    {
        [Fact]
        public void DugBrickOpensAHoleThatClosesAgain()
        {
            TestGame.Run(game =>
            {
                GameScreen screen = TestGame.Start(game, TestGame.Map("$", "", "..P..", "#####"));
                // Index 3 * 32 + 3 is the floor brick one column right of the hero, who stands at
                // row 2, column 2.
                GameElement brick = screen.cells[3 * 32 + 3];
                TestGame.Hold(screen, PlayerAction.DigRight, 1);
                Assert.Equal(1, brick.State1);

                // State1 is 1 right after the dig and 2 after 20 more frames. It is still 2 after
                // 251 frames in all and back to 0 by 311, so the hole fills somewhere in the last
                // 60 frames.
                TestGame.Hold(screen, PlayerAction.Nothing, 20);
                Assert.Equal(2, brick.State1);
                TestGame.Hold(screen, PlayerAction.Nothing, 230);
                Assert.Equal(2, brick.State1);
                TestGame.Hold(screen, PlayerAction.Nothing, 60);
                Assert.Equal(0, brick.State1);
            });
        }

        [Fact]
        public void BetonFalseBricksAndBricksUnderALadderDoNotBreak()
        {
            TestGame.Run(game =>
            {
                // Under the hero's neighbours on row 1, the left cell is beton and the right one a
                // false brick; neither dig changes them.
                GameScreen screen = TestGame.Start(game, TestGame.Map("$", ".P.", "@#X"));
                TestGame.Hold(screen, PlayerAction.DigLeft, 1);
                TestGame.Hold(screen, PlayerAction.DigRight, 1);
                Assert.Equal(ElementsType.Beton, screen.cells[2 * 32].Type);
                Assert.Equal(0, screen.cells[2 * 32 + 2].State1);

                // On a fresh map, the brick left of the hero lies under a ladder and the one to
                // his right under a brick, and both stay whole.
                screen = TestGame.Start(game, TestGame.Map("$", "-HP#", "####"));
                TestGame.Hold(screen, PlayerAction.DigLeft, 1);
                TestGame.Hold(screen, PlayerAction.DigRight, 1);
                Assert.Equal(0, screen.cells[2 * 32 + 1].State1);
                Assert.Equal(0, screen.cells[2 * 32 + 3].State1);
            });
        }

        [Fact]
        public void AnImmuredHeroLosesALifeAndTheLevelStartsAgain()
        {
            TestGame.Run(game =>
            {
                // The chest at column 2 sits right above the brick that DigRight opens.
                GameScreen screen = TestGame.Start(game, TestGame.Map("$", ".P$.", "####", "####"));
                TestGame.Hold(screen, PlayerAction.DigRight, 1);
                TestGame.Hold(screen, PlayerAction.Nothing, 20);
                // The hole is open after 20 frames, so walking right the hero takes the chest for
                // 250 points and drops into it on row 2.
                TestGame.Hold(screen, PlayerAction.Right, 24);
                Assert.Equal(250, screen.score);
                Assert.Equal(2 * 48, screen.hero.WorldRect.Y);

                // As the hole fills he loses a life but keeps the 250 points. He returns to his
                // start (48, 48), and both chests lie on the level again, including the one he
                // took.
                TestGame.Hold(screen, PlayerAction.Nothing, 300);
                Assert.Equal(2, screen.lives);
                Assert.Equal(250, screen.score);
                Assert.Equal(48, screen.hero.WorldRect.X);
                Assert.Equal(48, screen.hero.WorldRect.Y);
                Assert.Equal(2, screen.gold.Count);
            });
        }

        [Fact]
        public void LosingTheLastLifeEndsTheGameAndKeepsTheBestScore()
        {
            TestGame.Run(game =>
            {
                // This is the game's in-memory Settings; the new Settings() further down reads
                // what was saved to storage.
                Settings settings = TestGame.Get<Settings>(game, "settings");
                int[] trap = TestGame.Map("$", ".P.", "###", "###");
                // With a best of 5000, the 9000 of this game is saved as the new best; with 9999
                // the best stays 9999, which the menu label shows padded to eight digits.
                foreach (int best in new[] { 5000, 9999 })
                {
                    settings.HighScore = best;
                    GameScreen screen = TestGame.Start(game, trap);
                    // With one life left, the trap ends the game instead of restarting the level,
                    // and Hold stops early once the main menu replaces the game screen.
                    screen.lives = 1;
                    screen.score = 9000;
                    TestGame.Hold(screen, PlayerAction.DigRight, 1);
                    TestGame.Hold(screen, PlayerAction.Nothing, 20);
                    TestGame.Hold(screen, PlayerAction.Right, 24);
                    TestGame.Hold(screen, PlayerAction.Nothing, 300);

                    Assert.IsType<MainMenuScreen>(TestGame.Screens(game).CurrentScreen);
                    Assert.Equal(System.Math.Max(best, 9000), new Settings().HighScore);
                }
                Assert.Equal("Best score: 00009999", TestGame.Get<Label>(TestGame.Screens(game).CurrentScreen, "bestScore").Value);
            });
        }
    }
}
