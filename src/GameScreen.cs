/*
 * Runs one level of the game. LoadLevel turns the level map into a grid of GameElement cells with
 * a row of border cells under it, and pulls out the hero, the gangsters and the gold as separate
 * elements. Each Update reads touch gestures, scrolls the view, turns the joystick into a
 * PlayerAction and calls Play. Play moves the hero by the grid rules in Move, digs bricks,
 * collects gold, steps each gangster through its states (active, stuck, climbing out, flashing),
 * then advances brick timers and checks for a lost life or a finished level. Bricks and gangsters
 * keep their own state in State1, ElapsedTime2 and Value2.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace Lode_Runner
{
    // Игровой экран: уровень, герой, бандиты и управление
    public class GameScreen : IScreen
    {
        // Уровень: 32 x 15 клеток по 48 пикселей, под ними ряд нижней границы
        private const int CELL = 48;
        /// <summary>
        /// The world is COLUMNS * CELL = 1536 pixels wide and (ROWS + 1) * CELL = 768 pixels high
        /// with the border row; Update clamps the scroll offset against these sizes.
        /// </summary>
        private const int COLUMNS = 32;
        private const int ROWS = 15;

        // Скорости в пикселях за кадр (50 кадров в секунду)
        private const int HERO_SPEED = 4;
        /// <summary>
        /// Both speeds are multiplied by a factor from Settings. Step moves at most this many
        /// pixels toward a cell boundary and stops on it, so the result always lands exactly on
        /// boundaries.
        /// </summary>
        private const int GANGSTER_SPEED = 3;

        // Длительности в миллисекундах
        private const int HOLE_TIME = 5000;
        /// <summary>
        /// A hole stays open for HOLE_TIME, counted in the brick's ElapsedTime2 from the moment its
        /// dissolve animation ends. A gangster in a hole may climb out after STUCK_TIME, but only
        /// while the hole is still open.
        /// </summary>
        private const int STUCK_TIME = 3000;
        private const int FLASHING_TIME = 1500;
        /// <summary>
        /// CarryGold acts only once a gangster's ElapsedTime2 reaches CARRY_TIME. Pickups, drops
        /// and the gangster's state changes all reset that timer.
        /// </summary>
        private const int CARRY_TIME = 4000;

        /// <summary>
        /// Points for each chest, for finishing a level, and for each gangster caught in a hole or
        /// walled in and respawned.
        /// </summary>
        private const int GOLD_SCORE = 250;
        private const int LEVEL_SCORE = 1500;
        private const int GANGSTER_SCORE = 75;

        /// <summary>
        /// Sizes in pixels of the on-screen stick and the two dig buttons, which the constructor
        /// places at the screen's bottom corners.
        /// </summary>
        private const int JOYSTICK_SIZE = 200;
        private const int BUTTON_SIZE = 120;
        private const int JOYSTICK_ALPHA = 128;

        // Состояния кирпича (State1)
        private const int BRICK_WHOLE = 0, BRICK_DESTROYING = 1, BRICK_HOLE = 2, BRICK_RECOVERING = 3;
        // Состояния бандита (State1)
        private const int ACTIVE = 0, STUCK = 1, CLIMBING_OUT = 2, FLASHING = 3;

        // Действие по положению джойстика (см. Joystick.GetJoystickState)
        private static readonly PlayerAction[] directions = { PlayerAction.Nothing,
            PlayerAction.Right, PlayerAction.Right, PlayerAction.Up, PlayerAction.Up, PlayerAction.Up, PlayerAction.Left,
            PlayerAction.Left, PlayerAction.Left, PlayerAction.Down, PlayerAction.Down, PlayerAction.Down, PlayerAction.Right };

        private Settings settings;
        private Audio sounds;
        private AnimatedTextures textures;
        /// <summary>
        /// Values for a new game. Active copies them into lives and score only when it is given a
        /// level number.
        /// </summary>
        private int startLives;
        private int startScore;
        /// <summary>
        /// Texture set for plain cells and chests. The border row uses bottomBorderAnimationName
        /// from it.
        /// </summary>
        private string texturesName;
        private string bottomBorderAnimationName;
        private SpriteFont font;
        private ScreenManager screenManager;
        private string stopMenuScreenName;
        private string mainMenuScreenName;
        private LevelsManager levels;
        private Joystick joystick;
        private Rectangle screenRect;
        /// <summary>
        /// Reused every frame: Update refills it from TouchPanel, then passes it by ref to the
        /// joystick before reading drags from it.
        /// </summary>
        private List<GestureSample> gestures;
        /// <summary>
        /// Picks the top-row column where a walled-in gangster reappears.
        /// </summary>
        private Random random;

        internal int lives;
        internal int score;
        // Смещение обзора уровня
        internal Point offset;

        // Клетки уровня по рядам, последний ряд - нижняя граница
        internal GameElement[] cells;
        internal GameElement hero;
        internal List<GameElement> gangsters;
        // Золото на уровне и золото, которое несут бандиты
        internal List<GameElement> gold;
        /// <summary>
        /// Maps each gangster to the chest it carries. CarryGold and DropGold move a chest between
        /// gold and this map, and TakeGold removes it from gold, so gold.Count + carried.Count is
        /// the number of chests still to collect.
        /// </summary>
        internal Dictionary<GameElement, GameElement> carried;
        /// <summary>
        /// Latches true on the hero's first step in a level and is reset only by LoadLevel. Until
        /// it is set, active gangsters stand still.
        /// </summary>
        private bool heroMoved;
        /// <summary>
        /// Set when a gangster touches the hero or a regrowing brick closes on him. Play checks it
        /// only after all updates of the frame have run.
        /// </summary>
        private bool heroLost;

        public GameScreen(Settings settings, Audio sounds, AnimatedTextures textures, int screenWidth, int screenHeight, int lives, int score,
                          string texturesName, string bottomBorderAnimationName, SpriteFont font, ScreenManager screenManager,
                          string stopMenuScreenName, string mainMenuScreenName, LevelsManager levels, Joystick joystick)
        {
            this.settings = settings;
            this.sounds = sounds;
            this.textures = textures;
            this.startLives = lives;
            this.startScore = score;
            this.texturesName = texturesName;
            this.bottomBorderAnimationName = bottomBorderAnimationName;
            this.font = font;
            this.screenManager = screenManager;
            this.stopMenuScreenName = stopMenuScreenName;
            this.mainMenuScreenName = mainMenuScreenName;
            this.levels = levels;
            this.joystick = joystick;
            this.screenRect = new Rectangle(0, 0, screenWidth, screenHeight);
            this.gestures = new List<GestureSample>();
            this.random = new Random();
            // Created once and cleared by every LoadLevel, unlike gold and gangsters, which get
            // new lists.
            this.carried = new Dictionary<GameElement, GameElement>();

            // The stick sits 20 pixels from the bottom-left corner, and the buttons sit side by
            // side at the bottom right. On an 800-pixel-wide screen, button A spans X 520..640 and
            // button B spans 660..780.
            joystick.ControlSize = JOYSTICK_SIZE;
            joystick.Placement = new Rectangle(20, screenHeight - JOYSTICK_SIZE - 20, JOYSTICK_SIZE, JOYSTICK_SIZE);
            joystick.ButtonAPlacement = new Rectangle(screenWidth - 2 * BUTTON_SIZE - 40, screenHeight - BUTTON_SIZE - 20, BUTTON_SIZE, BUTTON_SIZE);
            joystick.ButtonBPlacement = new Rectangle(screenWidth - BUTTON_SIZE - 20, screenHeight - BUTTON_SIZE - 20, BUTTON_SIZE, BUTTON_SIZE);
        }

        // Номер уровня - новая игра, "Restart" - уровень заново, без данных - продолжение игры
        public void Active(params object[] data)
        {
            // Set on every activation, because other screens, such as the main menu, replace
            // TouchPanel.EnabledGestures with their own.
            TouchPanel.EnabledGestures = joystick.Gestures();
            // Coming back from the pause menu passes no data, so the sounds resume and the level
            // keeps its exact state.
            if (data == null || data.Length == 0)
            {
                sounds.ResumeAll();
                return;
            }
            // A first item that is not an int, such as "Restart", keeps lives and score and
            // reloads the current level. Only an int also resets them and selects that level.
            sounds.Reset();
            if (data[0] is int)
            {
                lives = startLives;
                score = startScore;
                levels.SetCurrentLevel((int)data[0]);
            }
            LoadLevel();
        }

        // Пауза
        public void Deactivate()
        {
            sounds.PauseAll();
            screenManager.SendData(this);
            screenManager.SetCurrentScreen(stopMenuScreenName);
        }

        private void LoadLevel()
        {
            int[] map = null;
            // If no map can be loaded, the game ends at once and the grid is left as it was.
            if (!levels.TryLoadLevel(ref map))
            {
                EndGame();
                return;
            }
            // Each level gets new lists, so elements from the last level are dropped. The extra
            // row at the bottom is filled with Beton for the border, so falling always stops
            // there.
            cells = new GameElement[(ROWS + 1) * COLUMNS];
            gold = new List<GameElement>();
            gangsters = new List<GameElement>();
            carried.Clear();
            heroMoved = false;
            heroLost = false;
            for (int i = 0; i < cells.Length; i++)
            {
                // Cell i lies in column i % COLUMNS and row i / COLUMNS. For example, i = 70 gives
                // column 6 and row 2, a rectangle at (288, 96).
                Rectangle rect = new Rectangle(i % COLUMNS * CELL, i / COLUMNS * CELL, CELL, CELL);
                ElementsType type = i < ROWS * COLUMNS ? (ElementsType)map[i] : ElementsType.Beton;
                if (type == ElementsType.Gold) gold.Add(CreateElement(type, rect, texturesName, "Gold"));
                if (type == ElementsType.Gangster) gangsters.Add(CreateElement(type, rect, "GangsterAnimation", "Falling"));
                if (type == ElementsType.Hero) hero = CreateElement(type, rect, "HeroAnimation", "Falling");
                // Gold, gangsters and the hero become their own elements, and their map cells turn
                // Empty, so the grid holds only terrain.
                if (type == ElementsType.Gold || type == ElementsType.Gangster || type == ElementsType.Hero) type = ElementsType.Empty;

                // Bricks and FalseBricks share the brick animation, but only real Bricks get the
                // handler for digging and regrowth. WinLadder keeps its type and is drawn as
                // Empty, so nothing treats it as a ladder until TakeGold converts it.
                if (type == ElementsType.Brick || type == ElementsType.FalseBrick)
                    cells[i] = CreateElement(type, rect, "BrickAnimation", "Brick");
                else if (i >= ROWS * COLUMNS)
                    cells[i] = CreateElement(type, rect, texturesName, bottomBorderAnimationName);
                else
                    cells[i] = CreateElement(type, rect, texturesName, type == ElementsType.WinLadder ? "Empty" : type.ToString());
                if (type == ElementsType.Brick) cells[i].AnimationFinished += BrickAnimationFinished;
            }
        }

        private GameElement CreateElement(ElementsType type, Rectangle rect, string textureName, string animationName)
        {
            GameElement element = new GameElement(type, 0, rect, textures, textureName, animationName);
            // Runs one Update with an empty GameTime and the current screen Location before any
            // frame has played.
            element.Update(new GameTime(), Location(element), false);
            return element;
        }

        public void Update(GameTime gameTime)
        {
            // The phone's Back key pauses the game, and the rest of the frame is skipped.
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
            {
                Deactivate();
                return;
            }
            // Every pending gesture is drained here each frame. The joystick sees the list first,
            // then the drag loop below reads the same list.
            gestures.Clear();
            while (TouchPanel.IsGestureAvailable)
                gestures.Add(TouchPanel.ReadGesture());
            joystick.Update(gameTime, ref gestures);

            // Перетаскивание обзора, уровень всегда закрывает экран
            foreach (GestureSample gesture in gestures)
                if (gesture.GestureType == GestureType.FreeDrag)
                {
                    offset.X += (int)gesture.Delta.X;
                    offset.Y += (int)gesture.Delta.Y;
                }
            // Keeps the offset between the screen size minus the world size and zero, so the world
            // always covers the screen. On an 800x480 screen, X stays within -736..0 and Y within
            // -288..0.
            offset.X = Math.Min(0, Math.Max(screenRect.Width - COLUMNS * CELL, offset.X));
            offset.Y = Math.Min(0, Math.Max(screenRect.Height - (ROWS + 1) * CELL, offset.Y));

            // joystick.State indexes the directions table, where 0 means no direction.
            PlayerAction action = directions[joystick.State];
            // A pressed dig bit overrides the stick. When both bits are set, DigRight wins because
            // it is checked last.
            if ((joystick.ButtonsState & 0x01) != 0) action = PlayerAction.DigLeft;
            if ((joystick.ButtonsState & 0x02) != 0) action = PlayerAction.DigRight;
            Play(gameTime, action);
        }

        // Один кадр игры
        internal void Play(GameTime gameTime, PlayerAction action)
        {
            // The hero moves before digging and collecting, so Dig and TakeGold see the position
            // after this frame's step.
            bool moved = Move(hero, action, HERO_SPEED * settings.GameSpeed);
            heroMoved |= moved;
            if (action == PlayerAction.DigLeft) Dig(-1);
            if (action == PlayerAction.DigRight) Dig(1);
            TakeGold();
            hero.Update(gameTime, Location(hero), !moved);

            foreach (GameElement gangster in gangsters)
            {
                // Milliseconds is only the millisecond component of the elapsed TimeSpan, about 20
                // at 50 frames a second. Flashing gangsters are passed false for the last argument
                // even when they stand still.
                moved = UpdateGangster(gangster, gameTime.ElapsedGameTime.Milliseconds);
                gangster.Update(gameTime, Location(gangster), !moved && gangster.State1 != FLASHING);
                // Contact means both coordinates differ by less than 36 pixels, three quarters of
                // a cell. The loop keeps going after a contact, so every gangster is still
                // updated.
                if (Math.Abs(gangster.WorldRect.X - hero.WorldRect.X) < CELL * 3 / 4 && Math.Abs(gangster.WorldRect.Y - hero.WorldRect.Y) < CELL * 3 / 4)
                    heroLost = true;
            }

            foreach (GameElement cell in cells)
            {
                // Яма зарастает через некоторое время
                if (cell.State1 == BRICK_HOLE && (cell.ElapsedTime2 += gameTime.ElapsedGameTime.Milliseconds) >= HOLE_TIME)
                {
                    // Only open holes count time. BrickAnimationFinished zeroes ElapsedTime2 when
                    // the hole opens, and the regrowth animation's end makes the brick whole
                    // again.
                    cell.State1 = BRICK_RECOVERING;
                    cell.ChangeAnimation("BrickRecovering");
                }
                cell.Update(gameTime, Location(cell), false);
            }
            foreach (GameElement chest in gold)
                chest.Update(gameTime, Location(chest), true);

            // A lost life takes priority over completion in the same frame. A level is complete
            // when no chest is left on the ground or carried and the hero's Y is 0, the top row,
            // which he reaches by the exit ladders.
            if (heroLost)
                LoseLife();
            else if (gold.Count + carried.Count == 0 && hero.WorldRect.Y == 0)
                CompleteLevel();
        }

        #region Перемещения по правилам уровня

        private static int Column(GameElement element)
        {
            // Rounds to the nearest column: X = 71 gives (71 + 24) / 48 = 1, while X = 72 gives 2.
            // Row does the same with Y.
            return (element.WorldRect.X + CELL / 2) / CELL;
        }

        private static int Row(GameElement element)
        {
            return (element.WorldRect.Y + CELL / 2) / CELL;
        }

        /// <summary>
        /// Adding the scroll offset to the world position gives the screen position for drawing.
        /// </summary>
        private Point Location(GameElement element)
        {
            return new Point(element.WorldRect.X + offset.X, element.WorldRect.Y + offset.Y);
        }

        // Тип клетки, за краями уровня - бетон
        private ElementsType TypeAt(int col, int row)
        {
            // Row ROWS is allowed so the Beton border row can be read. Anything further out is
            // also reported as Beton.
            if (col < 0 || col >= COLUMNS || row < 0 || row > ROWS) return ElementsType.Beton;
            return cells[row * COLUMNS + col].Type;
        }

        // Сквозь бетон и целый кирпич не пройти
        private bool IsSolid(int col, int row)
        {
            ElementsType type = TypeAt(col, row);
            // A Brick blocks only while it is whole or still dissolving; an open or regrowing hole
            // can be passed. This relies on the order WHOLE < DESTROYING < HOLE < RECOVERING.
            // FalseBrick never blocks.
            return type == ElementsType.Beton || (type == ElementsType.Brick && cells[row * COLUMNS + col].State1 <= BRICK_DESTROYING);
        }

        // Можно ли стоять на клетке: кирпич, бетон, лестница или бандит в яме
        private bool IsGround(int col, int row, GameElement who)
        {
            // Solid cells and ladders carry any character.
            if (IsSolid(col, row) || TypeAt(col, row) == ElementsType.Ladder) return true;
            // A stuck gangster is ground for everyone except itself. A gangster also stands on the
            // hole recorded in its own Value2, index plus one, so after climbing out it does not
            // drop straight back in. Zero means no hole and can never match, because the stored
            // value is at least 1.
            foreach (GameElement gangster in gangsters)
                if (gangster != who && gangster.State1 == STUCK && Column(gangster) == col && Row(gangster) == row) return true;
            // Яма, из которой бандит только что выбрался
            return who.Value2 == row * COLUMNS + col + 1;
        }

        private static void Step(ref int value, int target, int speed)
        {
            // Moves value toward target by at most speed and never past it. With value 40, target
            // 48 and speed 6, the result is 46, then 48 on the next call.
            value += Math.Max(-speed, Math.Min(speed, target - value));
        }

        // Шаг героя или бандита; персонаж встаёт в ряд или колонку, прежде чем свернуть
        private bool Move(GameElement who, PlayerAction action, int speed)
        {
            // The starting point is kept so the method can report whether anything moved.
            Point start = who.WorldRect.Location;
            int col = Column(who), row = Row(who);
            bool alignedX = who.WorldRect.X % CELL == 0, alignedY = who.WorldRect.Y % CELL == 0;
            ElementsType here = TypeAt(col, row);
            // Checks both rows the body overlaps, so a character between two cells counts as on a
            // ladder when either cell is one.
            bool onLadder = TypeAt(col, who.WorldRect.Y / CELL) == ElementsType.Ladder || TypeAt(col, (who.WorldRect.Y + CELL - 1) / CELL) == ElementsType.Ladder;
            bool onRope = alignedY && here == ElementsType.Rope;

            // The character falls unless it is on a ladder, hanging aligned on a rope, or standing
            // aligned on ground. When it is off a column, it first slides onto the nearest column,
            // then drops to the next row boundary, for example from Y = 10 to 48.
            if (!onLadder && !onRope && !(alignedY && IsGround(col, row + 1, who)))
            {
                // Падение
                if (!alignedX)
                    Step(ref who.WorldRect.X, col * CELL, speed);
                else
                {
                    Step(ref who.WorldRect.Y, (who.WorldRect.Y / CELL + 1) * CELL, speed);
                    who.ChangeAnimation("Falling");
                }
            }
            else if (action == PlayerAction.Left || action == PlayerAction.Right)
            {
                int dir = action == PlayerAction.Left ? -1 : 1;
                // A sideways move first finishes aligning to the row. Whether the next cell is
                // solid is checked only when the character is aligned on X, because in mid-cell
                // the target is just the current cell's boundary.
                if (!alignedY)
                    Step(ref who.WorldRect.Y, row * CELL, speed);
                else if (!alignedX || !IsSolid(col + dir, row))
                {
                    // The target is the next column boundary in the chosen direction. From X = 50,
                    // right gives 98 / 48 * 48 = 96 and left gives 49 / 48 * 48 = 48; from an
                    // aligned X = 48, left gives 0.
                    Step(ref who.WorldRect.X, (who.WorldRect.X + (dir > 0 ? CELL : -1)) / CELL * CELL, speed);
                    // The animation depends on the cell now under the character, with "Left" or
                    // "Right" from the action name appended.
                    who.ChangeAnimation((TypeAt(Column(who), row) == ElementsType.Rope ? "RopeRunning" : "Run") + action.ToString());
                }
            }
            else if (action == PlayerAction.Up && onLadder)
            {
                // Climbing first centres the character on the column. While it is not aligned on a
                // row, it keeps climbing without checking the cell above.
                if (!alignedX)
                    Step(ref who.WorldRect.X, col * CELL, speed);
                else if (!alignedY || !IsSolid(col, row - 1))
                {
                    // (Y - 1) / CELL * CELL is the next boundary above: Y = 100 gives 96, and Y =
                    // 96 gives 48.
                    Step(ref who.WorldRect.Y, (who.WorldRect.Y - 1) / CELL * CELL, speed);
                    who.ChangeAnimation("ClimbStairs");
                }
            }
            else if (action == PlayerAction.Down && (onLadder || onRope || TypeAt(col, row + 1) == ElementsType.Ladder))
            {
                // Down works on a ladder, from a rope, or onto a ladder below. Leaving a rope
                // toward a cell that is not a ladder plays the falling animation, and the next
                // frame's fall check takes over.
                if (!alignedX)
                    Step(ref who.WorldRect.X, col * CELL, speed);
                else if (!alignedY || !IsSolid(col, row + 1))
                {
                    Step(ref who.WorldRect.Y, (who.WorldRect.Y / CELL + 1) * CELL, speed);
                    who.ChangeAnimation(onLadder || TypeAt(col, row + 1) == ElementsType.Ladder ? "ClimbStairs" : "Falling");
                }
            }
            // Callers use this to choose the idle argument of Update. For the hero, it also wakes
            // the gangsters through heroMoved.
            return who.WorldRect.Location != start;
        }

        #endregion

        #region Кирпичи

        // Выкопать кирпич внизу слева (-1) или справа (1) от героя
        private void Dig(int dir)
        {
            // The hero needs to be aligned on a row and standing on ground, with an Empty cell
            // beside him and a whole Brick under that cell. The column is rounded, so no
            // horizontal alignment is needed, and FalseBrick or Beton cannot be dug.
            int col = Column(hero), row = Row(hero);
            if (hero.WorldRect.Y % CELL != 0 || !IsGround(col, row + 1, hero) || TypeAt(col + dir, row) != ElementsType.Empty ||
                TypeAt(col + dir, row + 1) != ElementsType.Brick || cells[(row + 1) * COLUMNS + col + dir].State1 != BRICK_WHOLE) return;
            // For example, a hero in column 5, row 3 digging left takes index 4 * 32 + 4 = 132.
            GameElement brick = cells[(row + 1) * COLUMNS + col + dir];
            brick.State1 = BRICK_DESTROYING;
            brick.ChangeAnimation("BrickDestroying");
            sounds.Play("Digging");
        }

        /// <summary>
        /// The brick's State1 tells which animation just ended: dissolving leaves an open hole with
        /// its timer at zero, and regrowing makes the brick whole again.
        /// </summary>
        private void BrickAnimationFinished(GameElement brick)
        {
            if (brick.State1 == BRICK_DESTROYING)
            {
                brick.State1 = BRICK_HOLE;
                brick.ElapsedTime2 = 0;
                brick.ChangeAnimation("Empty");
            }
            else if (brick.State1 == BRICK_RECOVERING)
            {
                brick.State1 = BRICK_WHOLE;
                brick.ChangeAnimation("Brick");
                // Замурованные
                if (brick.WorldRect.Contains(hero.WorldRect.Center)) heroLost = true;
                // A gangster whose centre lies inside the closed brick is respawned. A hero there
                // only has heroLost set.
                foreach (GameElement gangster in gangsters)
                    if (brick.WorldRect.Contains(gangster.WorldRect.Center)) Regenerate(gangster);
            }
        }

        #endregion

        #region Золото

        // Сундук в клетке, где стоит персонаж
        private GameElement ChestAt(GameElement who)
        {
            // A chest is found only when its rectangle contains the character's centre point, that
            // is, once the character is at least half way into the cell.
            return gold.Find(chest => chest.WorldRect.Contains(who.WorldRect.Center));
        }

        private void TakeGold()
        {
            GameElement chest = ChestAt(hero);
            if (chest == null) return;
            gold.Remove(chest);
            score += GOLD_SCORE;
            sounds.Play("Gold");
            // The exit ladders appear only when no chest is left on the ground or carried. If a
            // gangster still holds one, they appear after that chest is dropped and collected.
            if (gold.Count + carried.Count > 0) return;
            // Появляется лестница выхода
            foreach (GameElement cell in cells)
                if (cell.Type == ElementsType.WinLadder)
                {
                    // The type changes to a real Ladder, so TypeAt, Move and LeadsTo begin
                    // treating these cells as ladders.
                    cell.Type = ElementsType.Ladder;
                    cell.ChangeAnimation("Ladder");
                }
            sounds.Play("Exit");
        }

        // Бандит бросает золото, если оно у него есть
        private void DropGold(GameElement gangster, int col, int row)
        {
            GameElement chest;
            // A gangster without a chest drops nothing.
            if (!carried.TryGetValue(gangster, out chest)) return;
            carried.Remove(gangster);
            // The chest goes into the given cell. Callers pass the cell above the gangster, or a
            // free cell on a floor chosen by CarryGold.
            chest.WorldRect.Location = new Point(col * CELL, row * CELL);
            gold.Add(chest);
        }

        // Время от времени бандит подбирает золото на своём пути и позже бросает его
        private void CarryGold(GameElement gangster)
        {
            // Runs only on frames when an active gangster moves, and nothing happens until
            // CARRY_TIME has passed since its timer was last reset.
            if (gangster.ElapsedTime2 < CARRY_TIME) return;
            int col = Column(gangster), row = Row(gangster);
            if (carried.ContainsKey(gangster))
            {
                // A carried chest is dropped only on an aligned Empty cell with a solid cell below
                // and no other chest there.
                if (gangster.WorldRect.X % CELL != 0 || gangster.WorldRect.Y % CELL != 0 || TypeAt(col, row) != ElementsType.Empty ||
                    !IsSolid(col, row + 1) || ChestAt(gangster) != null) return;
                DropGold(gangster, col, row);
                gangster.ElapsedTime2 = 0;
                return;
            }
            // A gangster without a chest picks up the one under its centre, moving it from gold to
            // carried.
            GameElement found = ChestAt(gangster);
            if (found == null) return;
            gold.Remove(found);
            carried.Add(gangster, found);
            gangster.ElapsedTime2 = 0;
        }

        #endregion

        #region Бандиты

        private bool UpdateGangster(GameElement gangster, int elapsed)
        {
            int speed = GANGSTER_SPEED * settings.GangsterSpeed;
            // ElapsedTime2 is the gangster's single timer, read by the flashing, stuck and carry
            // rules. Each of them resets it on its own transitions.
            gangster.ElapsedTime2 += elapsed;
            switch (gangster.State1)
            {
                // After a respawn the gangster flashes in place for FLASHING_TIME, then becomes
                // active and starts falling.
                case FLASHING:
                    if (gangster.ElapsedTime2 >= FLASHING_TIME)
                    {
                        gangster.State1 = ACTIVE;
                        gangster.ChangeAnimation("Falling");
                    }
                    return false;
                case STUCK:
                    // It climbs out only once STUCK_TIME has passed and its hole, at index Value2
                    // - 1, is still open. If the brick is already regrowing, it stays put until
                    // the brick closes and Regenerate respawns it.
                    if (gangster.ElapsedTime2 >= STUCK_TIME && cells[gangster.Value2 - 1].State1 == BRICK_HOLE)
                        gangster.State1 = CLIMBING_OUT;
                    return false;
                case CLIMBING_OUT:
                    // Выбирается в клетку над ямой
                    int top = ((gangster.Value2 - 1) / COLUMNS - 1) * CELL;
                    Step(ref gangster.WorldRect.Y, top, speed);
                    gangster.ChangeAnimation("ClimbStairs");
                    // On reaching the top, the gangster becomes active with its timer reset.
                    // Value2 still names the hole, so IsGround keeps it as ground while the
                    // gangster stays in that column.
                    if (gangster.WorldRect.Y == top)
                    {
                        gangster.State1 = ACTIVE;
                        gangster.ElapsedTime2 = 0;
                    }
                    return true;
            }
            // Active gangsters do not move until the hero has moved in this level.
            if (!heroMoved) return false;

            bool moved = Move(gangster, Chase(gangster), speed);
            int col = Column(gangster), row = Row(gangster), index = row * COLUMNS + col;
            // (Value2 - 1) % COLUMNS is the column of the recorded hole. Once the gangster leaves
            // that column, the hole stops counting as ground for it.
            if (gangster.Value2 != 0 && (gangster.Value2 - 1) % COLUMNS != col) gangster.Value2 = 0;
            CarryGold(gangster);

            // Попал в яму
            if (gangster.WorldRect.X % CELL == 0 && gangster.WorldRect.Y % CELL == 0 && cells[index].Type == ElementsType.Brick && cells[index].State1 >= BRICK_HOLE)
            {
                // An aligned gangster inside an open or regrowing hole becomes stuck and records
                // the hole as index plus one. The player scores, and any carried chest lands in
                // the cell above.
                gangster.State1 = STUCK;
                gangster.ElapsedTime2 = 0;
                gangster.Value2 = index + 1;
                score += GANGSTER_SCORE;
                DropGold(gangster, col, row - 1);
            }
            return moved;
        }

        // Замурованный бандит появляется в свободной клетке верхнего ряда
        private void Regenerate(GameElement gangster)
        {
            score += GANGSTER_SCORE;
            DropGold(gangster, Column(gangster), Row(gangster) - 1);
            // Collects every column whose top-row cell is Empty and places the gangster in one of
            // them at random.
            List<int> free = new List<int>();
            for (int col = 0; col < COLUMNS; col++)
                if (TypeAt(col, 0) == ElementsType.Empty) free.Add(col);
            gangster.WorldRect.Location = new Point(free[random.Next(free.Count)] * CELL, 0);
            gangster.State1 = FLASHING;
            gangster.ElapsedTime2 = 0;
            // Clearing Value2 means no old hole counts as ground under the respawned gangster.
            gangster.Value2 = 0;
            gangster.ChangeAnimation("Flashing");
        }

        // Ведёт ли клетка вверх (dir = -1) или вниз (dir = 1)
        private bool LeadsTo(int col, int row, int dir, GameElement who)
        {
            ElementsType here = TypeAt(col, row);
            // Up needs a ladder here and no solid cell above. Down needs a non-solid cell below
            // plus a way into it: a ladder or rope here, a ladder below, or no ground below, which
            // is a drop.
            if (dir < 0) return here == ElementsType.Ladder && !IsSolid(col, row - 1);
            return !IsSolid(col, row + 1) && (here == ElementsType.Ladder || here == ElementsType.Rope ||
                                               TypeAt(col, row + 1) == ElementsType.Ladder || !IsGround(col, row + 1, who));
        }

        // Бандит идёт за героем по ряду, иначе к ближайшей лестнице или обрыву к ряду героя
        private PlayerAction Chase(GameElement gangster)
        {
            int col = Column(gangster), row = Row(gangster), heroRow = Row(hero);
            // Gives the horizontal step toward the hero, or Nothing when both X coordinates are
            // equal.
            PlayerAction toHero = hero.WorldRect.X < gangster.WorldRect.X ? PlayerAction.Left :
                                  hero.WorldRect.X > gangster.WorldRect.X ? PlayerAction.Right : PlayerAction.Nothing;
            // On the hero's row, the gangster simply runs toward him.
            if (heroRow == row) return toHero;
            int dir = heroRow < row ? -1 : 1;
            // When its own cell already leads toward the hero's row, the gangster climbs or
            // descends right there.
            if (LeadsTo(col, row, dir, gangster)) return dir < 0 ? PlayerAction.Up : PlayerAction.Down;

            int best = -1;
            // Scans left, then right, until a solid cell, keeping the nearest column that leads
            // toward the hero's row. On a tie the left column wins, because only a strictly closer
            // one replaces it. A scan also stops at a cell with no ground, rope or ladder.
            for (int side = -1; side <= 1; side += 2)
                for (int c = col + side; !IsSolid(c, row); c += side)
                {
                    if (LeadsTo(c, row, dir, gangster))
                    {
                        if (best < 0 || Math.Abs(c - col) < Math.Abs(best - col)) best = c;
                        break;
                    }
                    // Дальше по ряду не пройти
                    if (!IsGround(c, row + 1, gangster) && TypeAt(c, row) != ElementsType.Rope && TypeAt(c, row) != ElementsType.Ladder) break;
                }
            // When neither side leads anywhere, the gangster runs toward the hero's X instead.
            if (best < 0) return toHero;
            return best < col ? PlayerAction.Left : PlayerAction.Right;
        }

        #endregion

        #region Жизни и уровни

        private void LoseLife()
        {
            sounds.Play("Lose");
            lives--;
            // lives is decreased first, so a player on the last life goes straight to EndGame.
            if (lives > 0)
                LoadLevel();
            else
                EndGame();
        }

        private void CompleteLevel()
        {
            sounds.Play("Win");
            score += LEVEL_SCORE;
            // Unlocks the next level, capped at LevelsCount - 1, and never lowers the saved value.
            // For example, finishing level 3 of 10 gives max(current, min(4, 9)), so at least 4.
            settings.LevelsUnlocked = Math.Max(settings.LevelsUnlocked, Math.Min(levels.LevelNumber + 1, settings.LevelsCount - 1));
            settings.Save();
            // LoadLevel builds the next level, or calls EndGame when TryLoadLevel fails.
            levels.Next();
            LoadLevel();
        }

        // Конец игры: новый рекорд и главное меню
        private void EndGame()
        {
            // NewRecord is set only when the score strictly beats the saved high score. The
            // settings are saved in both cases.
            if (score > settings.HighScore)
            {
                settings.HighScore = score;
                settings.NewRecord = true;
            }
            settings.Save();
            screenManager.SetCurrentScreen(mainMenuScreenName);
        }

        #endregion

        public void Draw(SpriteBatch spriteBatch)
        {
            // Cells, chests, gangsters and the hero are drawn in that order, so each later group
            // appears over the earlier ones.
            foreach (GameElement cell in cells)
                cell.Draw(spriteBatch, screenRect);
            foreach (GameElement chest in gold)
                chest.Draw(spriteBatch, screenRect);
            foreach (GameElement gangster in gangsters)
                gangster.Draw(spriteBatch, screenRect);
            hero.Draw(spriteBatch, screenRect);

            // Строка счёта на нижней границе
            string line = "Score: " + String.Format("{0:00000000}", score) + "    Lives: " + lives + "    Level: " + levels.LevelNumber;
            // The line is centred across the full world width and vertically in the border row,
            // then shifted by offset so it scrolls with the level. For example, a 400-pixel-wide
            // line starts at (1536 - 400) / 2 = 568 plus offset.X.
            spriteBatch.DrawString(font, line, new Vector2((COLUMNS * CELL - font.MeasureString(line).X) / 2 + offset.X,
                                                           ROWS * CELL + (CELL - font.LineSpacing) / 2 + offset.Y), Color.White);
            // The joystick is drawn last and is not shifted by offset, so it stays fixed on screen
            // above the level.
            joystick.Draw(spriteBatch, screenRect, JOYSTICK_ALPHA);
        }
    }
}
