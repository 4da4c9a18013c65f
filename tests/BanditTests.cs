/*
 * Checks how the bandits behave on small levels drawn with TestGame.Map, where a cell is 48 pixels
 * wide and cell index is row * 32 + column. Each test opens the game screen on its map with
 * TestGame.Start and feeds held moves through TestGame.Hold at 20 ms a frame. It then reads
 * GameScreen's public gangsters, gold, carried, cells, lives and score. The first test shows a
 * bandit standing still until the hero moves, so most tests call Stir before waiting on the
 * bandits.
 */
using Lode_Runner;
using Xunit;

namespace LodeRunner.Tests
{
    public class BanditTests
    {
        // The hero takes a step and comes back: the bandits start.
        private static void Stir(GameScreen screen)
        {
            TestGame.Hold(screen, PlayerAction.Right, 1);
            TestGame.Hold(screen, PlayerAction.Left, 1);
        }

        [Fact]
        public void BanditWaitsForTheHeroThenRunsToHimAndCatchesHim()
        {
            TestGame.Run(game =>
            {
                GameScreen screen = TestGame.Start(game, TestGame.Map("$", "P.......E", "#########"));
                TestGame.Hold(screen, PlayerAction.Nothing, 100);
                // The bandit starts at column 8, 8 * 48 = 384 pixels, and is still there after 100
                // frames in which the hero did not move.
                Assert.Equal(8 * 48, screen.gangsters[0].WorldRect.X);

                Stir(screen);
                TestGame.Hold(screen, PlayerAction.Nothing, 50);
                // Below 6 * 48 = 288 means that within 50 frames he has covered more than two
                // cells toward the hero at column 0.
                Assert.True(screen.gangsters[0].WorldRect.X < 6 * 48);
                TestGame.Hold(screen, PlayerAction.Nothing, 100);
                // Caught: three lives become two, and the bandit is found back at 384, his
                // starting cell, so the level began again.
                Assert.Equal(2, screen.lives);
                Assert.Equal(8 * 48, screen.gangsters[0].WorldRect.X);
            });
        }

        [Fact]
        public void BanditTakesTheLadderTowardsTheHerosRow()
        {
            TestGame.Run(game =>
            {
                // The hero is on row 1 and the bandit on row 3 at column 7; the only way up is the
                // ladder in column 5, through rows 2 and 3.
                GameScreen screen = TestGame.Start(game, TestGame.Map("$", "P......", "#####H#", ".....H.E", "########"));
                Stir(screen);
                // The smallest Y seen starts at the bandit's own row, 3 * 48 = 144, so a bandit
                // that never climbed would leave it there.
                int highest = 3 * 48;
                for (int i = 0; i < 100; i++)
                {
                    TestGame.Hold(screen, PlayerAction.Nothing, 1);
                    highest = System.Math.Min(highest, screen.gangsters[0].WorldRect.Y);
                }
                Assert.Equal(48, highest);
            });
        }

        [Fact]
        public void BanditInAHoleIsStuckUntilHeClimbsOutAndTheHeroRunsOverHim()
        {
            TestGame.Run(game =>
            {
                // DigRight from column 0 opens the brick at row 2, column 1, which the bandit must
                // cross walking left from column 4.
                GameScreen screen = TestGame.Start(game, TestGame.Map("$", "P...E", "#####", "#####"));
                Stir(screen);
                TestGame.Hold(screen, PlayerAction.DigRight, 1);
                TestGame.Hold(screen, PlayerAction.Nothing, 80);
                GameElement gangster = screen.gangsters[0];
                // Y 2 * 48 puts him in the hole on row 2; State1 1 is the value the later loop
                // waits on while he is stuck, and 75 points are credited by now.
                Assert.Equal(2 * 48, gangster.WorldRect.Y);
                Assert.Equal(1, gangster.State1);
                Assert.Equal(75, screen.score);

                // At 12 frames a cell, 24 frames take the hero from column 0 over the occupied
                // hole to column 2, with no life lost.
                TestGame.Hold(screen, PlayerAction.Right, 24);
                Assert.Equal(2 * 48, screen.hero.WorldRect.X);
                Assert.Equal(48, screen.hero.WorldRect.Y);
                Assert.Equal(3, screen.lives);

                // After a while he climbs out to the cell above, the hole still open.
                TestGame.Hold(screen, PlayerAction.Right, 24);
                // The loop waits up to 200 frames for State1 to leave 1, then runs 16 more frames
                // before the position is checked.
                for (int i = 0; i < 200 && gangster.State1 == 1; i++) TestGame.Hold(screen, PlayerAction.Nothing, 1);
                TestGame.Hold(screen, PlayerAction.Nothing, 16);
                // Cell 2 * 32 + 1 is the dug brick, and State1 2 is the open hole, as in
                // DugBrickOpensAHoleThatClosesAgain.
                Assert.Equal(2, screen.cells[2 * 32 + 1].State1);
                Assert.Equal(0, gangster.State1);
                Assert.Equal(48, gangster.WorldRect.Y);
            });
        }

