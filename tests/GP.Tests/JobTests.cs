/*
 * Drives the single running Game1 through the shared GameFixture and checks the player's jobs from
 * start-up to the end of a site. Each test body runs inside G.Do, so it executes on the game's own
 * thread. The tests build screens by name with GameFixture.New, put them on the stack with Show,
 * and feed key presses or stick tilts. They advance with RunOneFrame or RunUntil, then assert on
 * screen names, the level repository and the save file on disk. All tests share one game and one
 * save file, so tests that need known progress first call DeleteAndRecreateSaveFile, and those
 * that change static or shared state (Guide.IsTrialMode, Game1._levelFilename, an Exiting handler)
 * restore it in a finally block. The last two tests search the game's source with regular
 * expressions for every sound id and asset name, then check that each one plays or loads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Body = FarseerGames.FarseerPhysics.Dynamics.Body;
using GP.Audio;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace GP.Tests
{
    /// <summary>
    /// The player's jobs, driven through the running game's screens with key presses.
    /// </summary>
    [Collection("Game")]
    public class JobTests
    {
        /// <summary>
        /// xUnit hands the same fixture to every class in the "Game" collection, so whatever one
        /// test leaves on the screen stack or in the save file is what the next test starts from.
        /// </summary>
        readonly GameFixture G;

        public JobTests(GameFixture game)
        {
            G = game;
        }

        /// <summary>
        /// Compares by type name as a string, which also works for screen types the tests cannot
        /// reference directly.
        /// </summary>
        string TopName => G.Top.GetType().Name;

        /// <summary>The fixture started the game and pressed Enter; this checks what it saw.</summary>
        [Fact]
        public void StartShowsPressStartAndEnterOpensTheMainMenuWithASaveFile()
        {
            // These arrays were recorded once, in the fixture's constructor, so this checks the
            // game's real start whatever order the tests run in.
            Assert.Equal(new[] { "BackgroundScreen", "PressStartMenuScreen" }, G.StartScreens);
            Assert.Equal("MainMenuScreen", G.ScreensAfterPressStart.Last());
            Assert.True(G.SaveWrittenAtPressStart);
        }

        /// <summary>
        /// Each case puts the menu alone on the stack with no player. The keys are split on spaces
        /// and each becomes a separate fresh press, so the opened screen must be the second and
        /// last name.
        /// </summary>
        [Theory]
        [InlineData("MainMenuScreen", "Enter", "LevelsMenuScreen")]                     // Play
        [InlineData("MainMenuScreen", "Down Enter", "OptionsMenuScreen")]               // Help & Options
        [InlineData("MainMenuScreen", "Down Down Enter", "MerchandiseMenuScreen")]
        [InlineData("MainMenuScreen", "Down Down Down Enter", "OtherGamesMenuScreen")]
        [InlineData("MainMenuScreen", "Escape", "MessageBoxScreen")]                    // asks before leaving
        [InlineData("OptionsMenuScreen", "Enter", "HowToPlayMenuScreen")]
        [InlineData("OptionsMenuScreen", "Down Enter", "ControlsMenuScreen")]
        [InlineData("OptionsMenuScreen", "Up Up Enter", "CreditsMenuScreen")]           // up wraps to Back
        public void MenuEntriesOpenTheirScreens(string menu, string keys, string opened)
        {
            G.Do(() =>
            {
                GameScreen screen = GameFixture.New(menu);
                G.Show(null, screen);
                GameFixture.Press(screen, keys);
                // Matching both names also shows that the menu stays beneath the screen it opened
                // instead of being removed.
                Assert.Equal(new[] { menu, opened }, G.Names());
            });
        }

        [Fact]
        public void ExitAsksFirstAndAcceptingLeavesTheGame()
        {
            G.Do(() =>
            {
                int exits = 0;
                // Each exit is counted and cancelled, so the shared game keeps running for later
                // tests. The handler is removed in finally so that no other test sees it.
                EventHandler<ExitingEventArgs> exiting = (sender, e) => { exits++; e.Cancel = true; };
                G.Game.Exiting += exiting;
                try
                {
                    GameScreen menu = GameFixture.New("MainMenuScreen");
                    G.Show(null, menu);
                    GameFixture.Press(menu, "Up Enter");       // up wraps to Exit
                    // Escape on the confirmation box must dismiss it. The frame that follows lets
                    // whatever the press scheduled be processed before exits are counted, so a
                    // deferred exit would still show up here.
                    GameFixture.Press(G.Top, "Escape");
                    G.Game.RunOneFrame();
                    Assert.Equal(0, exits);
                    // The menu's selection is still on Exit, so Enter asks again, and Enter on the
                    // new box accepts it.
                    GameFixture.Press(menu, "Enter");
                    GameFixture.Press(G.Top, "Enter");
                    G.Game.RunOneFrame();
                    Assert.Equal(1, exits);
                }
                finally
                {
                    G.Game.Exiting -= exiting;
                }
            });
        }

        [Fact]
        public void ChangeSettingsTogglesUseMouseAndSavesIt()
        {
            G.Do(() =>
            {
                GameScreen options = GameFixture.New("OptionsMenuScreen");
                G.Show(null, options);
                GameFixture.Press(options, "Down Down Enter");      // Change Settings
                bool before = G.Screens.UseMouse;
                // Toggles twice, expecting the opposite value and then the original one. Each
                // state is checked both in memory and in the file on disk, and the setting ends as
                // it began.
                foreach (bool expected in new[] { !before, before })
                {
                    GameFixture.Press(G.Top, "Enter");              // Use Mouse
                    Assert.Equal(expected, G.Screens.UseMouse);
                    Assert.Equal(expected, G.Saved().UseMouse);
                }
            });
        }

        [Fact]
        public void SiteMenuRefusesALockedSiteAndLoadsAnUnlockedOneInPlaceOfTheMenus()
        {
            G.Do(() =>
            {
                // Starting from a fresh save keeps the lock state of every site independent of
                // earlier tests.
                G.Repo.DeleteAndRecreateSaveFile();
                G.Repo.LevelLastPlayed = 1;
                GameScreen menu = GameFixture.New("LevelsMenuScreen");
                G.Show(null, GameFixture.New("BackgroundScreen"), GameFixture.New("MainMenuScreen"), menu);
                // the trial notice falls as a block with its own tag
                G.Game.RunOneFrame();
                Assert.Contains(menu.PhysicsSimulator.BodyList, b => b.Tag == "trialMode");
                // Starting on site 1, each Down moves one row of five: 1 → 6 → 11.
                GameFixture.Press(menu, "Down Down Enter");         // rows of five: site 11, locked
                // A refusal leaves the stack exactly as it was.
                Assert.Equal(new[] { "BackgroundScreen", "MainMenuScreen", "LevelsMenuScreen" }, G.Names());
                GameFixture.Press(menu, "Up Up Enter");             // site 1
                // Loading can take several frames, so up to 5 s (300 frames) are allowed.
                Assert.True(G.RunUntil(() => G.Top is GameplayScreen, 5));
                // Everything below, including the background and the menus, is replaced; only
                // gameplay is left.
                Assert.Equal(new[] { "GameplayScreen" }, G.Names());
                Assert.Equal("Familiar Tools", ((GameplayScreen)G.Top).CurrentLevelTitle);
            });
        }

        [Fact]
        public void TrialOffersToUnlockTheGameInsteadOfSkippingToSite41UntilPaid()
        {
            G.Do(() =>
            {
                G.Repo.DeleteAndRecreateSaveFile();
                // With site 41 unlocked and the current site at 40, Skip to Next Site targets 41,
                // the site the trial holds back.
                G.Repo.SaveLevelStatusAndTime(41, LevelCompletionStatus.Unlocked, 0, PlayerIndex.One);
                G.Repo.CurrentLevelNumber = 40;
                try
                {
                    // The arguments are matched against the screen's constructor by reflection, so
                    // their count and order must fit it.
                    GameScreen pause = GameFixture.New("PauseMenuScreen", null, "Great Escape");
                    G.Show(PlayerIndex.One, pause);
                    GameFixture.Press(pause, "Down Down Enter");    // Skip to Next Site
                    GameScreen popup = G.Top;
                    Assert.Equal("MessageBoxScreen", TopName);
                    // it offers to unlock the game with X, which asks to sign in (nobody is)
                    GameFixture.Press(popup, "X");
                    Assert.True(popup.IsExiting);
                    // NotSame shows that the message box on top is a new one, not the offer still
                    // showing.
                    Assert.NotSame(popup, G.Top);
                    Assert.Equal("MessageBoxScreen", TopName);

                    // With the game treated as bought, the same path goes straight to loading.
                    Guide.IsTrialMode = false;
                    pause = GameFixture.New("PauseMenuScreen", null, "Great Escape");
                    G.Show(PlayerIndex.One, pause);
                    GameFixture.Press(pause, "Down Down Enter");
                    Assert.Equal("LoadingScreen", TopName);
                }
                finally
                {
                    // Guide is static and every later test expects trial mode, so it is restored
                    // even if an assertion fails.
                    Guide.IsTrialMode = true;
                }
            });
        }

        [Theory]
        [InlineData(false, "Enter", "Accepted")]
        [InlineData(false, "Escape", "Cancelled")]
        [InlineData(true, "X", "Purchased")]
        [InlineData(false, "X", null)]
        public void MessageBoxRaisesTheEventOfTheButtonPressedAndCloses(bool purchaseOffered, string key, string raised)
        {
            G.Do(() =>
            {
                // purchaseOffered is passed fifth; the other constructor arguments stay fixed for
                // every case.
                GameScreen box = GameFixture.New("MessageBoxScreen", "Sure?", true, true, false, purchaseOffered, null);
                G.Show(PlayerIndex.One, box);
                // One counter per event, attached before the press so that nothing raised by it is
                // missed.
                Dictionary<string, Func<int>> counts = new[] { "Accepted", "Cancelled", "Purchased" }.ToDictionary(e => e, e => GameFixture.Count(box, e));
                GameFixture.Press(box, key);
                foreach (KeyValuePair<string, Func<int>> count in counts)
                    Assert.Equal(count.Key == raised ? 1 : 0, count.Value());
                // The box closes exactly when one of its events was raised.
                Assert.Equal(raised != null, box.IsExiting);
            });
        }

        [Theory]
        [InlineData("Enter", 2)]    // [A] Next
        [InlineData("Escape", 1)]   // [B] Retry
        public void BombBesideTheGerbilPassesFamiliarToolsWithAMedalAndTheEndScreenGoesOn(string key, int siteLoaded)
        {
            G.Do(() =>
            {
                G.Repo.DeleteAndRecreateSaveFile();
                GameplayScreen game = new GameplayScreen(1);
                G.Show(PlayerIndex.One, game);
                // the gerbil sits on a pedestal, its centre at (640, 350), above the line at 450
                GameFixture.MoveCursor(game, new Vector2(585, 350));
                GameFixture.Press(game, "A");
                // 15 s of game time is at most 900 frames.
                Assert.True(G.RunUntil(() => TopName == "MessageLevelEndScreen", 15));
                Assert.Equal(LevelStatus.Passed, game.LevelStatus);
                // it falls in about three seconds, well inside the gold time
                Assert.Equal(LevelCompletionStatus.Completed_Gold, G.Repo.GetLevelStatus(1));
                // Status[0] is site 1's entry in the file on disk.
                Assert.Equal(LevelCompletionStatus.Completed_Gold, G.Saved().Status[0]);

                GameFixture.Press(G.Top, key);
                // next != game makes Retry count only once a fresh GameplayScreen exists.
                // siteLoaded − 1 indexes the zero-based LevelList, so site 2 is index 1.
                Assert.True(G.RunUntil(() => G.Top is GameplayScreen next && next != game, 5));
                Assert.Equal(G.Repo.LevelList[siteLoaded - 1], ((GameplayScreen)G.Top).CurrentLevelTitle);
            });
        }

        /// <summary>Site 1 shown, with its one gerbil's body.</summary>
        (GameplayScreen Game, Body Gerbil) ShowSite1()
        {
            G.Repo.DeleteAndRecreateSaveFile();
            GameplayScreen game = new GameplayScreen(1);
            G.Show(PlayerIndex.One, game);
            G.Game.RunOneFrame();
            // Single throws unless exactly one body is gameplay-relevant, so this also checks that
            // site 1 has one gerbil.
            return (game, game.PhysicsSimulator.BodyList.Single(b => b.IsGameplayRelevant));
        }

        [Fact]
        public void TheGerbilMustStayBelowTheLineForTheWholeSuccessTimeToPass()
        {
            G.Do(() =>
            {
                (GameplayScreen game, Body gerbil) = ShowSite1();
                // Updating the private threshold actor directly, in 1/60 s steps, drives its timer
                // without a physics step moving the gerbil.
                Actor threshold = (Actor)typeof(GameplayScreen).GetField("_threshold", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game);
                void Hold(float y, int frames)
                {
                    gerbil.Position = new Vector2(300, y);
                    for (int i = 0; i < frames; i++)
                        threshold.Update(1 / 60f);
                }
                // below the line at 450 for half of the 0.8 s, above it for a frame, below for half again
                Hold(550, 30);
                Hold(350, 1);
                Hold(550, 30);
                // 0.8 s is 48 frames. Each run of 30 frames is too short, and the frame above the
                // line restarts the count, so the site is still being played.
                Assert.Equal(LevelStatus.Playing, game.LevelStatus);
                // Now 60 frames in a row are below the line, which is at least 48, so the site
                // passes.
                Hold(550, 30);
                Assert.Equal(LevelStatus.Passed, game.LevelStatus);
            });
        }

        [Fact]
        public void ABombOnTheGerbilsCentrePushesItAway()
        {
            G.Do(() =>
            {
                (GameplayScreen game, Body gerbil) = ShowSite1();
                Vector2 centre = gerbil.Position;
                // The bomb sits exactly on the gerbil's centre, zero distance away. The NaN check
                // requires that this case still gives a finite position.
                Bomb bomb = new Bomb("Bomb", centre, 0f, 100f, game.PhysicsSimulator, game, G.Screens);
                bomb.Load(G.Screens.bombTexture);
                bomb.Update(1 / 60f);
                // One bomb update and then one physics step are enough for the push to move the
                // gerbil.
                game.PhysicsSimulator.Update(1 / 60f);
                Assert.False(float.IsNaN(gerbil.Position.X) || float.IsNaN(gerbil.Position.Y));
                Assert.NotEqual(centre, gerbil.Position);
            });
        }

        /// <summary>
        /// Plays with this level text as the level file given on the command line (Game1 keeps
        /// the file name the program passes it).
        /// </summary>
        void WithLevelFile(string levelText, Action play)
        {
            // The level text goes to a real file because the game reads the level file by its
            // name.
            string file = Path.GetTempFileName();
            File.WriteAllText(file, levelText);
            // The static field is set by reflection, as if the name had come from the command
            // line.
            FieldInfo levelFilename = typeof(Game1).GetField("_levelFilename", BindingFlags.NonPublic | BindingFlags.Static);
            levelFilename.SetValue(null, file);
            try
            {
                G.Do(play);
            }
            finally
            {
                // Resetting it to "" makes later tests play the sites they pick again.
                levelFilename.SetValue(null, "");
                File.Delete(file);
            }
        }

        /// <summary>
        /// This relative path works because the fixture sets the current directory to the build
        /// folder.
        /// </summary>
        static string FamiliarTools => File.ReadAllText("Content/LevelData/Familiar Tools.xml");

        [Fact]
        public void LevelFileFromTheCommandLineIsPlayedInPlaceOfThePickedSiteAndFailsWhenItsBombsAreSpent()
        {
            // the rope's Vector2 (1, 0) becomes a FailureTime of 1 s, leaving three bombs
            WithLevelFile(FamiliarTools.Replace("Familiar Tools", "From The Editor").Replace("\"Ropes\"", "\"FailureTime\""), () =>
            {
                G.Repo.DeleteAndRecreateSaveFile();
                G.Repo.LevelLastPlayed = 1;
                GameScreen sites = GameFixture.New("LevelsMenuScreen");
                G.Show(null, sites);
                // Right moves from site 1 to site 2, yet the title shows the file was played
                // instead.
                GameFixture.Press(sites, "Right Enter");     // site 2
                Assert.True(G.RunUntil(() => G.Top is GameplayScreen, 5));
                GameplayScreen game = (GameplayScreen)G.Top;
                Assert.Equal("From The Editor", game.CurrentLevelTitle);
                // Playing the file does not change the last-played site.
                Assert.Equal(1, G.Repo.LevelLastPlayed);

                // All three bombs go off far from the gerbil, so none moves it and the site runs
                // out of bombs.
                GameFixture.MoveCursor(game, new Vector2(150, 150));   // far from the gerbil
                GameFixture.Press(game, "A A A");
                Assert.True(G.RunUntil(() => TopName == "MessageLevelEndScreen", 15));
                Assert.Equal(LevelStatus.Failed, game.LevelStatus);
                // Site 2 stays unlocked and is not marked complete, because the attempt failed.
                Assert.Equal(LevelCompletionStatus.Unlocked, G.Repo.GetLevelStatus(2));
            });
        }

        [Fact]
        public void AGerbilFallingThroughAPickupCollectsOneItem()
        {
            // the gerbil starts in the air above a rope pickup; the site gives one rope
            WithLevelFile(FamiliarTools.Replace("<X>610</X><Y>320</Y>", "<X>170</X><Y>100</Y>").Replace("<Layer Name=\"Draw_Foreground\"",
                "<Layer Name=\"Pickups\"><Items><Item xsi:type=\"RectangleItem\" Name=\"Pickup_Rope\"><Position><X>180</X><Y>300</Y></Position>"
                + "<CustomProperties><Property Name=\"PickupType\" Type=\"string\"><string>Rope</string></Property></CustomProperties>"
                + "<Width>40</Width><Height>40</Height></Item></Items></Layer><Layer Name=\"Draw_Foreground\""), () =>
            {
                GameplayScreen game = new GameplayScreen(1);
                G.Show(PlayerIndex.One, game);
                // The ropes count is read from its private backing field.
                FieldInfo ropes = typeof(GameplayScreen).GetField("_ropesLeft_Backer", BindingFlags.NonPublic | BindingFlags.Instance);
                Assert.True(G.RunUntil(() => (int)ropes.GetValue(game) > 1, 5));
                // One more second (60 frames) after the first pickup shows the gerbil does not
                // collect again. 2 is the site's one rope plus one picked up.
                G.RunUntil(() => false, 1);
                Assert.Equal(2, (int)ropes.GetValue(game));
            });
        }

        [Fact]
        public void EscapePausesGameplayAndQuitReturnsToTheSiteMenu()
        {
            G.Do(() =>
            {
                G.Repo.DeleteAndRecreateSaveFile();
                GameplayScreen game = new GameplayScreen(1);
                G.Show(PlayerIndex.One, game);
                GameFixture.Press(game, "Escape");
                Assert.Equal("PauseMenuScreen", TopName);
                Assert.True(G.Screens.IsGamePaused);

                // Up from the first entry wraps to the last, Quit to Site Selection.
                GameFixture.Press(G.Top, "Up Enter");       // up wraps to Quit to Site Selection
                GameFixture.Press(G.Top, "Enter");          // Please Confirm
                string[] siteMenu = { "BackgroundScreen", "MainMenuScreen", "LevelsMenuScreen" };
                // Returning to the menus takes frames, so the exact stack is awaited.
                Assert.True(G.RunUntil(() => G.Names().SequenceEqual(siteMenu), 5));
                Assert.False(G.Screens.IsGamePaused);
            });
        }

        static IEnumerable<Match> CodeMatches(string pattern)
        {
            // Searches every .cs file under the game's source, including subfolders; each match
            // keeps its capture groups for the caller.
            return Directory.GetFiles(GameFixture.Src, "*.cs", SearchOption.AllDirectories)
                .SelectMany(f => Regex.Matches(File.ReadAllText(f), pattern));
        }

        [Fact]
        public void EverySoundTheCodePlaysIsRegistered()
        {
            // Silence only holds a flipper's place until its real sound is set, and is not played
            List<string> ids = CodeMatches(@"SoundItemID\.(\w+)").Select(m => m.Groups[1].Value)
                .Where(id => id != "Silence").Distinct().ToList();
            // This guard keeps the check below from passing on an empty list if the pattern stops
            // matching.
            Assert.Contains("MenuSelect", ids);
            // Record.Exception returns null when playing succeeds, so the failing ids are listed
            // in the failure message.
            G.Do(() => Assert.Empty(ids.Where(id => Record.Exception(() => G.Screens.AudioManager.PlaySound(Enum.Parse<SoundItemID>(id))) != null)));
        }

        [Fact]
        public void EveryAssetTheCodeNamesLoads()
        {
            // Maps the type name written in Load<T> to its type. A Load of any other type throws
            // KeyNotFoundException in the lookup below and fails the test.
            Dictionary<string, Type> types = new[] { typeof(Texture2D), typeof(SpriteFont), typeof(Effect), typeof(Curve),
                typeof(Song), typeof(SoundEffect), typeof(SpriteSheetRuntime.SpriteSheet) }.ToDictionary(t => t.Name);
            // Captures T and the literal asset name, with or without a verbatim @ before the
            // string.
            List<(Type Type, string Name)> assets = CodeMatches(@"Load<(\w+)>\s*\(\s*@?""([^""]+)""")
                .Select(m => (types[m.Groups[1].Value], m.Groups[2].Value)).ToList();
            Assert.Contains((typeof(Song), @"Audio\Music\Chase"), assets);
            G.Do(() =>
            {
                // the site menu's thumbnails, one for each site it lists (all but the last)
                assets.AddRange(G.Repo.LevelList.Take(G.Repo.LevelCount - 1).Select(n => (typeof(Texture2D), "Content/Textures/Thumbnails/" + n)));
                // the screen manager's own manager has no root; the others have Content
                using (ContentManager noRoot = new ContentManager(G.Game.Services), content = new ContentManager(G.Game.Services, "Content"))
                {
                    // Names beginning with "Content" load through the manager that has no root;
                    // the rest load relative to Content. MakeGenericMethod calls Load<T> with T
                    // known only at run time.
                    Assert.Empty(assets.Where(a => Record.Exception(() =>
                        typeof(ContentManager).GetMethod("Load").MakeGenericMethod(a.Type)
                            .Invoke(a.Name.StartsWith("Content") ? noRoot : content, new object[] { a.Name })) != null));
                }
            });
        }
    }
}
