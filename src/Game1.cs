/*
 * Sets up and runs the game. The constructor fixes a 50-per-second update step and requests a
 * full-screen 1536×768 back buffer. LoadContent then loads settings, sounds, sprite sheets and
 * fonts, builds eight screens, registers them by name with a screen manager and starts on the main
 * menu. After that, each Update and Draw goes to whichever screen the manager marks as current,
 * and the game saves settings and quits once the manager raises its exit flag. Screens, textures
 * and clips are linked by string keys, and the Audio class below plays, pauses and stops a fixed
 * set of sound instances by name.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;


namespace Lode_Runner
{
    /// <summary>
    /// Game host that owns the graphics manager, the shared sound, texture, level and font
    /// resources, and the screen manager, and hands the frame loop to the current screen.
    /// </summary>
    public class Game1 : Game
    {
        public Game1()
        {
            Graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";   
            // One second is 10,000,000 ticks, so 10000000 / 50 = 200,000 ticks: a 20 ms fixed
            // step, or 50 updates per second.
            TargetElapsedTime = TimeSpan.FromTicks(10000000 / 50);
            // While the window is inactive, the game waits up to one second between frames, which
            // cuts work while it runs in the background.
            InactiveSleepTime = TimeSpan.FromSeconds(1);
            // The back buffer size is only a preference, taken from the world constants; the size
            // actually used for layout is worked out later from the display mode.
            Graphics.PreferredBackBufferWidth = WORLD_WIDTH;
            Graphics.PreferredBackBufferHeight = WORLD_HEIGHT;
            Graphics.IsFullScreen = true;
        }

        protected override void Initialize()
        {
            // The base Initialize is what calls LoadContent, so without this call every field
            // below stays null and the first Update would fail on the screen manager.
            base.Initialize();
        }

        protected override void LoadContent()
        {
            // Created first because Draw relies on this batch for every frame.
            SpriteBatch = new SpriteBatch(GraphicsDevice);

            // Загрузка настроек.
            settings = new Settings();
            
            // Загрузка звуков.
            SoundEffectInstance[] sounds = {Content.Load<SoundEffect>("gold").CreateInstance(),
                                            Content.Load<SoundEffect>("digging").CreateInstance(),
                                            Content.Load<SoundEffect>("exit").CreateInstance(), 
                                            Content.Load<SoundEffect>("lose").CreateInstance(), 
                                            Content.Load<SoundEffect>("win").CreateInstance() };

            // Инициализация массива названий звуков.                               
            string[] names = {"Gold", "Digging", "Exit", "Lose", "Win" };
            
            // Инициализация менеджера звуков.
            Sounds = new Audio(ref sounds, ref names, settings);


            // Инициализация менеджера анимированных текстур.
            Dictionary<string, AnimatedTexture> textures = new Dictionary<string, AnimatedTexture>();
            
            // Анимация строительства кирпичей.
            Dictionary<string, Animation> AnimationParameter = new Dictionary<string, Animation>();
            // Each sprite sheet gets its own dictionary of named clips; these names are the
            // strings that controls and screens later pass back to pick a clip, so they must match
            // exactly.
            AnimationParameter.Add("Brick", new Animation(0, 0, 48, 48, int.MaxValue, true));
            AnimationParameter.Add("BrickRecovering", new Animation(10, 0, 48, 48, 66, false));
            AnimationParameter.Add("BrickDestroying", new Animation(0, 10, 48, 48, 20, false));
            AnimationParameter.Add("Empty", new Animation(10, 10, 48, 48, int.MaxValue, true));
            // Content.Load takes the asset name without an extension, relative to the Content root
            // set in the constructor.
            Texture2D texture = Content.Load<Texture2D>("BricklayingAnimation");
            AnimatedTexture animatedTexture = new AnimatedTexture(ref AnimationParameter, ref texture, 15);
            // The registry key here ("BrickAnimation") is separate from the asset name
            // ("BricklayingAnimation"), and other code refers to the sheet by the key.
            textures.Add("BrickAnimation", animatedTexture);

            // Анимация элементов уровня.
            AnimationParameter = new Dictionary<string, Animation>();
            // "Empty" also exists in the brick dictionary above; this causes no clash because each
            // sheet has its own dictionary, while repeating a name inside one dictionary would
            // make Add throw.
            AnimationParameter.Add("Empty", new Animation(0, 0, 48, 48, int.MaxValue, true));
            AnimationParameter.Add("Brick", new Animation(1, 1, 48, 48, int.MaxValue, true));
            AnimationParameter.Add("Beton", new Animation(2, 2, 48, 48, int.MaxValue, true));
            AnimationParameter.Add("Gold", new Animation(3, 3, 48, 48, int.MaxValue, true));
            AnimationParameter.Add("Rope", new Animation(4, 4, 48, 48, int.MaxValue, true));
            AnimationParameter.Add("Ladder", new Animation(5, 5, 48, 48, int.MaxValue, true));
            AnimationParameter.Add("BottomBorder", new Animation(6, 6, 48, 48, int.MaxValue, true));
            texture = Content.Load<Texture2D>("Elements");
            animatedTexture = new AnimatedTexture(ref AnimationParameter, ref texture, 7);
            // "StaticElements" is the sheet the game screen is told to use for level tiles, and
            // the help text refers to its clips, such as StaticElements.Gold.
            textures.Add("StaticElements", animatedTexture);
            
            // Анимация иконки сохранения.
            AnimationParameter = new Dictionary<string, Animation>();
            AnimationParameter.Add("Idle", new Animation(0, 0, 128, 128, int.MaxValue, true));
            // The save icon gets an "Idle" clip and a "Saving" clip, so whatever shows it can
            // switch between the two by name.
            AnimationParameter.Add("Saving", new Animation(1, 7, 128, 128, 60, true));
            texture = Content.Load<Texture2D>("Save");
            animatedTexture = new AnimatedTexture(ref AnimationParameter, ref texture, 8);
            textures.Add("Save", animatedTexture);

            // Анимация фона.
            AnimationParameter = new Dictionary<string, Animation>();
            // A single black strip used as the backdrop of the level-select, About, Help and
            // Settings screens, which all receive "Background" and "Black".
            AnimationParameter.Add("Black", new Animation(0, 0, 1, 96, int.MaxValue, true));
            texture = Content.Load<Texture2D>("black");
            animatedTexture = new AnimatedTexture(ref AnimationParameter, ref texture, 1);
            textures.Add("Background", animatedTexture);

            // Анимации персонажей.
            AnimationParameter = new Dictionary<string, Animation>();
            // One dictionary is filled once and then passed for both the Gangster and Hero sheets,
            // so any clip added or changed here applies to both characters.
            AnimationParameter.Add("Falling", new Animation(0, 0, 48, 48, int.MaxValue, true));
            AnimationParameter.Add("ClimbStairs", new Animation(1, 2, 48, 48, 100, true));
            AnimationParameter.Add("RunRight", new Animation(3, 5, 48, 48, 100, true));
            AnimationParameter.Add("RunLeft", new Animation(6, 8, 48, 48, 100, true));
            AnimationParameter.Add("RopeRunningRight", new Animation(9, 11, 48, 48, 100, true));
            AnimationParameter.Add("RopeRunningLeft", new Animation(12, 14, 48, 48, 100, true));
            AnimationParameter.Add("Flashing", new Animation(15, 0, 48, 48, 300, true));
            texture = Content.Load<Texture2D>("Gangster");
            // Both character sheets must follow the same frame layout, because they are read with
            // the same clip table.
            animatedTexture = new AnimatedTexture(ref AnimationParameter, ref texture, 16);
            textures.Add("GangsterAnimation", animatedTexture);
            texture = Content.Load<Texture2D>("Hero");
            animatedTexture = new AnimatedTexture(ref AnimationParameter, ref texture, 16);
            // The game screen is not given these keys in LoadContent, so code that draws the
            // characters must look them up under exactly these names.
            textures.Add("HeroAnimation", animatedTexture);

            // Анимация управляющих кнопок.
            AnimationParameter = new Dictionary<string, Animation>();            
            // Dig-left and dig-right button images; the joystick reads them as "Control"/"Left"
            // and "Control"/"Right".
            AnimationParameter.Add("Left", new Animation(0, 0, 72, 72, int.MaxValue, true));            
            AnimationParameter.Add("Right", new Animation(1, 1, 72, 72, int.MaxValue, true));
            texture = Content.Load<Texture2D>("Control");
            animatedTexture = new AnimatedTexture(ref AnimationParameter, ref texture, 2);
            textures.Add("Control", animatedTexture);
            // Анимация джойстика.
            texture = Content.Load<Texture2D>("joystick");
            AnimationParameter = new Dictionary<string, Animation>();
            // Back and front rings of the on-screen joystick; the Joystick constructor receives
            // these sheet and clip names together with the two Control clips.
            AnimationParameter.Add("JoystickBack", new Animation(0, 0, 200, 200, int.MaxValue, true));
            AnimationParameter.Add("JoystickFront", new Animation(1, 1, 200, 200, int.MaxValue, true));
            animatedTexture = new AnimatedTexture(ref AnimationParameter, ref texture, 2);
            textures.Add("Joystick", animatedTexture);
            // Анимация кнопки меню.
            texture = Content.Load<Texture2D>("MenuButton");
            AnimationParameter = new Dictionary<string, Animation>();
            // Menu buttons below pass "ButtonPressed" for both their second and third state, so a
            // pressed button and that other state look the same.
            AnimationParameter.Add("ButtonFree", new Animation(0, 0, 192, 96, 0, false));
            AnimationParameter.Add("ButtonPressed", new Animation(1, 6, 192, 96, 33, false));
            animatedTexture = new AnimatedTexture(ref AnimationParameter, ref texture, 7);
            textures.Add("Button", animatedTexture);
            // Анимация кнопок выбора уровня.
            texture = Content.Load<Texture2D>("levels buttons");
            AnimationParameter = new Dictionary<string, Animation>();
            // Level buttons add a "DisabledButton" clip, which the level-select screen receives as
            // its disabled state.
            AnimationParameter.Add("ButtonFree", new Animation(0, 0, 96, 96, 0, false));
            AnimationParameter.Add("DisabledButton", new Animation(1, 1, 96, 96, 0, false));
            AnimationParameter.Add("ButtonPressed", new Animation(2, 7, 96, 96, 33, false));
            animatedTexture = new AnimatedTexture(ref AnimationParameter, ref texture, 8);
            textures.Add("LevelButton", animatedTexture);
            // Анимация кнопки "Back".
            texture = Content.Load<Texture2D>("back button");
            AnimationParameter = new Dictionary<string, Animation>();
            // This sheet has only one clip, which is why every Back button passes "ButtonFree" for
            // all three of its states.
            AnimationParameter.Add("ButtonFree", new Animation(0, 0, 192, 96, 0, false));
            animatedTexture = new AnimatedTexture(ref AnimationParameter, ref texture, 1);
            textures.Add("BackButton", animatedTexture);
            // Анимация кнопки настроек.
            texture = Content.Load<Texture2D>("Settings");
            AnimationParameter = new Dictionary<string, Animation>();
            // Clips come in on/off pairs, and each CheckBox below is given one pair:
            // SoundOn/SoundOff, VibroOn/VibroOff or ResetOn/ResetOff.
            AnimationParameter.Add("VibroOn", new Animation(0, 0, 96, 96, int.MaxValue, true));
            AnimationParameter.Add("VibroOff", new Animation(1, 1, 96, 96, int.MaxValue, true));
            AnimationParameter.Add("SoundOn", new Animation(2, 2, 96, 96, int.MaxValue, true));
            AnimationParameter.Add("SoundOff", new Animation(3, 3, 96, 96, int.MaxValue, true));
            AnimationParameter.Add("ResetOff", new Animation(4, 4, 96, 96, int.MaxValue, true));
            AnimationParameter.Add("ResetOn", new Animation(5, 5, 96, 96, int.MaxValue, true));
            animatedTexture = new AnimatedTexture(ref AnimationParameter, ref texture, 6);
            textures.Add("Settings", animatedTexture);


            // From here on every sheet is reached through this registry by key ("Button",
            // "Settings", "Joystick" and so on), so renaming a key above means changing every
            // string that names it, including the image tags in the help text.
            Textures = new AnimatedTextures(ref textures);

            // Загружаем шрифты.
            GameFont = Content.Load<SpriteFont>("gamefont");
            // GameFont is used by the game screen and the settings screen, MenuFont by every
            // button and title label, and AboutFont only by the About screen.
            MenuFont = Content.Load<SpriteFont>("menufont");
            AboutFont = Content.Load<SpriteFont>("AboutFont");

            // When the display reports a width smaller than the world width, width and height are
            // swapped. For example, a 480×800 display mode gives ScreenRect = 0,0,800,480.
            if (GraphicsDevice.DisplayMode.Width < WORLD_WIDTH)
            {
                ScreenRect = new Rectangle(0, 0, GraphicsDevice.DisplayMode.Height, GraphicsDevice.DisplayMode.Width);
            }
            else
            {
                // Otherwise the display mode is used as it is, for example 1920×1080 gives
                // 0,0,1920,1080.
                ScreenRect = new Rectangle(0, 0, GraphicsDevice.DisplayMode.Width, GraphicsDevice.DisplayMode.Height);
            }

            // Загрузка уровней.
            Levels = new LevelsManager(Content);
                        
            // Cоздание экранов.
            screenManager = new ScreenManager();
            
            // Создание игрового экрана.            
            Joystick joystick = new Joystick(Textures, "Joystick", "JoystickBack", "Joystick", "JoystickFront", "Control", "Left", "Control", "Right");// Джойстик

            // The game screen gets its size from ScreenRect, the shared managers and the joystick.
            // Its string arguments are texture keys and the names of the pause and main-menu
            // screens it can switch to.
            gameScreen = new GameScreen(settings, Sounds, Textures, ScreenRect.Width, ScreenRect.Height, 3, 0, "StaticElements", 
                                        "BottomBorder", GameFont, screenManager, "StopMenuScreen", "MainMenuScreen", Levels, joystick);

            // Кнопки экрана паузы.
            Dictionary<string, Control> stopMenuControls = new Dictionary<string, Control>(4);
            // Every menu button is built the same way, from the "Button" sheet, MenuFont and
            // BUTTON_TIME_INTERVAL, and only its caption changes.
            Button button = new Button("Button", "ButtonFree", "ButtonPressed", "ButtonPressed", Textures, ScreenRect, MenuFont, "Resume", BUTTON_TIME_INTERVAL, settings);
            // The dictionary key and the caption differ ("ContinueGame" vs "Resume"), so changing
            // the caption text does not change the key.
            stopMenuControls.Add("ContinueGame", button);
            button = new Button("Button", "ButtonFree", "ButtonPressed", "ButtonPressed", Textures, ScreenRect, MenuFont, "Main menu", BUTTON_TIME_INTERVAL, settings);
            stopMenuControls.Add("MainMenu", button);
            button = new Button("Button", "ButtonFree", "ButtonPressed", "ButtonPressed", Textures, ScreenRect, MenuFont, "Restart level", BUTTON_TIME_INTERVAL, settings);
            // The capacity of 4 given above is only an initial size; three buttons are added.
            stopMenuControls.Add("RestartLevel", button);

            // Экран меню паузы.
            StopMenuScreen stopMenuScreen = new StopMenuScreen(screenManager, "MainMenuScreen", "GameScreen", "SaveScreen", "ExitConfirmationScreen", 
                                                        ScreenRect, stopMenuControls, Sounds, new CheckBox(Textures, "Settings", "SoundOn", "Settings", "SoundOff", settings),
                                                        new CheckBox(Textures, "Settings", "VibroOn", "Settings", "VibroOff", settings), settings);
            
            // Элементы управления экрана подтверждения выхода.
            Dictionary<string, Control> exitControl = new Dictionary<string, Control>(2);
            // Keys "Yes" and "No" match their captions here.
            button = new Button("Button", "ButtonFree", "ButtonPressed", "ButtonPressed", Textures, ScreenRect, MenuFont, "Yes", BUTTON_TIME_INTERVAL, settings);
            exitControl.Add("Yes", button);
            button = new Button("Button", "ButtonFree", "ButtonPressed", "ButtonPressed", Textures, ScreenRect, MenuFont, "No", BUTTON_TIME_INTERVAL, settings);
            exitControl.Add("No", button);
            
            // Экран подтверждения выхода.
            ExitConfirmationScreen exitConfirmationScreen = new ExitConfirmationScreen(screenManager, exitControl, 
                                                                    new Label(MenuFont, 30, "Do you really want to exit?"), ScreenRect);

            // Кнопки экрана главного меню.
            Dictionary<string, Control> mainMenuScreenButton = new Dictionary<string, Control>(5);
            // Five buttons fill the capacity of 5. The main-menu screen also receives the names of
            // the screens it can open and the game screen itself.
            button = new Button("Button", "ButtonFree", "ButtonPressed", "ButtonPressed", Textures, ScreenRect, MenuFont, "Play", BUTTON_TIME_INTERVAL, settings);
            mainMenuScreenButton.Add("Play", button);
            button = new Button("Button", "ButtonFree", "ButtonPressed", "ButtonPressed", Textures, ScreenRect, MenuFont, "Exit", BUTTON_TIME_INTERVAL, settings);
            mainMenuScreenButton.Add("Exit", button);
            // The "Settings" key here names a button in this dictionary; it is unrelated to the
            // "Settings" texture key or the "SettingsScreen" screen name.
            button = new Button("Button", "ButtonFree", "ButtonPressed", "ButtonPressed", Textures, ScreenRect, MenuFont, "Settings", BUTTON_TIME_INTERVAL, settings);
            mainMenuScreenButton.Add("Settings", button);
            button = new Button("Button", "ButtonFree", "ButtonPressed", "ButtonPressed", Textures, ScreenRect, MenuFont, "Help", BUTTON_TIME_INTERVAL, settings);
            mainMenuScreenButton.Add("Help", button);
            button = new Button("Button", "ButtonFree", "ButtonPressed", "ButtonPressed", Textures, ScreenRect, MenuFont, "About", BUTTON_TIME_INTERVAL, settings);
            // The best-score label below formats the score once, at load time, as eight digits
            // with leading zeros: a high score of 1234 becomes "Best score: 00001234".
            mainMenuScreenButton.Add("About", button);

            // Главное меню.
            MainMenuScreen mainMenuScreen = new MainMenuScreen(settings, screenManager, "LevelSelectScreen", "LoadScreen", "HelpScreen",
                                             "SettingsScreen", "ExitConfirmationScreen", "AboutScreen", ScreenRect, mainMenuScreenButton, 
                                             new Label(MenuFont, 30, "Best score: " + String.Format("{0:00000000}", settings.HighScore)), Sounds, Textures, gameScreen);

            // Элементы управления экрана выбора уровня.
            button = new Button("BackButton", "ButtonFree", "ButtonFree",
                                "ButtonFree", Textures, ScreenRect, MenuFont, "Back", BUTTON_TIME_INTERVAL, settings);// Для кнопки выбора уровня.

            // Экран выбора уровня.
            SelectLevelScreen selectLevelScreen = new SelectLevelScreen(Textures, "LevelButton", "ButtonFree", "ButtonPressed", "DisabledButton",
                                            screenManager, "GameScreen", button, new Label(MenuFont, 30, "Select Level"), settings,
                                            ScreenRect, MenuFont, BUTTON_TIME_INTERVAL, "Background", "Black");
            
            // Экран "About".
            AboutScreen aboutScreen = new AboutScreen(Textures, screenManager, new Button("Button", "ButtonFree", "ButtonPressed",
                            "DisabledButton", Textures, ScreenRect, MenuFont, "Buy full", BUTTON_TIME_INTERVAL, settings),
                            new Button("BackButton", "ButtonFree", "ButtonFree",
                                       "ButtonFree", Textures, ScreenRect, MenuFont, "Back", BUTTON_TIME_INTERVAL, settings), new Label(MenuFont, 30, "About"),
                                       ScreenRect, AboutFont, 48, "Background", "Black", "Alex Morgan",
                                       "Lode Runner v1.0.0", "alex.morgan@mail.example");

            // Экран "Help".
            HelpScreen helpScreen = new HelpScreen(Textures, screenManager, new Button("BackButton", "ButtonFree", "ButtonFree", "ButtonFree",
                Textures, ScreenRect, MenuFont, "Back", BUTTON_TIME_INTERVAL, settings), new Label(MenuFont, 30, "Help"), ScreenRect,
                MenuFont, 48, "Background", "Black", "<Label=Main rules:\n\n; Left=10; Top=96><Label=Collect all the chests of gold; Left=10;> <Image=StaticElements." +
                "Gold; Width=48; Height=48> <Label=and avoid\n;><Label=the bandits; Left=10> <Image=GangsterAnimation.Falling; Width=48; Height=48><Label=. Then, go to the top of" +
                "\n;><Label=the level to complete it.\n\n; Left=10><Label=Details:\n\n; Left=10><Image=GangsterAnimation.Falling; Width=48; Height=48; Left=10><Label=" +
                " - bandit, if he catches you, you will lose.\n;><Label=When the bandit is immobilized, you can run on\n; Left=10><Label=him. If you immure him in" +
                " a brick wall, he will\n; Left=10><Label=disappear and regenerate in any available place\n; Left=10><Label=at the top of the level. But if you immure\n; Left=10>" +
                "<Label=yourself, you will lose. From time to time\n; Left=10><Label=he can also move chests of gold.\n; Left=10><Image=StaticElements.Gold; Width=48; Height=48; Left=10" +
                "><Label= - chest of gold. You must collect it all to\n;><Label=complete the level.\n; Left=10><Image=StaticElements.Brick; Width=48; Height=48; Left=10" +
                "><Label=  - brick. You can to run on it or break it.\n;><Label=Some of them can be a fake and because of it\n; Left=10><Label=you may run or fall through it. If you smash\n; Left=10>" +
                "<Label=the brick, after a while it will be restored.\n; Left=10><Label=Also, you can't break fake bricks, bricks\n; Left=10><Label=with the ladder or rope on it.\n; Left=10>" +
                "<Image=StaticElements.Beton; Width=48; Height=48; Left=10><Label= - concrete. It is like a brick, but it can't\n;><Label=be a fake and you can't break it.\n; Left=10>" +
                "<Image=StaticElements.Ladder; Width=48; Height=48; Left=10><Label= - ladder. You can run upstairs only on it.\n;><Image=StaticElements.Rope; Width=48; Height=48; Left=10>" +
                "<Label= - rope. You can move to the left and right\n;><Label=on it. Also, you can jump down.\n\n; Left=10><Label=Control:\n; Left=10><Image=Joystick.JoystickBack; Width=200; Height=200;" +
                " Left=10><Image=Joystick.JoystickFront; Width=200; Height=200; Left=10><Label=\n\n - joystick. Drag the internal circle\n;><Label=aside to run the way you want.\n\n; Left=210>" +
                "<Image=Control.Left; Width=200; Height=200; Left=10><Label=\n\n - this button is used for digging\n; Left=210><Label=to the left.\n\n; Left=210><Image=Control.Right; Width=200; Height=200; Left=10>" +
                "<Label=\n\n - this button is used for digging\n;Left=210><Label=to the right.\n\n; Left=210><Label=Also, you can drag the screen to explore the\n;Left=10><Label=level.;Left=10><Label=\n\n" +
                "I wish you enjoying the game!;Left=150>");

            // Экран "Settings".
            SettingsScreen settingsScreen = new SettingsScreen(Textures, screenManager, new Button("BackButton", "ButtonFree", "ButtonFree",
                                                    "ButtonFree", Textures, ScreenRect, MenuFont, "Back", BUTTON_TIME_INTERVAL, settings),
                                                   new Label(MenuFont, 30, "Settings"), ScreenRect, MenuFont, 48, GameFont, 24, "Background", "Black",
                                                   new CheckBox(Textures, "Settings", "SoundOn", "Settings", "SoundOff", settings),
                                                   new CheckBox(Textures, "Settings", "VibroOn", "Settings", "VibroOff", settings),
                                                   new CheckBox(Textures, "Settings", "ResetOn", "Settings", "ResetOff", settings), settings, Sounds);

            // Registry of screens by name; the keys must match the strings the screens were given
            // for navigation above, such as "StopMenuScreen" and "LevelSelectScreen".
            Dictionary<string, IScreen> screens = new Dictionary<string, IScreen>();

            screens.Add("GameScreen", gameScreen);
            screens.Add("StopMenuScreen", stopMenuScreen);
            screens.Add("ExitConfirmationScreen", exitConfirmationScreen);
            screens.Add("MainMenuScreen", mainMenuScreen);
            screens.Add("LevelSelectScreen", selectLevelScreen);
            screens.Add("AboutScreen", aboutScreen);
            screens.Add("HelpScreen", helpScreen);
            // Dictionary.Add throws on a repeated key, so registering two screens under one name
            // would stop LoadContent at this point.
            screens.Add("SettingsScreen", settingsScreen);
            // The registry is handed over before the first screen is chosen by name.
            screenManager.SetScreens(screens);
            // The game opens on the main menu, not on the game screen.
            screenManager.SetCurrentScreen("MainMenuScreen");
        }
        /// <summary>
        /// Nothing extra is released here; loaded assets stay with the Content manager.
        /// </summary>
        protected override void UnloadContent()
        {
        }
        protected override void Update(GameTime gameTime)
        {
            // The current screen updates first, so if it raises the exit flag during this update,
            // the game quits in the same frame.
            screenManager.CurrentScreen.Update(gameTime);
            
            // Выход
            if (screenManager.ExitGame)
            {
                // Settings are saved before Exit, so changes made during the session are written
                // before the game shuts down.
                settings.Save();
                Exit();
            }
            base.Update(gameTime);
        }
        protected override void Draw(GameTime gameTime)
        {
            // The frame is cleared to black first, so any area the screen leaves undrawn shows
            // black.
            GraphicsDevice.Clear(Color.Black);
            // Begin and End must stay paired around all sprite drawing; the current screen draws
            // into this single batch.
            SpriteBatch.Begin();
            screenManager.CurrentScreen.Draw(SpriteBatch);          
            SpriteBatch.End();
            base.Draw(gameTime);
        }
        protected override void OnDeactivated(object sender, EventArgs args)
        {
            // Only the game screen is paused on deactivation; menu screens are left as they are.
            if (screenManager.CurrentScreen == gameScreen)
            {
                // Ставим игровой экран на паузу.
                gameScreen.Deactivate();
            }            
            // The base call still runs, so the framework's own deactivation handling happens after
            // the pause.
            base.OnDeactivated(sender, args);
        }            

    
        #region Правила и константы игры.

        // Ширина уровня, должна быть больше ширины экрана.
        private const int WORLD_WIDTH = 1536;

        // Высота уровня, должна быть больше высоты экрана.
        private const int WORLD_HEIGHT = 768;

        // Временной интервал между обновлениями кадров кнопки.
        private const int BUTTON_TIME_INTERVAL = 200;
        #endregion

        #region Графика и звуки.

        // Контроллер графики.
        private GraphicsDeviceManager Graphics;

        // Пакетный менеджер спрайтов.
        private SpriteBatch SpriteBatch;

        // Экран для вывода графики.
        private Rectangle ScreenRect;

        #endregion

        #region Менеджеры ресурсов, уровней и экранов.

        // Экран игрового поля.
        private GameScreen gameScreen;

        // Менеджер звуков.
        private Audio Sounds;

        // Менеджер текстур.
        private AnimatedTextures Textures;



        // Менеджер уровней.
        private LevelsManager Levels;
        
        // Каталог шрифтов.
        private SpriteFont GameFont;
        private SpriteFont MenuFont;
        private SpriteFont AboutFont;

        // Менеджер экранов.
        private ScreenManager screenManager;
        #endregion

        #region Настройки игры.

        // Настройки игры.
        private Settings settings;        
        #endregion
    }

    // Менеджер аудио.
    public class Audio
    {
        // Конструктор.
        public Audio(ref SoundEffectInstance[] sounds, ref string[] names, Settings settings)
        {
            // The two arrays are parallel: Sounds[i] is the instance for Names[i]. For example,
            // index 0 pairs the gold instance with "Gold", so both arrays must keep the same order
            // and length.
            Sounds = sounds;
            Names = names;
            // Kept so that starting playback can check the sound on/off setting at the moment of
            // each call.
            this.settings = settings;
        }

        // Метод паузы всех звуков.
        public void PauseAll()
        {
            // Only instances that are currently playing are paused; stopped ones are left alone,
            // so ResumeAll will not start them.
            for (int i = 0; i < Sounds.Length; i++)
            {
                if (Sounds[i].State == SoundState.Playing) pause(i);
            }
        }

        // Метод включения всех звуков, которые были включены до постановки на паузу.
        public void ResumeAll()
        {
            for (int i = 0; i < Sounds.Length; i++)
            {
                // Paused sounds are resumed through play, which checks SoundOn, so if sound was
                // switched off while paused, they stay paused.
                if (Sounds[i].State == SoundState.Paused) play(i);
            }
        }

        // Сбрасывает состояния звуков.
        public void Reset()
        {
            // Every instance is stopped whatever its state; since ResumeAll only restarts paused
            // ones, nothing comes back after a Reset.
            foreach(SoundEffectInstance sound in Sounds)
            {
                sound.Stop();
            }
        }

        // Включает звук по индексу.
        private void play(int soundIndex)
        {
            // With sound switched off, the call does nothing, so a sound that is off is never
            // started or resumed through this class.
            if(settings.SoundOn) Sounds[soundIndex].Play();
            
        }

        // Ставит на паузу звук по индексу.
        private void pause(int soundIndex)
        {
            // Repeats the Playing check, so Pause by name has no effect on a sound that is stopped
            // or already paused.
            if (Sounds[soundIndex].State == SoundState.Playing) Sounds[soundIndex].Pause();
        }

        // Останавливает звук по индексу.
        private void stop(int soundIndex)
        {
            // Stop is called without checking the state first.
            Sounds[soundIndex].Stop();
        }

        // Включает звук по имени.
        public void Play(string soundName)
        {
            int soundsIndex = 0;
            // Linear search with an empty loop body. It stops at the first exact, case-sensitive
            // match, so a repeated name always resolves to its first index.
            for (soundsIndex = 0; soundsIndex < Names.Length && Names[soundsIndex] != soundName; soundsIndex++);
            // An unknown name leaves the index equal to Names.Length, and the method returns
            // without playing anything. For example, "Gold" finds index 0, but "gold" matches
            // nothing and plays no sound.
            if (soundsIndex == Names.Length) return;

            play(soundsIndex);
        }

        // Ставит на паузу звук по имени.
        public void Pause(string soundName)
        {
            int soundsIndex;
            // Поиск индекса массива звуков соответствующего названию.
            for (soundsIndex = 0; soundsIndex < Names.Length && Names[soundsIndex] != soundName; soundsIndex++);
            // Same search as in Play; a name that is not in the array is ignored instead of
            // throwing.
            if (soundsIndex == Names.Length) return; // В случае неудачного поиска выходим из метода.

            pause(soundsIndex);
        }

        // Останавливает звук по имени.
        public void Stop(string soundName)
        {
            int soundsIndex;
            // Поиск индекса массива звуков соответствующего названию.
            for (soundsIndex = 0; soundsIndex < Names.Length && Names[soundsIndex] != soundName; soundsIndex++) ;
            // Same search again; the three lookups must stay in step if the way names are matched
            // ever changes.
            if (soundsIndex == Names.Length) return; // В случае неудачного поиска выходим из метода.

            stop(soundsIndex);
        }

        // Массив звуков.
        private SoundEffectInstance[] Sounds;

        // Настройки игры.
        Settings settings;

        // Массив названий звуков.
        private string[] Names;
    }

    
}
