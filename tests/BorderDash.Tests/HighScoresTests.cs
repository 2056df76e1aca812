/*
 * Drives whole game runs through GameRun to the end of play, then checks which screen follows and
 * what the high score table holds. ToGameOver starts level 1, sets the score and the trial flag,
 * leaves the player with no lives and caught, and waits past the fade. Each script then reads the
 * screens' private state through Field, which looks up a non-public instance field by name, and
 * through Table, which reads a table's entries. The ranking test runs two games on one data
 * folder, so the table saved by the first is loaded by the second.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace BorderDash.Tests
{
    public class HighScoresTests
    {
        internal static T Field<T>(object state, string name)
        {
            // A name that matches no field makes GetField return null, so GetValue throws
            // NullReferenceException and the test fails at that read.
            return (T)state.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(state);
        }

        internal static HighScoresState.HighScoreData Table(HighScoresState scores)
        {
            return Field<HighScoresState.HighScoreData>(scores, "entries");
        }

        /// <summary>Plays until the last life is lost with the given score, past the fade.</summary>
        static IEnumerable ToGameOver(GameRun run, int score, bool trial)
        {
            yield return run.StartPlaying();
            // Set only after StartPlaying, so the title and menu run in trial mode as GameRun
            // leaves it, and only the end of play sees the value given here.
            Guide.IsTrialMode = trial;
            run.Playing.Score = score;
            run.Playing.player.Lives = 0;
            run.Playing.player.IsCaught = true;
            // Stops waiting once the screen is neither play nor the fade out of it, whichever
            // screen comes next.
            yield return run.Until(() => !(run.State is PlayingState || run.State is FadingState));
            yield return 10;
        }

        [Fact]
        public void GameOverScrollsShowsCreditsUntilBAndAGoesToTheMenu()
        {
            GameRun.Run(Script);

            IEnumerable Script(GameRun run)
            {
                yield return ToGameOver(run, 0, true);
                GameOverState over = Assert.IsType<GameOverState>(run.State);
                float hill = Field<Vector2[]>(over, "hillPos")[0].X;
                float mountain = Field<Vector2[]>(over, "mountainPos")[0].X;
                bool carMoved = false;
                // The car's animation frame is compared with its first value after each of the 20
                // updates, so a change seen on any update counts even if the frame later wraps
                // back.
                int frame = Field<int>(over, "frame");
                for (int i = 0; i < 20; i++)
                {
                    yield return 1;
                    carMoved |= Field<int>(over, "frame") != frame;
                }
                Assert.NotEqual(hill, Field<Vector2[]>(over, "hillPos")[0].X);
                Assert.NotEqual(mountain, Field<Vector2[]>(over, "mountainPos")[0].X);
                Assert.True(carMoved);

                // Order matters: Y opens the credits, an A while they show must leave the screen
                // in place, B closes them, and only then does A go to the menu.
                yield return run.Press(Keys.Y);
                Assert.True(Field<bool>(over, "showCredits"));
                yield return run.Press(Keys.A);
                Assert.Same(over, run.State);
                yield return run.Press(Keys.B);
                Assert.False(Field<bool>(over, "showCredits"));
                Assert.Same(over, run.State);
                yield return run.Press(Keys.A);
                Assert.IsType<MainMenuState>(run.State);
            }
        }

        [Fact]
        public void ARankingScoreIsShownSavedAndReadBackAtTheNextStart()
        {
            string[] names = null;
            int[] scores = null;
            string folder = GameRun.Run(Script);

            IEnumerable Script(GameRun run)
            {
                yield return ToGameOver(run, 5, false);
                HighScoresState table = Assert.IsType<HighScoresState>(run.State);
                Assert.True(table.AlwaysDisplay);
                HighScoresState.HighScoreData entries = Table(table);
                // The stub signs in one local profile named after the OS user, so that is the name
                // entered with the score.
                Assert.Equal(Environment.UserName, entries.PlayerName[0]);
                Assert.Equal(5, entries.Score[0]);
                Assert.Equal(1, entries.Level[0]);
                Assert.Equal(0, Field<int>(table, "thisScore"));
                names = entries.PlayerName;
                scores = entries.Score;
                // The stub's save creates the file before writing into it, so the file can exist
                // while the save is still running; the 10 updates after give it time to finish
                // before this game ends.
                yield return run.Until(() => File.Exists(Path.Combine(run.DataFolder, "BorderDash", "highscores.lst")));
                yield return 10;
                yield return run.Press(Keys.Escape);
                Assert.IsType<GameOverState>(run.State);
            }

            // The second game gets the first one's data folder, so it reads the file just saved.
            GameRun.Run(Next, folder);

            IEnumerable Next(GameRun next)
            {
                yield return next.TitleReady();
                yield return next.Press(Keys.Space);
                // Down moves to the menu's next item, which this run expects to open the high
                // score table.
                yield return next.Press(Keys.Down);
                yield return next.Press(Keys.Space);
                HighScoresState table = Assert.IsType<HighScoresState>(next.State);
                // The table fills after the screen opens, so PlayerName stays null until the load
                // ends.
                yield return next.Until(() => Table(table).PlayerName != null);
                Assert.Equal(names, Table(table).PlayerName);
                Assert.Equal(scores, Table(table).Score);
            }
        }

        [Fact]
        public void ARankingScoreWithNobodySignedInAsksForASignInThenIsSavedAndEscapeLeaves()
        {
            // SignedInGamers is static and shared by every test in the process; the finally block
            // signs the local profile back in so that later tests again start with one gamer.
            Gamer.SignedInGamers.Clear();
            try
            {
                GameRun.Run(Script);
            }
            finally
            {
                if (Gamer.SignedInGamers.Count == 0)
                    Guide.ShowSignIn(1, false);
            }

            IEnumerable Script(GameRun run)
            {
                yield return ToGameOver(run, 5, false);
                HighScoresState table = Assert.IsType<HighScoresState>(run.State);
                // One gamer again, after the list was emptied, shows that a sign-in took place
                // during the run.
                Assert.Single(Gamer.SignedInGamers);
                Assert.Equal(5, Table(table).Score[0]);
                yield return run.Until(() => File.Exists(Path.Combine(run.DataFolder, "BorderDash", "highscores.lst")));
                yield return run.Press(Keys.Escape);
                Assert.IsType<GameOverState>(run.State);
            }
        }

        [Fact]
        public void AScoreEqualToARowGoesBelowItAndTheTableKeepsItsLength()
        {
            GameRun.Run(Script);

            IEnumerable Script(GameRun run)
            {
                yield return ToGameOver(run, 2, false);
                HighScoresState.HighScoreData entries = Table(Assert.IsType<HighScoresState>(run.State));
                Assert.Equal(5, entries.Count);
                // With score 2, the new row comes after all three rows already at 2, and the table
                // still has five rows.
                Assert.Equal(new[] { "Al", "Joe", "Dave", "Beth", Environment.UserName }, entries.PlayerName);
                Assert.Equal(new[] { 3, 2, 2, 2, 2 }, entries.Score);
            }
        }

        [Fact]
        public void AScoreThatDoesNotRankLeavesTheGameOverScreen()
        {
            GameRun.Run(Script);

            IEnumerable Script(GameRun run)
            {
                yield return ToGameOver(run, 0, false);
                Assert.IsType<GameOverState>(run.State);
                // AlwaysDisplay stays false when the score takes no row, unlike the ranking run,
                // where it is true.
                Assert.False(run.Game.HighScoresState.AlwaysDisplay);
            }
        }
    }
}
