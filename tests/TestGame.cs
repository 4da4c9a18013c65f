using System;
using System.Collections.Concurrent;
using System.IO.IsolatedStorage;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using Lode_Runner;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input.Touch;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace LodeRunner.Tests
{
    // Starts the real Game1 and drives it frame by frame. MonoGame wants its window, device and
    // content on one thread, so every game of the tests runs on the same one.
    public static class TestGame
    {
        public static readonly GameTime Frame = new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(20));

        private static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();

        // OpenAL starts once in a process: one game serves every test, and each test starts it
        // afresh by loading its content again, as the program does at its start.
        private static Game1 game;

        static TestGame()
        {
            new Thread(() => { foreach (Action action in work.GetConsumingEnumerable()) action(); }) { IsBackground = true }.Start();
        }

        // Settings and saved games of earlier runs are wiped first.
        public static void ClearStorage()
        {
            IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
            foreach (string file in store.GetFileNames("*")) store.DeleteFile(file);
        }

        public static void Run(Action<Game1> test)
        {
            ExceptionDispatchInfo error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                work.Add(() =>
                {
                    try
                    {
                        ClearStorage();
                        if (game == null)
                        {
                            game = new Game1();
                            game.RunOneFrame();
                        }
                        else
                            typeof(Game1).GetMethod("LoadContent", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(game, null);
                        test(game);
                    }
                    catch (Exception e)
                    {
                        error = ExceptionDispatchInfo.Capture(e);
                    }
                    done.Set();
                });
                done.Wait();
            }
            if (error != null) error.Throw();
        }

        public static T Get<T>(object owner, string field)
        {
            return (T)owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
        }

        public static ScreenManager Screens(Game1 game)
        {
            return Get<ScreenManager>(game, "screenManager");
        }

        // Each frame is one update of 20 ms of game time: the real time that passed since the last
        // frame (content loading, the test's own work, a busy machine) is cleared, not played.
        public static void Frames(Game1 game, int count)
        {
            for (int i = 0; i < count; i++)
            {
                game.ResetElapsedTime();
                game.RunOneFrame();
            }
        }

        // A finger down for one frame, then up, as the touch stand-in sends a mouse click.
        public static void Tap(Game1 game, Point position)
        {
            MouseTouchPanel.AddTouch(TouchLocationState.Pressed, position.ToVector2());
            Frames(game, 1);
            MouseTouchPanel.AddTouch(TouchLocationState.Released, position.ToVector2());
            Frames(game, 15);
        }

        public static void Tap(Game1 game, Control control)
        {
            Tap(game, control.Placement.Center);
        }

        // Opens the game screen on the given levels, as the level-select screen opens it.
        public static GameScreen Start(Game1 game, params int[][] levels)
        {
            GameScreen screen = Get<GameScreen>(game, "gameScreen");
            screen.GetType().GetField("levels", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(screen, new LevelsManager(new Maps(levels)));
            Screens(game).SendData(0);
            Screens(game).SetCurrentScreen("GameScreen");
            return screen;
        }

        // Frames of play with the move held, while the game screen is the current one.
        public static void Hold(GameScreen screen, PlayerAction action, int frames)
        {
            for (int i = 0; i < frames && Get<ScreenManager>(screen, "screenManager").CurrentScreen == screen; i++) screen.Play(Frame, action);
        }

        // A level drawn in rows from the top: '.' empty, '#' brick, '@' beton, '$' gold, '-' rope,
        // 'H' ladder, 'X' false brick, 'E' bandit, 'P' hero, 'S' exit ladder; the rest is empty.
        public static int[] Map(params string[] rows)
        {
            int[] map = new int[32 * 15];
            for (int row = 0; row < rows.Length; row++)
                for (int col = 0; col < rows[row].Length; col++)
                    map[row * 32 + col] = ".#@$-HXEPS".IndexOf(rows[row][col]);
            return map;
        }

        private class Maps : ContentManager
        {
            private int[][] maps;

            public Maps(int[][] maps) : base(new GameServiceContainer())
            {
                this.maps = maps;
            }

            public override T Load<T>(string assetName)
            {
                return (T)(object)maps[int.Parse(assetName.Substring("level".Length))];
            }
        }
    }
}
