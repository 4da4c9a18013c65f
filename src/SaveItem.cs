/*
 * Plain data classes for a saved game. GameElementData holds one element's three states, two
 * values, rectangle and two timers. SaveItem gathers lives, score, level index and save date, the
 * player, bandit and gold entries, and the round's win, lose, level-end, started and game-over
 * flags.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input.Touch;

namespace Lode_Runner
{
    public class GameElementData
    {
        public int State1 { get; set; }
        public int State2 { get; set; }
        public int State3 { get; set; }

        public int Value1 { get; set; }
        public int Value2 { get; set; }

        public Microsoft.Xna.Framework.Rectangle Rect { get; set; }

        public int ElapsedTime1 { get; set; }
        public int ElapsedTime2 { get; set; }
    }

    public class SaveItem
    {
        public int Lives { get; set; }

        public int Score { get; set; }

        public int LevelIndex { get; set; }

        public DateTime SaveDate { get; set; }

        public GameElementData Player { get; set; }

        public List<GameElementData> Bandits { get; set; }

        public List<GameElementData> Gold { get; set; }

        public bool Win { get; set; }

        public bool LevelEnd { get; set; }

        public bool GameStarted { get; set; }

        public bool Lose { get; set; }

        public bool GameOver { get; set; }
    }
}
