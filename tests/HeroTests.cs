/*
 * Checks how the hero moves on small maps drawn with TestGame.Map: running, climbing, hanging,
 * falling, taking chests and finishing a level. Each test holds one move for a number of 20 ms
 * frames through TestGame.Hold. Twelve frames of running carry the hero one 48-pixel cell, and the
 * frame counts below build on that. Positions are the pixel X and Y of hero.WorldRect, so column c
 * is at c * 48.
 */
using Lode_Runner;
using Xunit;

namespace LodeRunner.Tests
{
    public class HeroTests
    {
        [Fact]
        public void HeroRunsAlongTheFloorUntilBrickOrBeton()
        {
            TestGame.Run(game =>
            {
                // The hero starts at column 3, between a brick at column 0 and beton at column 6.
                // Forty frames are more than two cells of running, yet he stops at column 5, and
                // 60 frames left stop him at column 1.
                GameScreen screen = TestGame.Start(game, TestGame.Map("$", "#..P..@", "#######"));
                TestGame.Hold(screen, PlayerAction.Right, 40);
                Assert.Equal(5 * 48, screen.hero.WorldRect.X);
                TestGame.Hold(screen, PlayerAction.Left, 60);
                Assert.Equal(1 * 48, screen.hero.WorldRect.X);
                Assert.Equal(48, screen.hero.WorldRect.Y);
            });
        }

        [Fact]
        public void HeroClimbsOnlyOnALadderAndStepsOffItsTop()
        {
            TestGame.Run(game =>
            {
                // A ladder stands in column 1 on rows 2 and 3, with the hero at column 4 on row 3,
                // so pressing Up away from it leaves him on row 3.
                GameScreen screen = TestGame.Start(game, TestGame.Map("$", "", ".H", ".H..P", "#####"));
                TestGame.Hold(screen, PlayerAction.Up, 15);
                Assert.Equal(3 * 48, screen.hero.WorldRect.Y);

                // Thirty-six frames left take him three cells, onto the ladder; he then climbs
                // past its top cell on row 2 to stand on row 1.
                TestGame.Hold(screen, PlayerAction.Left, 36);
                TestGame.Hold(screen, PlayerAction.Up, 60);
                Assert.Equal(48, screen.hero.WorldRect.X);
                Assert.Equal(1 * 48, screen.hero.WorldRect.Y);

                // On top of the ladder he stands, and can go down again.
                TestGame.Hold(screen, PlayerAction.Nothing, 20);
                Assert.Equal(1 * 48, screen.hero.WorldRect.Y);
                TestGame.Hold(screen, PlayerAction.Down, 60);
                Assert.Equal(3 * 48, screen.hero.WorldRect.Y);
            });
        }

        [Fact]
        public void HeroHangsOnARopeAndDropsFromIt()
        {
            TestGame.Run(game =>
            {
                // A rope runs along row 2 from column 1 to 4, and the only brick below is at
                // column 0; 24 frames right carry the hero two cells along the rope, and he stays
                // on row 2.
                GameScreen screen = TestGame.Start(game, TestGame.Map("$", "", "P----", "#"));
                TestGame.Hold(screen, PlayerAction.Right, 24);
                Assert.Equal(2 * 48, screen.hero.WorldRect.X);
                Assert.Equal(2 * 48, screen.hero.WorldRect.Y);

                // One frame of Down lets go of the rope; with nothing under column 2 he falls to
                // row 14 (Y 672), the last row of the 15-row map.
                TestGame.Hold(screen, PlayerAction.Down, 1);
                TestGame.Hold(screen, PlayerAction.Nothing, 150);
                Assert.Equal(14 * 48, screen.hero.WorldRect.Y);
            });
        }

        [Fact]
        public void HeroFallsThroughAFalseBrickUntilHeLands()
        {
            TestGame.Run(game =>
            {
                // Column 1 of row 2 is a false brick over two empty rows, with bricks on row 5;
                // the hero steps onto it and comes to rest on row 4, Y 192.
                GameScreen screen = TestGame.Start(game, TestGame.Map("$", "P.", "#X", "", "", "##"));
                TestGame.Hold(screen, PlayerAction.Right, 12);
                TestGame.Hold(screen, PlayerAction.Nothing, 60);
                Assert.Equal(48, screen.hero.WorldRect.X);
                Assert.Equal(4 * 48, screen.hero.WorldRect.Y);
            });
        }

        [Fact]
        public void TakingEveryChestScoresAndShowsTheExitLadder()
        {
            TestGame.Run(game =>
            {
                // The exit ladder at column 0, rows 0 to 2, stays hidden as WinLadder while either
                // chest, at column 2 or 4, is left; each chest adds 250.
                GameScreen screen = TestGame.Start(game, TestGame.Map("S", "S", "SP$.$", "#####"));
                TestGame.Hold(screen, PlayerAction.Right, 12);
                Assert.Equal(250, screen.score);
                Assert.Single(screen.gold);
                Assert.Equal(ElementsType.WinLadder, screen.cells[0].Type);

                TestGame.Hold(screen, PlayerAction.Right, 24);
                Assert.Equal(500, screen.score);
                Assert.Empty(screen.gold);
                // Once gold is empty the S cells have become plain Ladder cells, checked on rows 0
                // and 2.
                Assert.Equal(ElementsType.Ladder, screen.cells[0].Type);
                Assert.Equal(ElementsType.Ladder, screen.cells[2 * 32].Type);
            });
        }

        [Fact]
        public void ReachingTheTopWithNoGoldLeftFinishesTheLevel()
        {
            TestGame.Run(game =>
            {
                // Two levels: level 0 has a chest and an exit ladder, and level 1 has the hero at
                // column 3 with a chest beside him.
                GameScreen screen = TestGame.Start(game, TestGame.Map("S", "S", "SP$", "###"), TestGame.Map("...P$", "#####"));
                TestGame.Hold(screen, PlayerAction.Right, 12);
                TestGame.Hold(screen, PlayerAction.Left, 24);
                // These moves take the chest, go back to the ladder at column 0 and climb past row
                // 0, ending level 0 with 1500 points on top of the chest's 250.
                TestGame.Hold(screen, PlayerAction.Up, 40);

                Assert.Equal(250 + 1500, screen.score);
                Assert.Equal(1, TestGame.Get<LevelsManager>(screen, "levels").LevelNumber);
                Assert.Equal(3 * 48, screen.hero.WorldRect.X);
                // LevelsUnlocked is read from storage, so finishing the level saved it.
                Assert.Equal(1, new Settings().LevelsUnlocked);

                // After the last level the game ends on the main menu, with the best score.
                TestGame.Hold(screen, PlayerAction.Right, 12);
                Assert.IsType<MainMenuScreen>(TestGame.Screens(game).CurrentScreen);
                // 3500 is twice 250 + 1500: the last level's chest brings the same 250 and 1500
                // again, and the total is saved as the best score.
                Assert.Equal(3500, new Settings().HighScore);
            });
        }
    }
}
