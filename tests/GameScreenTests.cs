/*
 * Drives the game screen through the whole Game1 loop, not GameScreen.Play alone: focus loss and
 * the pause menu, the on-screen joystick, and dragging the view. Touches are queued on
 * MouseTouchPanel and read during TestGame.Frames, so each press, move and release is followed by
 * at least one frame. Private members are reached by reflection, as TestGame reaches screens and
 * fields.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Lode_Runner;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Xunit;

namespace LodeRunner.Tests
{
    public class GameScreenTests
    {
        /// <summary>
        /// Six floor bricks on row 3, with the hero on row 2 at column 0 and a chest at row 0,
        /// column 0.
        /// </summary>
        private static readonly int[] Floor = TestGame.Map("$", "", "P.....", "######");

        private static void Pause(Game1 game)
        {
            // OnDeactivated is non-public in Game1, so it is invoked by reflection with the game
            // as sender. Choose expects the StopMenuScreen to be current right away, with no frame
            // run in between.
            typeof(Game1).GetMethod("OnDeactivated", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(game, new object[] { game, EventArgs.Empty });
        }

        private static void Choose(Game1 game, string button)
        {
            Assert.IsType<StopMenuScreen>(TestGame.Screens(game).CurrentScreen);
            // Taps the centre of the named button in the pause menu's buttons dictionary;
            // TestGame.Tap runs 16 frames.
            TestGame.Tap(game, TestGame.Get<Dictionary<string, Control>>(TestGame.Screens(game).CurrentScreen, "buttons")[button]);
        }

        [Fact]
        public void FocusLossPausesAndTheMenuResumesRestartsOrLeaves()
        {
            TestGame.Run(game =>
            {
                GameScreen screen = TestGame.Start(game, Floor);
                // Twelve frames right take the hero one cell, to X 48, which Continue keeps.
                TestGame.Hold(screen, PlayerAction.Right, 12);
                screen.score = 100;

                Pause(game);
                Choose(game, "ContinueGame");
                Assert.Same(screen, TestGame.Screens(game).CurrentScreen);
                Assert.Equal(48, screen.hero.WorldRect.X);

                Pause(game);
                // Restart puts the hero back at X 0 but keeps the score of 100 and all three
                // lives.
                Choose(game, "RestartLevel");
                Assert.Same(screen, TestGame.Screens(game).CurrentScreen);
                Assert.Equal(0, screen.hero.WorldRect.X);
                Assert.Equal(100, screen.score);
                Assert.Equal(3, screen.lives);

                Pause(game);
                Choose(game, "MainMenu");
                Assert.IsType<MainMenuScreen>(TestGame.Screens(game).CurrentScreen);
            });
        }

        [Fact]
        public void JoystickRunsTheHeroAndItsButtonDigs()
        {
            TestGame.Run(game =>
            {
                GameScreen screen = TestGame.Start(game, Floor);
                Joystick joystick = TestGame.Get<Joystick>(screen, "joystick");
                // A point 10 pixels inside the stick's right edge, at its vertical centre, pushes
                // it to the right.
                Vector2 right = new Vector2(joystick.Placement.Right - 10, joystick.Placement.Center.Y);

                MouseTouchPanel.AddTouch(TouchLocationState.Pressed, right);
                // A Moved event after every frame keeps the finger down; 12 frames are about one
                // cell of running, and the range 40 to 80 allows for the frames around them.
                for (int i = 0; i < 12; i++)
                {
                    TestGame.Frames(game, 1);
                    MouseTouchPanel.AddTouch(TouchLocationState.Moved, right);
                }
                MouseTouchPanel.AddTouch(TouchLocationState.Released, right);
                TestGame.Frames(game, 3);
                Assert.InRange(screen.hero.WorldRect.X, 40, 80);

                // The stick let go stops the hero, though a second finger stays on the screen.
                int stopped = screen.hero.WorldRect.X;
                // A second touch with id 1, far from the stick, stays down through the 12 frames
                // after the stick is let go. The hero moves only during the three frames the stick
                // was held: 4 to 30 pixels, not the 48 of 12 frames.
                MouseTouchPanel.AddTouch(1, TouchLocationState.Pressed, new Vector2(700, 300));
                MouseTouchPanel.AddTouch(TouchLocationState.Pressed, right);
                TestGame.Frames(game, 3);
                MouseTouchPanel.AddTouch(TouchLocationState.Released, right);
                for (int i = 0; i < 12; i++)
                {
                    TestGame.Frames(game, 1);
                    MouseTouchPanel.AddTouch(1, TouchLocationState.Moved, new Vector2(700, 300));
                }
                MouseTouchPanel.AddTouch(1, TouchLocationState.Released, new Vector2(700, 300));
                TestGame.Frames(game, 3);
                Assert.InRange(screen.hero.WorldRect.X, stopped + 4, stopped + 30);

                // Button A digs the brick down to the left of the hero.
                TestGame.Tap(game, joystick.ButtonAPlacement.Center);
                // (X + 24) / 48 rounds the hero's X to the nearest column, and minus one is the
                // floor cell to his left on row 3; at X 60 that is 84 / 48 - 1 = 0, index 96.
                GameElement brick = screen.cells[3 * 32 + (screen.hero.WorldRect.X + 24) / 48 - 1];
                Assert.Equal(ElementsType.Brick, brick.Type);
                Assert.NotEqual(0, brick.State1);
            });
        }

        [Fact]
        public void DraggingMovesTheViewOnlyWhileTheWorldCoversTheScreen()
        {
            TestGame.Run(game =>
            {
                GameScreen screen = TestGame.Start(game, Floor);
                Vector2 from = new Vector2(700, 300);

                // Game1's screen is as big as the world: nothing moves.
                Drag(game, from, new Vector2(-400, -100));
                Assert.Equal(Point.Zero, screen.offset);

                // Setting the private screenRect to 800 by 480 makes the screen smaller than the
                // world, so the view can now scroll.
                typeof(GameScreen).GetField("screenRect", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(screen, new Rectangle(0, 0, 800, 480));
                Drag(game, from, new Vector2(-400, -100));
                // A drag of (-400, -100) moves the offset most of the way, past -300 and -50.
                Assert.True(screen.offset.X < -300 && screen.offset.Y < -50);
                Drag(game, from, new Vector2(-800, -800));
                // A longer drag is held at screen size minus world size, (800 - 1536, 480 - 768) =
                // (-736, -288); a long drag the other way is held at zero.
                Assert.Equal(new Point(800 - 1536, 480 - 768), screen.offset);
                Drag(game, from, new Vector2(2000, 2000));
                Assert.Equal(Point.Zero, screen.offset);
            });
        }

        private static void Drag(Game1 game, Vector2 from, Vector2 by)
        {
            // After the press, each of ten frames is followed by a Moved event a tenth further
            // along, so the last one lands on from + by; three frames follow the release.
            MouseTouchPanel.AddTouch(TouchLocationState.Pressed, from);
            for (int i = 1; i <= 10; i++)
            {
                TestGame.Frames(game, 1);
                MouseTouchPanel.AddTouch(TouchLocationState.Moved, from + by * i / 10);
            }
            MouseTouchPanel.AddTouch(TouchLocationState.Released, from + by);
            TestGame.Frames(game, 3);
        }
    }
}
