/*
 * Checks the title screen and main menu: preference loading, opening and moving through the menu,
 * the high-score screen, and leaving the menu and the program. Also covers the safe-area
 * adjustment and whether it survives into a second run. Scripts yield key presses and update
 * counts to GameRun and assert on run.State and the game's fields between steps. A private title
 * field and the score table are read through helpers of HighScoresTests.
 */
using System.Collections;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace BorderDash.Tests
{
    public class TitleAndMenuTests
    {
        [Fact]
        public void TitleLoadsPrefsThenWaitsForStart()
        {
            // The script's first statement runs before its first yield, so it records whether
            // preferences were loaded when the script began. The assertion is made after Run
            // returns.
            bool loadingAtFirst = true;
            GameRun.Run(Script);
            Assert.True(loadingAtFirst);

            IEnumerable Script(GameRun run)
            {
                loadingAtFirst = !run.Game.prefsLoaded;
                Assert.IsType<TitleIntroState>(run.State);
                // On the update that queues the load, the title already counts it as loading,
                // so the next update queues no second one.
                TitleIntroState title = (TitleIntroState)run.Game.TitleIntroState;
                // prefsTimer is private and read by reflection through HighScoresTests.Field; once
                // it reaches 0, the load must be queued or done.
                yield return run.Until(() => HighScoresTests.Field<int>(title, "prefsTimer") == 0);
                Assert.True(run.Game.prefsAreLoading || run.Game.prefsLoaded);
                yield return run.TitleReady();
                // Thirty more updates after the title is ready must not leave it, so the title
                // waits for a key.
                yield return 30;
                Assert.IsType<TitleIntroState>(run.State);
            }
        }

        [Fact]
        public void SpaceOpensTheMenuWhichSlidesIn()
        {
            GameRun.Run(Script);

            IEnumerable Script(GameRun run)
            {
                yield return run.TitleReady();
                yield return run.Press(Keys.Space);
                MainMenuState menu = Assert.IsType<MainMenuState>(run.State);
                // Just after Space, the menu is sliding in with enterChangeTimer under 500; 80
                // updates later the slide is over.
                Assert.True(menu.enterMenu);
                Assert.True(menu.enterChangeTimer < 500);
                yield return 80;
                Assert.False(menu.enterMenu);
            }
        }

        [Fact]
        public void UpFromTheFirstEntryWrapsToExitAndDownComesBack()
        {
            GameRun.Run(Script);

            IEnumerable Script(GameRun run)
            {
                yield return run.TitleReady();
                yield return run.Press(Keys.Space);
                yield return run.Press(Keys.Up);
                yield return run.Press(Keys.Down);
                // Exit is one Up from the first entry here and two Downs from it in
                // ExitAndEscapeInTheMenuGoBackToTheTitle.
                yield return run.Press(Keys.Up);
                // Exit is highlighted: choosing it goes back to the title.
                yield return run.Press(Keys.Space);
                Assert.IsType<TitleIntroState>(run.State);
            }
        }

        [Fact]
        public void HighScoresShowsTheDefaultTableAndBGoesBack()
        {
            GameRun.Run(Script);

            IEnumerable Script(GameRun run)
            {
                yield return run.TitleReady();
                yield return run.Press(Keys.Space);
                yield return run.Press(Keys.Down);
                yield return run.Press(Keys.Space);
                HighScoresState scores = Assert.IsType<HighScoresState>(run.State);
                // Ten updates later the same HighScoresState is still current and always showing,
                // and its table holds the five default names.
                yield return 10;
                Assert.Same(scores, run.State);
                Assert.True(scores.AlwaysDisplay);
                Assert.Equal(new[] { "Al", "Joe", "Dave", "Beth", "OOOOOOOOOOOOOOO" }, HighScoresTests.Table(scores).PlayerName);
                yield return run.Press(Keys.B);
                Assert.IsType<MainMenuState>(run.State);
            }
        }

        [Fact]
        public void ExitAndEscapeInTheMenuGoBackToTheTitle()
        {
            GameRun.Run(Script);

            IEnumerable Script(GameRun run)
            {
                yield return run.TitleReady();
                yield return run.Press(Keys.Space);
                yield return run.Press(Keys.Down);
                yield return run.Press(Keys.Down);
                yield return run.Press(Keys.Space);
                Assert.IsType<TitleIntroState>(run.State);
                // Space on the title opens the menu again, and Escape in the menu returns to the
                // title just as Exit does.
                yield return run.Press(Keys.Space);
                Assert.IsType<MainMenuState>(run.State);
                yield return run.Press(Keys.Escape);
                Assert.IsType<TitleIntroState>(run.State);
            }
        }

        [Fact]
        public void XOnTheTitleAdjustsTheSafeArea()
        {
            GameRun.Run(Script);

            IEnumerable Script(GameRun run)
            {
                yield return run.TitleReady();
                Rectangle start = run.Game.safeAreaRect;
                // Without X, an arrow leaves the safe area alone. With X on, Left grows it one
                // unit on each side (X - 1, Width + 2), and Down shrinks it one unit at top and
                // bottom (Y + 1, Height - 2). A second X turns the mode off, so the later Left
                // changes nothing and the title stays.
                yield return run.Press(Keys.Left);
                Assert.Equal(start, run.Game.safeAreaRect);

                yield return run.Press(Keys.X);
                yield return run.Press(Keys.Left);
                yield return run.Press(Keys.Down);
                Assert.Equal(new Rectangle(start.X - 1, start.Y + 1, start.Width + 2, start.Height - 2), run.Game.safeAreaRect);

                yield return run.Press(Keys.X);
                yield return run.Press(Keys.Left);
                Assert.Equal(start.X - 1, run.Game.safeAreaRect.X);
                Assert.IsType<TitleIntroState>(run.State);
            }
        }

        [Fact]
        public void EscapeOnTheTitleEndsTheProgram()
        {
            // The flag stays false because the script never resumes after Escape: the program ends
            // during the 60-update wait, and the check is made after Run returns.
            bool scriptEnded = false;
            GameRun.Run(Script);
            Assert.False(scriptEnded);

            IEnumerable Script(GameRun run)
            {
                yield return run.TitleReady();
                yield return run.Press(Keys.Escape);
                yield return 60;
                scriptEnded = true;
            }
        }

        [Fact]
        public void TheSafeAreaSetInOneRunIsThereInTheNext()
        {
            Rectangle set = Rectangle.Empty;
            // The folder the first run returns is handed to the second, so the second run starts
            // from the settings the first one saved.
            string folder = GameRun.Run(Adjust);

            IEnumerable Adjust(GameRun first)
            {
                yield return first.TitleReady();
                yield return first.Press(Keys.X);
                yield return first.Press(Keys.Right);
                yield return first.Press(Keys.Up);
                set = first.Game.safeAreaRect;
                yield return first.Press(Keys.X);
            }

            GameRun.Run(Check, folder);

            IEnumerable Check(GameRun second)
            {
                yield return second.TitleReady();
                Assert.Equal(set, second.Game.safeAreaRect);
                // The rectangle set by Right and Up must differ from 0, 0, 1280, 720, so the
                // equality above cannot come from both runs simply holding that rectangle.
                Assert.NotEqual(new Rectangle(0, 0, 1280, 720), set);
            }
        }
    }
}
