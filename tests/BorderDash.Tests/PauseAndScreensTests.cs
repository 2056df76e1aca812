/*
 * Drives the game with scripted key presses to check the pause menu, the volume settings, the help
 * overlay, the trial purchase notice and the buy screen at the end of level one. Each test hands
 * GameRun.Run a local iterator that yields key actions, waits or update counts, and makes its
 * assertions between them. Each check therefore reads the state reached at that point. Two runs
 * share saved settings by passing the folder the first Run returns into the second.
 */
using System.Collections;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace BorderDash.Tests
{
    public class PauseAndScreensTests
    {
        [Fact]
        public void EscapePausesAndResumeOrBGoBackToTheGame()
        {
            GameRun.Run(Script);

            IEnumerable Script(GameRun run)
            {
                yield return run.StartPlaying();
                Vector2 where = run.Playing.player.Position;
                yield return run.Press(Keys.Escape);
                Assert.IsType<PausedState>(run.State);
                // Ten Right presses while paused must leave the position recorded before the pause
                // unchanged.
                yield return run.Press(Keys.Right, 10);
                Assert.Equal(where, run.Playing.player.Position);
                yield return run.Press(Keys.Enter);
                Assert.IsType<PlayingState>(run.State);
                yield return run.Press(Keys.Escape);
                yield return run.Press(Keys.B);
                Assert.IsType<PlayingState>(run.State);
            }
        }

        [Fact]
        public void VolumeLevelsWrapAndAreKeptAtExit()
        {
            string folder = GameRun.Run(Script);

            IEnumerable Script(GameRun run)
            {
                yield return run.StartPlaying();
                yield return run.Press(Keys.Escape);
                // One Down from the first pause entry reaches music volume and a second reaches
                // effects volume; three Enters bring music to 0, wrapping round as the name says.
                yield return run.Press(Keys.Down);
                for (int i = 0; i < 3; i++)
                    yield return run.Press(Keys.Enter);
                Assert.Equal(0, run.Game.musicVolume);
                // In both checks the category volume equals the level divided by ten: music level
                // 0 gives 0f and effects level 9 gives 0.9f.
                Assert.Equal(0f, run.Game.sound.GetVolume("Music"));
                yield return run.Press(Keys.Down);
                yield return run.Press(Keys.Enter);
                Assert.Equal(9, run.Game.sfxVolume);
                Assert.Equal(0.9f, run.Game.sound.GetVolume("Default"));
                // Exit, then quit from the title.
                yield return run.Press(Keys.Up);
                yield return run.Press(Keys.Up);
                yield return run.Press(Keys.Up);
                yield return run.Press(Keys.Enter);
                Assert.IsType<TitleIntroState>(run.State);
                yield return run.Press(Keys.Escape);
            }

            // The second run gets the first run's folder, so the volumes it reads show what the
            // first run kept after Escape ended it.
            GameRun.Run(Next, folder);

            IEnumerable Next(GameRun next)
            {
                yield return next.TitleReady();
                Assert.Equal(0, next.Game.musicVolume);
                Assert.Equal(9, next.Game.sfxVolume);
            }
        }

        [Fact]
        public void HelpStaysUntilB()
        {
            GameRun.Run(Script);

            IEnumerable Script(GameRun run)
            {
                yield return run.StartPlaying();
                yield return run.Press(Keys.Escape);
                for (int i = 0; i < 3; i++)
                    yield return run.Press(Keys.Down);
                yield return run.Press(Keys.Enter);
                // While help shows, Up and Enter do nothing; B closes only the help.
                yield return run.Press(Keys.Up);
                yield return run.Press(Keys.Enter);
                Assert.IsType<PausedState>(run.State);
                yield return run.Press(Keys.B);
                Assert.IsType<PausedState>(run.State);
                yield return run.Press(Keys.B);
                Assert.IsType<PlayingState>(run.State);
            }
        }

        [Fact]
        public void PurchaseInTrialSaysToSignIntoLiveForAboutThreeSeconds()
        {
            GameRun.Run(Script);

            IEnumerable Script(GameRun run)
            {
                yield return run.StartPlaying();
                yield return run.Press(Keys.Escape);
                // Four Downs reach the purchase entry. In trial mode without a Live sign-in, this
                // raises the not-signed-in notice rather than the not-allowed one, and plays the
                // error sound.
                for (int i = 0; i < 4; i++)
                    yield return run.Press(Keys.Down);
                yield return run.Press(Keys.Enter);
                Assert.True(run.Game.displayNotSignedin);
                Assert.False(run.Game.displayNotAllowed);
                Assert.True(run.Game.sound.IsPlaying("errorSound"));
                // The notice is still up after 150 more updates and gone 40 after that, which
                // brackets the roughly three seconds of the test name; the game stays paused
                // throughout.
                yield return 150;
                Assert.True(run.Game.displayNotSignedin);
                yield return 40;
                Assert.False(run.Game.displayNotSignedin);
                Assert.IsType<PausedState>(run.State);
            }
        }

        [Fact]
        public void ExitFromThePauseMenuGoesToTheTitle()
        {
            GameRun.Run(Script);

            IEnumerable Script(GameRun run)
            {
                yield return run.StartPlaying();
                yield return run.Press(Keys.Escape);
                yield return run.Press(Keys.Up);
                yield return run.Press(Keys.Enter);
                Assert.IsType<TitleIntroState>(run.State);
            }
        }

        /// <summary>
        /// Starts a game and runs the player into the end of level one so a script can continue
        /// from the buy screen. The X set is 97 * 48 - 50 = 4606, the spot
        /// EndOfLevelOneInTrialShowsTheBuyScreen also uses. Right is held until the buy screen
        /// appears rather than for a fixed count. It is then released so the held key does not
        /// carry into the caller's next steps.
        /// </summary>
        static IEnumerable ToBuyScreen(GameRun run)
        {
            yield return run.StartPlaying();
            run.Playing.player.PositionX = 97 * 48 - 50;
            yield return run.Hold(Keys.Right);
            yield return run.Until(() => run.State is BuyScreenState);
            yield return run.Release(Keys.Right);
        }

        [Fact]
        public void BuyScreenAFailsWithoutLiveAndBGoesToTheTitle()
        {
            GameRun.Run(Script);

            IEnumerable Script(GameRun run)
            {
                yield return ToBuyScreen(run);
                // The error sound must be silent on arrival, so the check after A shows that A
                // caused it.
                Assert.False(run.Game.sound.IsPlaying("errorSound"));
                yield return run.Press(Keys.A);
                Assert.True(run.Game.sound.IsPlaying("errorSound"));
                Assert.IsType<BuyScreenState>(run.State);
                yield return run.Press(Keys.B);
                Assert.IsType<TitleIntroState>(run.State);
            }
        }

        [Fact]
        public void BuyScreenPopsOnceTheGameIsBoughtAndPlayGoesOn()
        {
            GameRun.Run(Script);

            IEnumerable Script(GameRun run)
            {
                yield return ToBuyScreen(run);
                // Leaving trial mode while the buy screen is up is enough for the game to return
                // to play by itself; two updates later the bonus round is running.
                Guide.IsTrialMode = false;
                yield return run.Until(() => run.State is PlayingState);
                yield return 2;
                Assert.True(run.Playing.bonusRound);
            }
        }
    }
}