        [Fact]
        public void BanditImmuredByTheBrickReappearsFlashingAtTheTop()
        {
            TestGame.Run(game =>
            {
                // With the bandit at column 12 he reaches the hole at column 1 much later than in
                // the test above, and the 290 frames also cover the hole closing on him.
                GameScreen screen = TestGame.Start(game, TestGame.Map("$", "P...........E", "#############", "#############"));
                Stir(screen);
                TestGame.Hold(screen, PlayerAction.DigRight, 1);
                TestGame.Hold(screen, PlayerAction.Nothing, 290);

                GameElement gangster = screen.gangsters[0];
                // He shows on row 0 with State1 3, and the score of 150 is twice the 75 a bandit
                // earns by falling into a hole; his X then stays the same for 50 frames.
                Assert.Equal(0, gangster.WorldRect.Y);
                Assert.Equal(3, gangster.State1);
                Assert.Equal(150, screen.score);
                int x = gangster.WorldRect.X;
                TestGame.Hold(screen, PlayerAction.Nothing, 50);
                Assert.Equal(x, gangster.WorldRect.X);
            });
        }

        [Fact]
        public void BanditCarriesAChestAwayAndDropsItLater()
        {
            TestGame.Run(game =>
            {
                // On row 1 the exit ladder is at column 0, the hero at 1, chests at 2 and 9, a
                // brick at 3 and the bandit at 13; the exit ladder also fills row 0, column 0.
                GameScreen screen = TestGame.Start(game, TestGame.Map("S", "SP$#.....$...E", "##############"));
                TestGame.Hold(screen, PlayerAction.Nothing, 200);
                TestGame.Hold(screen, PlayerAction.Right, 1);
                TestGame.Hold(screen, PlayerAction.Nothing, 80);
                // The chest a bandit holds sits in carried, not in gold; the one chest left in
                // gold is the one at column 2.
                Assert.Single(screen.carried);
                Assert.Single(screen.gold);

                // Gold that a bandit carries is still gold left: no exit ladder yet.
                TestGame.Hold(screen, PlayerAction.Right, 6);
                // Six more frames right are enough for the hero to take the chest at column 2,
                // emptying gold, yet cell 0 is still a hidden exit ladder.
                Assert.Empty(screen.gold);
                Assert.Equal(ElementsType.WinLadder, screen.cells[0].Type);

                TestGame.Hold(screen, PlayerAction.Nothing, 250);
                Assert.Empty(screen.carried);
                // After 250 frames the bandit has let go of the chest; it lies on row 1 at column
                // 4, next to the brick at column 3.
                GameElement chest = Assert.Single(screen.gold);
                Assert.Equal(48, chest.WorldRect.Y);
                Assert.Equal(4 * 48, chest.WorldRect.X);
            });
        }

        [Fact]
        public void BanditCaughtInAHoleDropsHisChestAboveIt()
        {
            TestGame.Run(game =>
            {
                // The chest at column 5 lies between the bandit at column 8 and the hole that
                // DigRight opens at row 2, column 1.
                GameScreen screen = TestGame.Start(game, TestGame.Map("$", "P....$..E", "#########", "#########"));
                TestGame.Hold(screen, PlayerAction.Nothing, 200);
                Stir(screen);
                TestGame.Hold(screen, PlayerAction.DigRight, 1);
                TestGame.Hold(screen, PlayerAction.Nothing, 130);

                Assert.Equal(1, screen.gangsters[0].State1);
                Assert.Empty(screen.carried);
                // Stuck in the hole (State1 1), he carries nothing, and his chest lies at X 48, Y
                // 48: on row 1, straight above the hole.
                Assert.Contains(screen.gold, chest => chest.WorldRect.X == 48 && chest.WorldRect.Y == 48);
            });
        }
    }
}
