/*
 * Checks that Settings keeps its values and saved-game slots in isolated storage: a new Settings
 * object built after Save or SaveGame reads back what the first one wrote. These tests call
 * TestGame.ClearStorage themselves rather than running inside TestGame.Run, since they need no
 * game.
 */
using System;
using System.Collections.Generic;
using Lode_Runner;
using Microsoft.Xna.Framework;
using Xunit;

namespace LodeRunner.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void SettingsAreKeptAcrossARestart()
        {
            TestGame.ClearStorage();
            Settings settings = new Settings();
            Assert.Equal(0, settings.HighScore);
            Assert.True(settings.SoundOn);
            // Defaults on empty storage: best score 0, sound on, 81 levels.
            Assert.Equal(81, settings.LevelsCount);

            settings.HighScore = 1234;
            settings.LevelsUnlocked = 3;
            settings.SoundOn = false;
            settings.VibroOn = false;
            settings.Save();

            Settings restarted = new Settings();
            Assert.Equal(1234, restarted.HighScore);
            Assert.Equal(3, restarted.LevelsUnlocked);
            Assert.False(restarted.SoundOn);
            Assert.False(restarted.VibroOn);
            // GameSpeed was never changed and comes back as 1.
            Assert.Equal(1, restarted.GameSpeed);
        }

        private static SaveItem Save(int score)
        {
            // Each field gets its own value, 1 to 7, so a field read back into the wrong place
            // shows up; the same element serves as the player, the one bandit and both chests.
            GameElementData element = new GameElementData { State1 = 1, State2 = 2, State3 = 3, Value1 = 4, Value2 = 5, ElapsedTime1 = 6, ElapsedTime2 = 7, Rect = new Rectangle(48, 96, 48, 48) };
            return new SaveItem { LevelIndex = 2, Lives = 3, Score = score, SaveDate = new DateTime(2026, 12, 11, 10, 30, 0), GameStarted = true,
                                  Player = element, Bandits = new List<GameElementData> { element }, Gold = new List<GameElementData> { element, element } };
        }

        [Fact]
        public void SavedGameSlotIsReadBack()
        {
            TestGame.ClearStorage();
            Settings settings = new Settings();
            // An empty slot loads as null.
            Assert.Null(settings.LoadGame(1));

            // The last argument answers whether an occupied slot may be written over, as the next
            // test shows.
            settings.SaveGame(1, Save(5000), () => true);

            SaveItem loaded = new Settings().LoadGame(1);
            Assert.Equal(2, loaded.LevelIndex);
            Assert.Equal(3, loaded.Lives);
            Assert.Equal(5000, loaded.Score);
            Assert.Equal(new DateTime(2026, 12, 11, 10, 30, 0), loaded.SaveDate);
            Assert.True(loaded.GameStarted);
            // GameOver was never set and reads back false.
            Assert.False(loaded.GameOver);
            Assert.Equal(new Rectangle(48, 96, 48, 48), loaded.Player.Rect);
            Assert.Equal(7, loaded.Player.ElapsedTime2);
            Assert.Single(loaded.Bandits);
            Assert.Equal(2, loaded.Gold.Count);
            Assert.Equal(5, loaded.Gold[1].Value2);
        }

        [Fact]
        public void AnOccupiedSlotIsOverwrittenOnlyWhenConfirmed()
        {
            TestGame.ClearStorage();
            Settings settings = new Settings();
            settings.SaveGame(1, Save(100), () => true);

            // Answering false keeps the stored score of 100; answering true lets 300 replace it.
            settings.SaveGame(1, Save(200), () => false);
            Assert.Equal(100, settings.LoadGame(1).Score);

            settings.SaveGame(1, Save(300), () => true);
            Assert.Equal(300, settings.LoadGame(1).Score);
        }
    }
}
