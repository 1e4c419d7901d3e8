/*
 * Checks progress rules through the running game's LevelRepository: medals earned from a pass
 * time, sites unlocked by medal count, which best time is kept, and how the save file is written
 * and read back in paid and trial modes. Each progress test first calls DeleteAndRecreateSaveFile
 * so earlier tests leave no results behind. TimeStringTests checks the hours, minutes, seconds and
 * tenths format, and TrackingRuleTests checks waypoint movement and marker placement on their own,
 * with no game.
 */
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace GP.Tests
{
    /// <summary>
    /// The rules of medals, unlocking, best times and the save file, through the running game's
    /// LevelRepository and its save folder.
    /// </summary>
    [Collection("Game")]
    public class ProgressRuleTests
    {
        /// <summary>
        /// The game fixture is shared, so any state a test changes must be put back.
        /// </summary>
        readonly GameFixture G;

        public ProgressRuleTests(GameFixture game)
        {
            G = game;
        }

        /// <summary>
        /// Always reports a plain completion; the repository picks the medal from the time and
        /// returns it.
        /// </summary>
        LevelCompletionStatus Pass(int site, float seconds)
        {
            return G.Repo.SaveLevelStatusAndTime(site, LevelCompletionStatus.Completed, seconds, PlayerIndex.One);
        }

        [Theory]
        [InlineData(true, 0.04f, LevelCompletionStatus.Completed_Gold)]    // times count in tenths
        [InlineData(true, 0.1f, LevelCompletionStatus.Completed_Silver)]
        [InlineData(false, 0f, LevelCompletionStatus.Completed_Silver)]
        [InlineData(false, 0.1f, LevelCompletionStatus.Completed_Bronze)]
        public void APassEarnsTheMedalOfItsTime(bool overGold, float over, LevelCompletionStatus medal)
        {
            G.Do(() =>
            {
                float silver = 0, gold = 0;
                G.Repo.GetLevelMedalTargetTimeValues(1, ref silver, ref gold);
                G.Repo.DeleteAndRecreateSaveFile();
                // With rounding to tenths, gold + 0.04 still counts as gold, gold + 0.1 drops to
                // silver, exactly silver is silver, and silver + 0.1 is bronze.
                Assert.Equal(medal, Pass(1, (overGold ? gold : silver) + over));
                Assert.Equal(medal, G.Repo.GetLevelStatus(1));
            });
        }

        [Theory]
        [InlineData(6, 11, LevelCompletionStatus.Locked)]
        [InlineData(7, 11, LevelCompletionStatus.Unlocked)]
        [InlineData(20, 31, LevelCompletionStatus.Locked)]
        [InlineData(38, 40, LevelCompletionStatus.Locked)]
        [InlineData(39, 40, LevelCompletionStatus.Unlocked)]
        [InlineData(40, 41, LevelCompletionStatus.Locked)]       // only passing site 40 opens 41
        public void SitesUnlockByMedalCount(int medals, int site, LevelCompletionStatus status)
        {
            G.Do(() =>
            {
                G.Repo.DeleteAndRecreateSaveFile();
                // A time of 0 earns gold on every site passed, so passing sites 1 to 7 gives 7
                // medals, which opens site 11, while 6 medals leave it locked.
                for (int level = 1; level <= medals; level++)
                    Pass(level, 0);
                Assert.Equal(medals, G.Repo.GetMedalCount());
                Assert.Equal(status, G.Repo.GetLevelStatus(site));
            });
        }

        [Fact]
        public void BestTimeIsKeptUnlessBeatenWithTheSameMedalOrABetterOne()
        {
            G.Do(() =>
            {
                float silver = 0, gold = 0;
                G.Repo.GetLevelMedalTargetTimeValues(1, ref silver, ref gold);
                G.Repo.DeleteAndRecreateSaveFile();
                // The tuples are run in order against one save: a slower bronze keeps silver + 5,
                // a faster bronze replaces it with silver + 2, gold replaces everything, and a
                // later bronze at silver + 1 keeps both the gold medal and the gold time.
                foreach ((float time, float kept, LevelCompletionStatus medal) in new[] {
                    (silver + 5, silver + 5, LevelCompletionStatus.Completed_Bronze),
                    (silver + 9, silver + 5, LevelCompletionStatus.Completed_Bronze),
                    (silver + 2, silver + 2, LevelCompletionStatus.Completed_Bronze),
                    (gold, gold, LevelCompletionStatus.Completed_Gold),
                    (silver + 1, gold, LevelCompletionStatus.Completed_Gold) })
                {
                    Pass(1, time);
                    Assert.Equal(medal, G.Repo.GetLevelStatus(1));
                    // The kept time is compared as its formatted string, since GetLevelTime
                    // returns text.
                    Assert.Equal(kept.ToTimeStringHHMMSSs(FloatToTimeStringSeparatorType.Letter), G.Repo.GetLevelTime(1));
                }
            });
        }

        [Fact]
        public void ProgressGoesToTheSaveFileAndComesBackOnlyToAPaidGame()
        {
            G.Do(() =>
            {
                G.Repo.DeleteAndRecreateSaveFile();
                Pass(3, 0);
                G.Repo.LevelLastPlayed = 3;
                G.Screens.UseMouse = true;
                G.Repo.SaveOptions();
                // Status is zero-based, so index 2 holds site 3.
                Assert.Equal(LevelCompletionStatus.Completed_Gold, G.Saved().Status[2]);
                G.Screens.UseMouse = false;
                G.Repo.LevelLastPlayed = 1;
                try
                {
                    // Reading the save back depends on paid mode; the finally block restores trial
                    // mode and mouse use, which the fixture starts with.
                    Guide.IsTrialMode = false;
                    G.Repo.PromptForSaveDevice();
                    Assert.Equal(LevelCompletionStatus.Completed_Gold, G.Repo.GetLevelStatus(3));
                    Assert.Equal(3, G.Repo.LevelLastPlayed);
                    Assert.True(G.Screens.UseMouse);

                    // a file that is not a save is replaced by a new one
                    File.WriteAllText(G.SaveFile, "not a save");
                    G.Repo.PromptForSaveDevice();
                    // After the bad file is replaced, site 3 reads as plainly unlocked in the
                    // repository and in the newly written file.
                    Assert.Equal(LevelCompletionStatus.Unlocked, G.Repo.GetLevelStatus(3));
                    Assert.Equal(LevelCompletionStatus.Unlocked, G.Saved().Status[2]);

                    // the trial starts afresh whatever the file holds
                    Pass(3, 0);
                    // Site 3 is passed again first, so the Unlocked status seen in trial mode
                    // comes from the trial rule and not from an empty file.
                    Guide.IsTrialMode = true;
                    G.Repo.PromptForSaveDevice();
                    Assert.Equal(LevelCompletionStatus.Unlocked, G.Repo.GetLevelStatus(3));
                }
                finally
                {
                    Guide.IsTrialMode = true;
                    G.Screens.UseMouse = false;
                }
            });
        }
    }

    public class TimeStringTests
    {
        [Theory]
        [InlineData(83.44f, FloatToTimeStringSeparatorType.Colon, "00:01:23.4")]
        [InlineData(3599.96f, FloatToTimeStringSeparatorType.Letter, "01h00m00.0s")]     // rounding carries into the hour
        [InlineData(21f, FloatToTimeStringSeparatorType.Space, "00 00 21.0")]
        public void SecondsShowAsHoursMinutesSecondsAndTenths(float seconds, FloatToTimeStringSeparatorType separator, string shown)
        {
            // 3599.96 seconds rounds to 3600.0, and the carry runs through the seconds and minutes
            // into one hour.
            Assert.Equal(shown, seconds.ToTimeStringHHMMSSs(separator));
        }
    }

    public class TrackingRuleTests
    {
        [Fact]
        public void AFastMoverStopsOnEachWaypointAndGoesOn()
        {
            // 8 units a frame, which would swing 4 units either side of (100, 0) past its 3-unit reach
            WaypointController mover = new WaypointController(Vector2.Zero, 0,
                new List<Vector2> { new Vector2(100, 0), new Vector2(100, 100) }, 480, WaypointEndBehaviour.OnceOnly, 0);
            // At 480 units a second each frame moves 8 units; the 200-unit path needs 25 frames,
            // so 60 frames leave it at rest on the last point under OnceOnly.
            for (int i = 0; i < 60; i++)
                mover.Update(1 / 60f);
            Assert.True(Vector2.Distance(new Vector2(100, 100), mover.Position) < 0.01f);
        }

        [Theory]
        [InlineData(50, -10, 35, 10)]   // above the trigger: on the panel's top, X scaled
        [InlineData(-10, 50, 10, 35)]   // beside it: on the panel's side, Y scaled
        [InlineData(110, 50, 60, 35)]
        public void AMarkerSitsOnThePanelWhereItsTargetIsAroundTheTrigger(float x, float y, float markerX, float markerY)
        {
            // The second rectangle, spanning 10 to 60, holds the marker. A target at X 50, halfway
            // across the first rectangle, maps to 10 + 50 × 0.5 = 35, and a target beyond X 100
            // lands on the edge at 60.
            MarkerController marker = new MarkerController(new Rectangle(0, 0, 100, 100), new Rectangle(10, 10, 50, 50));
            marker.UpdateTrackingPosition(new Vector2(x, y));
            Assert.True(marker.MarkerIsVisible);
            Assert.Equal(new Vector2(markerX, markerY), marker.MarkerPosition);
        }
    }
}
