using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace GP.Tests
{
    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture> { }

    /// <summary>
    /// The one Game1 of the test run (MonoGame cannot host a second), started as the program
    /// starts it, with its save folder under a temporary root. All its work runs on one thread,
    /// the one that made its window and graphics device.
    /// </summary>
    public sealed class GameFixture : IDisposable
    {
        readonly BlockingCollection<Action> _work = new BlockingCollection<Action>();
        readonly string _root = Path.Combine(Path.GetTempPath(), "gp-tests-" + Guid.NewGuid().ToString("N"));

        public Game1 Game;
        public ScreenManager Screens;
        public LevelRepository Repo;
        public readonly string SaveFile;

        /// <summary>What the start showed: the screens after the first frame, and after Enter.</summary>
        public string[] StartScreens, ScreensAfterPressStart;
        public bool SaveWrittenAtPressStart;

        public GameFixture()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _root);
            SaveFile = Path.Combine(_root, "GerbilPhysicsAdvanced", "highscores.xml");
            // the build copies Content/ (with the level files) here, as beside the game
            Environment.CurrentDirectory = AppContext.BaseDirectory;
            new Thread(() => { foreach (Action action in _work.GetConsumingEnumerable()) action(); }) { IsBackground = true }.Start();
            Do(() =>
            {
                Game = new Game1("", 0);
                Game.RunOneFrame();
                Screens = (ScreenManager)Game.Services.GetService(typeof(ScreenManager));
                Repo = Screens.LevelRepository;
                StartScreens = Names();
                Press(Top, "Enter");
                Game.RunOneFrame();
                ScreensAfterPressStart = Names();
                SaveWrittenAtPressStart = File.Exists(SaveFile);
            });
        }

        /// <summary>Runs the action on the game's thread; its exceptions reach the caller.</summary>
        public void Do(Action action)
        {
            ExceptionDispatchInfo error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                _work.Add(() =>
                {
                    try { action(); }
                    catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
                    done.Set();
                });
                done.Wait();
            }
            error?.Throw();
        }

        public void Dispose()
        {
            _work.CompleteAdding();
            try { Directory.Delete(_root, true); } catch (IOException) { }
        }

        /// <summary>The save file as it is on disk.</summary>
        public HighScoreData Saved()
        {
            using (FileStream file = File.OpenRead(SaveFile))
                return (HighScoreData)new XmlSerializer(typeof(HighScoreData)).Deserialize(file);
        }

        /// <summary>The game's source folder, where the tests read the names the code uses.</summary>
        public static string Src
        {
            get
            {
                DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory);
                while (!File.Exists(Path.Combine(dir.FullName, "src", "Game1.cs")))
                    dir = dir.Parent;
                return Path.Combine(dir.FullName, "src");
            }
        }

        public GameScreen Top => Screens.GetScreens().Last();

        public string[] Names() => Screens.GetScreens().Select(s => s.GetType().Name).ToArray();

        /// <summary>Empties the screen stack, then adds these screens.</summary>
        public void Show(PlayerIndex? player, params GameScreen[] screens)
        {
            foreach (GameScreen screen in Screens.GetScreens())
                Screens.RemoveScreen(screen);
            foreach (GameScreen screen in screens)
                Screens.AddScreen(screen, player);
        }

        /// <summary>
        /// Runs frames until the condition holds, for at most the given seconds of game time (a
        /// frame updates at least once, by 1/60 s).
        /// </summary>
        public bool RunUntil(Func<bool> condition, double seconds)
        {
            for (int frames = (int)(seconds * 60); frames > 0 && !condition(); frames--)
                Game.RunOneFrame();
            return condition();
        }

        public static readonly GameTime FrameTime = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1 / 60.0));

        /// <summary>Presses the keys one after the other (e.g. "Down Enter"), each a new press of player one.</summary>
        public static void Press(GameScreen screen, string keys)
        {
            foreach (string key in keys.Split(' '))
            {
                InputState input = new InputState();
                input.CurrentKeyboardStates[0] = new KeyboardState(Enum.Parse<Keys>(key));
                screen.HandleInput(input, FrameTime);
            }
        }

        /// <summary>Tilts player one's left stick until the screen's cursor is within 8 pixels of the point.</summary>
        public static void MoveCursor(GameScreen screen, Vector2 point)
        {
            for (int i = 0; i < 1000 && Vector2.Distance(screen.CursorPositionWorldCoords, point) > 8; i++)
            {
                Vector2 direction = Vector2.Normalize(point - screen.CursorPositionWorldCoords);
                InputState input = new InputState();
                input.CurrentGamePadStates[0] = new GamePadState(new GamePadThumbSticks(new Vector2(direction.X, -direction.Y), Vector2.Zero),
                    new GamePadTriggers(), new GamePadButtons(), new GamePadDPad());
                screen.HandleInput(input, FrameTime);
            }
        }

        // The game's screens and PlayerIndexEventArgs are internal to its assembly, so the tests
        // make the screens and watch their events through reflection.

        /// <summary>Returns how often the screen has raised the event (one with PlayerIndexEventArgs) since.</summary>
        public static Func<int> Count(GameScreen screen, string eventName)
        {
            int count = 0;
            Action raised = () => count++;
            EventInfo info = screen.GetType().GetEvent(eventName);
            ParameterExpression[] parameters = info.EventHandlerType.GetMethod("Invoke").GetParameters()
                .Select(p => Expression.Parameter(p.ParameterType)).ToArray();
            info.AddEventHandler(screen, Expression.Lambda(info.EventHandlerType, Expression.Invoke(Expression.Constant(raised)), parameters).Compile());
            return () => count;
        }

        /// <summary>Makes one of the game's internal screens.</summary>
        public static GameScreen New(string type, params object[] args)
        {
            return (GameScreen)Activator.CreateInstance(typeof(Game1).Assembly.GetType("GP." + type, true),
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args, null);
        }
    }
}
