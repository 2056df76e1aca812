/*
 * Checks play in level one: starting values, running and jumping, bricks and coins, throwing at
 * enemies, damage and the health bar, deportation and lives, and how the level's end leads on. In
 * trial mode the end leads to the buy screen; in the full game it leads to a bonus round and then
 * level two. Scripts yield key presses or update counts to GameRun and assert on the PlayingState
 * and its player between steps. Several tests set fields such as Lives, IsCaught, Health or
 * bonusTimer directly to reach a case without playing up to it.
 */
using System.Collections;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace BorderDash.Tests
{
    public class PlayingTests
    {
        [Fact]
        public void StartGameShowsLevelOne()
        {
            GameRun.Run(Script);

            IEnumerable Script(GameRun run)
            {
                yield return run.StartPlaying();
                PlayingState playing = run.Playing;
                Assert.Equal(1, playing.level);
                Assert.Equal(0, playing.Score);
                Assert.Equal(1, playing.MaxLevel);
                Assert.Equal(GameStatuses.Play, playing.status);
                Assert.Equal(2, playing.player.Lives);
                Assert.Equal(100, playing.player.Health);
                Assert.NotEmpty(playing.map.BoundingRectangles);
                Assert.NotEmpty(playing.coinMap.BoundingRectangles);
                Assert.NotEmpty(playing.enemies);

                // Each update gives a sprite new buffers and releases the old ones.
                DynamicVertexBuffer vertices = playing.player.VertexBuffer;
                DynamicIndexBuffer indices = playing.player.IndexBuffer;
                yield return 1;
                Assert.NotSame(vertices, playing.player.VertexBuffer);
                Assert.True(vertices.IsDisposed);
                Assert.True(indices.IsDisposed);
            }
        }

        [Fact]
        public void ArrowsRunAndSpaceJumps()
        {
            GameRun.Run(Script);

            IEnumerable Script(GameRun run)
            {
                yield return run.StartPlaying();
                Player player = run.Playing.player;
                float x = player.PositionX;
                // Ten presses of an arrow must move the player more than 30 units and turn it to
                // face that way.
                yield return run.Press(Keys.Right, 10);
                Assert.True(player.PositionX > x + 30);
                Assert.Equal(FacingDirection.Right, player.Direction);

                x = player.PositionX;
                yield return run.Press(Keys.Left, 10);
                Assert.True(player.PositionX < x - 30);
                Assert.Equal(FacingDirection.Left, player.Direction);

                // Twenty updates pass before the height is read. The animation checked is JumpLeft
                // because the last run was to the left.
                yield return 20;
                float y = player.PositionY;
                yield return run.Press(Keys.Space);
                Assert.True(player.PositionY < y - 30);
                Assert.Equal((int)AnimationType.JumpLeft, player.AnimType);
            }
        }

        [Fact]
        public void BrickHitFromBelowBreaksAndScores()
        {
            GameRun.Run(Script);

            IEnumerable Script(GameRun run)
            {
                yield return run.StartPlaying();
                // Level 1 has a coin brick right above the player's start.
                Assert.Equal(321, run.Playing.map.Map[9, 3]);
                // Jumping straight up from the start hits that brick. Twenty updates later its
                // cell is empty, the score is 10, and the coin map holds a coin in the same cell.
                yield return run.Press(Keys.Space);
                yield return 20;
                Assert.Equal(0, run.Playing.map.Map[9, 3]);
                Assert.Equal(10, run.Playing.Score);
                Assert.NotEqual(0, run.Playing.coinMap.Map[9, 3]);
            }
        }

        [Fact]
        public void CoinsScore()
        {
            GameRun.Run(Script);

            IEnumerable Script(GameRun run)
            {
                yield return run.StartPlaying();
                Assert.Equal(377, run.Playing.coinMap.Map[12, 6]);
                // Forty Right presses pass through two neighbouring coin cells; both are cleared
                // and the score reaches 200.
                yield return run.Press(Keys.Right, 40);
                Assert.Equal(0, run.Playing.coinMap.Map[12, 6]);
                Assert.Equal(0, run.Playing.coinMap.Map[12, 7]);
                Assert.Equal(200, run.Playing.Score);
            }
        }

        [Fact]
        public void LeftControlThrowsAndStunsAnEnemy()
        {
            GameRun.Run(Script);

            IEnumerable Script(GameRun run)
            {
                yield return run.StartPlaying();
                Enemy enemy = run.Playing.enemies[0];
                // After two steps right, LeftControl throws a projectile. Waiting on enemy 0's
                // health ends the wait at its first hit, however many updates that takes. That hit
                // leaves it at health 2, stopped and marked as damaged, with the projectile gone.
                yield return run.Press(Keys.Right, 2);
                yield return run.Press(Keys.LeftControl);
                Assert.NotEmpty(run.Playing.projectiles);
                yield return run.Until(() => enemy.Health < 3);
                Assert.Equal(2, enemy.Health);
                Assert.True(enemy.DamageCount > 0);
                Assert.Equal(0, enemy.VelocityX);
                Assert.Empty(run.Playing.projectiles);
            }
        }

        [Fact]
        public void AnEnemysTouchLowersTheHealthBar()
        {
            GameRun.Run(Script);

            IEnumerable Script(GameRun run)
            {
                yield return run.StartPlaying();
                Player player = run.Playing.player;
                Assert.Equal(350, player.HealthBarRect.Width);
                // The wait ends when health first drops, and the bar is checked two updates later.
                // Its width is 350 * Health / 100 in integer arithmetic, so health 77 gives 26950
                // / 100 = 269.
                yield return run.Until(() => player.Health < 100);
                yield return 2;
                Assert.True(player.HealthBarRect.Width < 350);
                Assert.Equal(350 * player.Health / 100, player.HealthBarRect.Width);
            }
        }

        [Fact]
        public void LosingTheLastLifeShowsDeportedThenGameOver()
        {
            GameRun.Run(Script);

            IEnumerable Script(GameRun run)
            {
                yield return run.StartPlaying();
                // Setting Lives to 0 and IsCaught skips playing to the loss. Two updates later a
                // fade with code 0 and a music fade is under way, and the game-over state holds
                // Lose. The wait then ends once GameOverState takes over.
                run.Playing.player.Lives = 0;
                run.Playing.player.IsCaught = true;
                yield return 2;
                FadingState fading = Assert.IsType<FadingState>(run.State);
                Assert.Equal(0, fading.FadeCode);
                Assert.True(fading.MusicFade);
                Assert.Equal((int)GameStatuses.Lose, run.Game.GameOverState.EndGameStatus);
                yield return run.Until(() => run.State is GameOverState);
            }
        }

        [Fact]
        public void DeportationSpendsAGreenCardBeforeALife()
        {
            GameRun.Run(Script);

            IEnumerable Script(GameRun run)
            {
                yield return run.StartPlaying();
                Player player = run.Playing.player;
                Vector2 start = player.Position;
                // Twenty steps right come first so the move back toward the start is visible.
                // Holding a green card, being caught spends the card, keeps both lives and puts
                // the player within 10 units of the start X.
                yield return run.Press(Keys.Right, 20);
                player.NumGreenCards = 1;
                player.IsCaught = true;
                yield return 1;
                Assert.Equal(0, player.NumGreenCards);
                Assert.Equal(2, player.Lives);
                Assert.True(player.PositionX < start.X + 10);

                // With no card left, health reaching 0 costs a life, refills health to 100, clears
                // IsCaught and keeps the game in play while lives remain.
                player.Health = 0;
                yield return 1;
                Assert.Equal(1, player.Lives);
                Assert.Equal(100, player.Health);
                Assert.False(player.IsCaught);
                Assert.IsType<PlayingState>(run.State);
            }
        }

        [Fact]
        public void EndOfLevelOneInTrialShowsTheBuyScreen()
        {
            GameRun.Run(Script);

            IEnumerable Script(GameRun run)
            {
                yield return run.StartPlaying();
                // 97 * 48 - 50 = 4606 puts the player close enough to the level's end that twenty
                // Right presses finish it: status becomes Win and, in trial mode, the buy screen
                // follows.
                run.Playing.player.PositionX = 97 * 48 - 50;
                yield return run.Press(Keys.Right, 20);
                Assert.Equal(GameStatuses.Win, run.Playing.status);
                Assert.IsType<BuyScreenState>(run.State);
            }
        }

        [Fact]
        public void EndOfLevelOneInTheFullGameLeadsToTheBonusRoundThenLevelTwo()
        {
            GameRun.Run(Script, null, 5000);

            IEnumerable Script(GameRun run)
            {
                yield return run.StartPlaying();
                // Trial mode is turned off before the end is reached. Finishing level one then
                // starts a bonus round without enemies and stays in play instead of showing the
                // buy screen.
                Guide.IsTrialMode = false;
                run.Playing.player.PositionX = 97 * 48 - 50;
                yield return run.Press(Keys.Right, 20);
                Assert.True(run.Playing.bonusRound);
                Assert.Empty(run.Playing.enemies);
                Assert.IsType<PlayingState>(run.State);

                // Setting bonusTimer to 2 lets the bonus round run out within three updates. The
                // fade that follows carries code -1, not the 0 of a lost game. It leads to level
                // two, which raises MaxLevel to 2, ends the bonus round and brings enemies back.
                run.Playing.bonusTimer = 2;
                yield return 3;
                FadingState fading = Assert.IsType<FadingState>(run.State);
                Assert.Equal(-1, fading.FadeCode);
                yield return run.Until(() => run.State is PlayingState);
                yield return 2;
                Assert.Equal(2, run.Playing.level);
                Assert.Equal(2, run.Playing.MaxLevel);
                Assert.False(run.Playing.bonusRound);
                Assert.NotEmpty(run.Playing.enemies);
            }
        }
    }
}
