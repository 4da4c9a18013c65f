/*
 * Keeps the game's options and saved games as line-per-value text files in the application's
 * isolated storage. The constructor loads LodeRunner.cnf into the properties, or fills in defaults
 * and writes them out when the file is missing. Save rewrites that file from the current property
 * values. LoadGame and SaveGame read and write one slot file per index: the round state, then the
 * player, then counted lists of bandits and gold. Nothing in the files names a value, so every
 * reader must consume lines in exactly the order its writer produces them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.IO.IsolatedStorage;
using System.IO;

namespace Lode_Runner
{
    // игровые настройки
    public class Settings
    {
        // Хранилище
        private IsolatedStorageFile fStorage;
        // Файл хранилища
        private IsolatedStorageFileStream fStream;

        // Скорость игры
        public int GameSpeed { set; get; }
        // Рекорд
        public int HighScore { set; get; }
        // Включение звука
        public bool SoundOn { set; get; }
        // Скорость бандитов
        public int GangsterSpeed { set; get; }
        // Количество открытых уровней
        public int LevelsUnlocked { set; get; }
        // всего Количество уровней
        public int LevelsCount { set; get; }
        // включение вибро
        public bool VibroOn { set; get; }
        // Новый рекорд
        public bool NewRecord { set; get; }

        /// <summary>
        /// The constructor must run before SaveGame, because SaveGame checks for an existing slot
        /// through fStorage before it reassigns that field.
        /// </summary>
        public Settings()
        {
            // NewRecord is neither written to nor read from the settings file, so it starts false
            // for every new Settings object.
            NewRecord = false;
            // Открываем хранилище
            fStorage = IsolatedStorageFile.GetUserStoreForApplication();
            // Если файл с настройками существует
            if (fStorage.FileExists("LodeRunner.cnf"))
            {
                // Открываем файл с настройками
                fStream = new IsolatedStorageFileStream("LodeRunner.cnf", FileMode.Open, fStorage);
                // Читаем его
                StreamReader fReader = new StreamReader(fStream);
                // The seven lines are read in the order Save writes them: GameSpeed, HighScore,
                // SoundOn, VibroOn, GangsterSpeed, LevelsUnlocked, LevelsCount. A missing line
                // comes back as null, which Convert turns into 0 or false. A line that is not a
                // number or boolean text throws FormatException.
                GameSpeed = Convert.ToInt32(fReader.ReadLine());
                HighScore = Convert.ToInt32(fReader.ReadLine());
                // Booleans are stored as the "True" or "False" text that WriteLine produces, and
                // Convert.ToBoolean parses that text back regardless of case.
                SoundOn = Convert.ToBoolean(fReader.ReadLine());
                VibroOn = Convert.ToBoolean(fReader.ReadLine());
                GangsterSpeed = Convert.ToInt32(fReader.ReadLine());
                LevelsUnlocked = Convert.ToInt32(fReader.ReadLine());
                LevelsCount = Convert.ToInt32(fReader.ReadLine()); 
                // Закрываем
                fReader.Close();
                fStream.Close();
            }
            else
            {
                // These are defaults for a first start. They are written out at once, so the next
                // start takes the reading branch instead.
                GameSpeed = 1;
                HighScore = 0;
                SoundOn = true;
                VibroOn = true;
                GangsterSpeed = 1;
                LevelsCount = 81;
                LevelsUnlocked = 0;


                // Открываем файл с настройками
                fStream = new IsolatedStorageFileStream("LodeRunner.cnf", FileMode.Create, fStorage);
                // Записываем
                StreamWriter fWriter = new StreamWriter(fStream);
                // This follows the same seven-line order as Save and the reading branch. Changing
                // one of the three without the others shifts every later value when the file is
                // read back.
                fWriter.WriteLine(GameSpeed);
                fWriter.WriteLine(HighScore);
                fWriter.WriteLine(SoundOn);
                fWriter.WriteLine(VibroOn);
                fWriter.WriteLine(GangsterSpeed);
                fWriter.WriteLine(LevelsUnlocked);
                fWriter.WriteLine(LevelsCount); 
                // Закрываем
                fWriter.Close();
                fStream.Close();
            }
        }

        // Сохранить настройки
        public void Save()
        {
            // Открываем файл с настройками
            fStream = new IsolatedStorageFileStream("LodeRunner.cnf", FileMode.Create, fStorage);
            // Записываем
            StreamWriter fWriter = new StreamWriter(fStream);
            // FileMode.Create truncates an existing file, so each call replaces the whole settings
            // file rather than appending to it. The lines sit in the writer's buffer until
            // fWriter.Close flushes them, so the file is complete only after that call.
            fWriter.WriteLine(GameSpeed);
            fWriter.WriteLine(HighScore);
            fWriter.WriteLine(SoundOn);
            fWriter.WriteLine(VibroOn);
            fWriter.WriteLine(GangsterSpeed);
            fWriter.WriteLine(LevelsUnlocked);
            fWriter.WriteLine(LevelsCount); 
            // Закрываем
            fWriter.Close();
            fStream.Close();

        }

        // Загружаем игру из указанного слота
        public SaveItem LoadGame(int index)
        {
            // Открываем хранилище
            fStorage = IsolatedStorageFile.GetUserStoreForApplication();
            // Если файл с сейвом существует
            if (fStorage.FileExists("Save" + index.ToString() + ".sav"))
            {
                // Открываем файл с сейвом
                fStream = new IsolatedStorageFileStream("Save" + index.ToString() + ".sav", FileMode.Open, fStorage);
                // Читаем его
                StreamReader fReader = new StreamReader(fStream);
                // The slot file name is "Save" plus the index, so index 2 reads Save2.sav. Object
                // initializer members and Rectangle arguments are evaluated in the order written,
                // so these ReadLine calls consume the file from top to bottom. They read nine
                // round lines, then eleven player lines ending with X, Y, width and height.
                SaveItem save = new SaveItem()
                {
                    LevelIndex = Convert.ToInt32(fReader.ReadLine()),
                    Lives = Convert.ToInt32(fReader.ReadLine()),
                    SaveDate = Convert.ToDateTime(fReader.ReadLine()),
                    Score = Convert.ToInt32(fReader.ReadLine()),
                    GameOver = Convert.ToBoolean(fReader.ReadLine()),
                    GameStarted = Convert.ToBoolean(fReader.ReadLine()),
                    Lose = Convert.ToBoolean(fReader.ReadLine()),
                    LevelEnd = Convert.ToBoolean(fReader.ReadLine()),
                    Win = Convert.ToBoolean(fReader.ReadLine()),
                    Player = new GameElementData()
                    {
                        ElapsedTime1 = Convert.ToInt32(fReader.ReadLine()),
                        ElapsedTime2 = Convert.ToInt32(fReader.ReadLine()),
                        State1 = Convert.ToInt32(fReader.ReadLine()),
                        State2 = Convert.ToInt32(fReader.ReadLine()),
                        State3 = Convert.ToInt32(fReader.ReadLine()),
                        Value1 = Convert.ToInt32(fReader.ReadLine()),
                        Value2 = Convert.ToInt32(fReader.ReadLine()),
                        Rect = new Rectangle(
                            Convert.ToInt32(fReader.ReadLine()),   // X
                            Convert.ToInt32(fReader.ReadLine()),   // Y
                            Convert.ToInt32(fReader.ReadLine()),   // Ширина
                            Convert.ToInt32(fReader.ReadLine())),  // Высота
                    },
                    // Списки бандитов и золота
                    Bandits = new List<GameElementData>(),
                    Gold = new List<GameElementData>()
                };

                // Прочитаем бандитов
                int banditsCount = Convert.ToInt32(fReader.ReadLine());
                // Each bandit takes eleven lines after the count line, and a count of 0 leaves the
                // list empty. The gold count is read only after every bandit line has been
                // consumed.
                for (int i = 0; i < banditsCount; i++)
                    save.Bandits.Add(new GameElementData()
                    {
                        ElapsedTime1 = Convert.ToInt32(fReader.ReadLine()),
                        ElapsedTime2 = Convert.ToInt32(fReader.ReadLine()),
                        State1 = Convert.ToInt32(fReader.ReadLine()),
                        State2 = Convert.ToInt32(fReader.ReadLine()),
                        State3 = Convert.ToInt32(fReader.ReadLine()),
                        Value1 = Convert.ToInt32(fReader.ReadLine()),
                        Value2 = Convert.ToInt32(fReader.ReadLine()),
                        Rect = new Rectangle(
                            Convert.ToInt32(fReader.ReadLine()),   // X
                            Convert.ToInt32(fReader.ReadLine()),   // Y
                            Convert.ToInt32(fReader.ReadLine()),   // Ширина
                            Convert.ToInt32(fReader.ReadLine())),  // Высота
                    });
                // И Золото
                int goldCount = Convert.ToInt32(fReader.ReadLine());
                for (int i = 0; i < goldCount; i++)
                    save.Gold.Add(new GameElementData()
                    {
                        ElapsedTime1 = Convert.ToInt32(fReader.ReadLine()),
                        ElapsedTime2 = Convert.ToInt32(fReader.ReadLine()),
                        State1 = Convert.ToInt32(fReader.ReadLine()),
                        State2 = Convert.ToInt32(fReader.ReadLine()),
                        State3 = Convert.ToInt32(fReader.ReadLine()),
                        Value1 = Convert.ToInt32(fReader.ReadLine()),
                        Value2 = Convert.ToInt32(fReader.ReadLine()),
                        Rect = new Rectangle(
                            Convert.ToInt32(fReader.ReadLine()),   // X
                            Convert.ToInt32(fReader.ReadLine()),   // Y
                            Convert.ToInt32(fReader.ReadLine()),   // Ширина
                            Convert.ToInt32(fReader.ReadLine())),  // Высота
                    });

                // Закроем файл
                fReader.Close();
                fStream.Close();
                return save;
            }
            // A missing slot yields null rather than an empty save, so callers must check for null
            // before using the result.
            return null;
        }

        // Сохраняем игру в указанный слот
        public void SaveGame(int index, SaveItem data, SubmitHandler submit)
        {
            // если файл уже существует
            if (fStorage.FileExists("Save" + index.ToString() + ".sav"))
            {
                // если пользователь не подтвердил перезапись сохранения
                if (!submit())
                    return;
            }

            // Открываем хранилище
            fStorage = IsolatedStorageFile.GetUserStoreForApplication();
            // Создаём новый файл
            fStream = new IsolatedStorageFileStream("Save" + index.ToString() + ".sav", FileMode.Create, fStorage);
            // Открываем его
            StreamWriter fWriter = new StreamWriter(fStream);

            // Reaching this point means either the slot was empty or submit returned true. submit
            // is called only for an existing slot, and a false answer returns before the file is
            // touched. The next nine lines mirror the order in which LoadGame reads them back.
            fWriter.WriteLine(data.LevelIndex);
            fWriter.WriteLine(data.Lives);
            // SaveDate is written in DateTime's default text form and parsed back by
            // Convert.ToDateTime in LoadGame.
            fWriter.WriteLine(data.SaveDate);
            fWriter.WriteLine(data.Score);
            fWriter.WriteLine(data.GameOver);
            fWriter.WriteLine(data.GameStarted);
            fWriter.WriteLine(data.Lose);
            fWriter.WriteLine(data.LevelEnd);
            fWriter.WriteLine(data.Win);
            // The player's fields follow the same eleven-line order used for every bandit and gold
            // element. Rect comes last as X, Y, Width, Height, matching the order of Rectangle's
            // constructor arguments on load.
            fWriter.WriteLine(data.Player.ElapsedTime1);
            fWriter.WriteLine(data.Player.ElapsedTime2);
            fWriter.WriteLine(data.Player.State1);
            fWriter.WriteLine(data.Player.State2);
            fWriter.WriteLine(data.Player.State3);
            fWriter.WriteLine(data.Player.Value1);
            fWriter.WriteLine(data.Player.Value2);
            fWriter.WriteLine(data.Player.Rect.X);
            fWriter.WriteLine(data.Player.Rect.Y);
            fWriter.WriteLine(data.Player.Rect.Width);
            fWriter.WriteLine(data.Player.Rect.Height);

            // Запишем бандитов
            fWriter.WriteLine(data.Bandits.Count);
            // The count line written just before this loop tells LoadGame how many eleven-line
            // blocks to read. data.Bandits must not be null, or reading its Count throws
            // NullReferenceException.
            foreach (GameElementData b in data.Bandits)
            {
                fWriter.WriteLine(b.ElapsedTime1);
                fWriter.WriteLine(b.ElapsedTime2);
                fWriter.WriteLine(b.State1);
                fWriter.WriteLine(b.State2);
                fWriter.WriteLine(b.State3);
                fWriter.WriteLine(b.Value1);
                fWriter.WriteLine(b.Value2);
                fWriter.WriteLine(b.Rect.X);
                fWriter.WriteLine(b.Rect.Y);
                fWriter.WriteLine(b.Rect.Width);
                fWriter.WriteLine(b.Rect.Height);
            }
            // И Золото
            fWriter.WriteLine(data.Gold.Count);
            // Gold is written after all the bandits, so the reader finds the gold count line right
            // after the last bandit block.
            foreach (GameElementData g in data.Gold)
            {
                fWriter.WriteLine(g.ElapsedTime1);
                fWriter.WriteLine(g.ElapsedTime2);
                fWriter.WriteLine(g.State1);
                fWriter.WriteLine(g.State2);
                fWriter.WriteLine(g.State3);
                fWriter.WriteLine(g.Value1);
                fWriter.WriteLine(g.Value2);
                fWriter.WriteLine(g.Rect.X);
                fWriter.WriteLine(g.Rect.Y);
                fWriter.WriteLine(g.Rect.Width);
                fWriter.WriteLine(g.Rect.Height);
            }

            // закроем файл
            fWriter.Close();
            // Once this runs, the slot holds the full save, and a later SaveGame for the same
            // index will call submit before replacing it.
            fStream.Close();


        }
    }

}
