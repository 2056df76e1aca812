/*
 * Runs one level of a side-scrolling platformer: each update reads the pad or keyboard, moves the
 * player, scrolls the camera, then settles coins, pickups, projectiles, enemies, Broncos and the
 * creatures that special coins call up, and finally checks for the level's end or a deportation.
 * LoadLevel parses a text file into a solid TileMap, a coin TileMap and lists of actors. It clears
 * every list and resets the player's position and health, so the same call serves a restart, the
 * bonus round and the next level. StartGame must run first, because Update and Draw do nothing
 * while player is null. Pause, fade and buy screens are pushed on the game state manager;
 * EndBonusRound sets loadNextLevel and pushes a fade, and the next Update that runs loads the
 * level. Draw renders the world into the shared 1280x720 target, adds the HUD, then scales that
 * target into the safe area.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using XELibrary4;
#endregion

namespace BorderDash
{
    /// <summary>
    /// The game itself: one level loop that runs the player, the enemies, the Bronco, the thrown
    /// projectiles, the pickups and the creatures the special coins call, over a solid map and a
    /// coin map loaded from the level files. Ends: deportation with no life left fades to the game
    /// over screen; the end of a level leads to the buy screen (trial, level 1) or to the bonus
    /// round and then the next level.
    /// </summary>
    public sealed class PlayingState : BaseGameState, IPlayingState
    {
        /// <summary>
        /// All grid-to-pixel conversions in this class go through this size: a cell at column c and
        /// row r sits at (c * TILE, r * TILE).
        /// </summary>
        const int TILE = TileMap.TILE_SIZE;
        const float RUN_SPEED = 5.0f;
        /// <summary>
        /// Negative because screen Y grows downward, so a jump starts by moving up.
        /// </summary>
        const float JUMP_SPEED = -18.0f;
        const int FULL_HEALTH = 100;
        const int ENEMY_HEALTH = 3;
        const int BONUS_TIME = 900;             // fifteen seconds
        /// <summary>
        /// At 6 it is faster than RUN_SPEED, so the camera can close the gap to a running player
        /// instead of falling ever further behind.
        /// </summary>
        const float CAMERA_SPEED = 6.0f;        // the most the camera scrolls in one update
        /// <summary>
        /// Level n loads levelNames[n - 1], and the level after the last one wraps round to the
        /// first.
        /// </summary>
        static readonly string[] levelNames = { "Level1", "Level2" };

        // Animation frames in the tile atlas: one row of frames for each animation type.
        static readonly int[,] playerFrames = { { 200, 200 }, { 202, 202 }, { 200, 201 }, { 202, 203 }, { 204, 204 }, { 205, 205 }, { 206, 207 } };
        /// <summary>
        /// Each array is one row of frame indices per animation type; the count of columns is the
        /// count of frames in each animation.
        /// </summary>
        static readonly int[,] enemyFrames = { { 240, 241 }, { 242, 243 } };
        static readonly int[,] broncoFrames = { { 250, 252, 254 } };
        static readonly int[,] cucuyFrames = { { 260, 261 }, { 262, 263 } };
        static readonly int[,] lloronaFrames = { { 280, 281, 282, 283 } };
        static readonly int[,] projectileFrames = { { 330, 331, 332, 333 } };

        int score;
        /// <summary>
        /// Starts at 1 in StartGame and goes up by one each time a next level loads, so it keeps
        /// counting after level wraps back to 1.
        /// </summary>
        int maxLevel;
        internal int level;
        /// <summary>
        /// Win makes Update call WinLevel instead of running the level; Lose is set only when a
        /// deportation finds no life left.
        /// </summary>
        internal GameStatuses status;
        internal bool bonusRound;
        /// <summary>
        /// Counts updates down from BONUS_TIME while bonusRound is true; at 0 the bonus ends.
        /// </summary>
        internal int bonusTimer;
        /// <summary>
        /// Set by EndBonusRound and acted on at the start of the next Update, so the level change
        /// waits for that update.
        /// </summary>
        bool loadNextLevel;

        internal Player player;
        internal TileMap map, coinMap;
        internal List<Enemy> enemies = new List<Enemy>();
        internal List<Bronco> broncos = new List<Bronco>();
        /// <summary>
        /// Each start is used once: UpdateBroncos removes it when it spawns the Bronco.
        /// </summary>
        List<Vector2> broncoStarts = new List<Vector2>();
        internal List<Projectile> projectiles = new List<Projectile>();
        internal List<PickUpObject> pickUps = new List<PickUpObject>();
        internal List<BreakingBlock> animBlocks = new List<BreakingBlock>();
        internal List<Llorona> lloronas = new List<Llorona>();
        internal List<Cucuy> cucuys = new List<Cucuy>();
        /// <summary>
        /// Holds how many updates each eating Cucuy has left of its meal; it is written when a meal
        /// starts and emptied only by LoadLevel.
        /// </summary>
        Dictionary<Cucuy, int> mealTimers = new Dictionary<Cucuy, int>();
        Vector2 playerStart;
        /// <summary>
        /// Only X ever changes; Y stays 0, so the view scrolls sideways only.
        /// </summary>
        internal Vector2 camera;

        BasicEffect effect;
        Texture2D tileTexture;
        Texture2D pixel;

        public PlayingState(Game game)
            : base(game)
        {
            // Registered so other states can reach this one through Game.Services by its
            // interface.
            game.Services.AddService(typeof(IPlayingState), this);
        }

        public int Score
        {
            get { return score; }
            set { score = value; }
        }

        public int MaxLevel
        {
            get { return maxLevel; }
            set { maxLevel = value; }
        }

        protected override void LoadContent()
        {
            tileTexture = Content.Load<Texture2D>(@"Textures\Tiles");

            effect = new BasicEffect(GraphicsDevice);
            effect.TextureEnabled = true;
            effect.Texture = tileTexture;
            // Maps pixel coordinates straight to the screen, with (0,0) at the top left and Y
            // growing downward, to match the tile positions.
            effect.Projection = Matrix.CreateOrthographicOffCenter(0, OurGame.SCREEN_WIDTH, OurGame.SCREEN_HEIGHT, 0, -1, 1);

            // A 1x1 white texture that SpriteBatch stretches and tints to draw the health bars.
            pixel = new Texture2D(GraphicsDevice, 1, 1);
            pixel.SetData(new Color[] { Color.White });

            base.LoadContent();
        }

        /// <summary>
        /// A new game: no score, level 1, a new player with 2 lives and full health.
        /// </summary>
        public void StartGame()
        {
            score = 0;
            maxLevel = 1;
            level = 1;
            bonusRound = false;
            loadNextLevel = false;
            // A new Player is made for each game, so its lives and green cards come back to
            // whatever its constructor gives.
            player = new Player(OurGame.graphics, playerFrames, 6);
            LoadLevel(levelNames[0]);
            // Set after LoadLevel so the first Update runs the level.
            status = GameStatuses.Play;
        }

        /// <summary>
        /// Reads a level file: one character a cell, 15 rows of 48 pixel tiles. '#' and '=' are
        /// ground and walls, 'B' and 'b' bricks 321 and 322; 'o', 'L' and 'C' the coins 377, 381
        /// and 357; 'P' is where the player starts, 'E' and 'G' enemies (a 'G' shows its health),
        /// 'H' where a Bronco comes in.
        /// </summary>
        void LoadLevel(string name)
        {
            string[] lines;
            using (StreamReader reader = new StreamReader(TitleContainer.OpenStream(Path.Combine(Content.RootDirectory, "Levels", name + ".txt"))))
            {
                // TrimEnd drops trailing blank lines so there is no empty last row; lines split
                // from Windows text keep a '\r', which the per-line TrimEnd below removes.
                lines = reader.ReadToEnd().TrimEnd().Split('\n');
            }

            // The grids are as wide as the longest line; cells past the end of a shorter line stay
            // 0, which means empty.
            int columns = 0;
            foreach (string line in lines)
                columns = Math.Max(columns, line.TrimEnd().Length);
            int[,] solid = new int[lines.Length, columns];
            int[,] coins = new int[lines.Length, columns];

            // Everything from the last level or life is dropped here, so a restart never keeps old
            // enemies, projectiles or creatures.
            enemies.Clear();
            broncos.Clear();
            broncoStarts.Clear();
            projectiles.Clear();
            pickUps.Clear();
            animBlocks.Clear();
            lloronas.Clear();
            cucuys.Clear();
            mealTimers.Clear();

            for (int row = 0; row < lines.Length; row++)
            {
                string line = lines[row].TrimEnd();
                for (int col = 0; col < line.Length; col++)
                {
                    Vector2 pos = new Vector2(col * TILE, row * TILE);
                    switch (line[col])
                    {
                        case '#': solid[row, col] = 1; break;
                        case '=': solid[row, col] = 2; break;
                        case 'B': solid[row, col] = 321; break;
                        case 'b': solid[row, col] = 322; break;
                        case 'o': coins[row, col] = 377; break;
                        case 'L': coins[row, col] = 381; break;
                        case 'C': coins[row, col] = 357; break;
                        // A later 'P' overwrites an earlier one; with none, playerStart keeps its
                        // last value.
                        case 'P': playerStart = pos; break;
                        case 'E':
                            // Enemies start walking left at 2 pixels an update; the 'G' form
                            // passes an extra 1.0f to the constructor.
                            enemies.Add(NewEnemy(new Enemy(OurGame.graphics, new Vector2(-2, 0), enemyFrames, 8, Vector2.One), pos));
                            break;
                        case 'G':
                            enemies.Add(NewEnemy(new Enemy(OurGame.graphics, new Vector2(-2, 0), enemyFrames, 8, Vector2.One, 1.0f), pos));
                            break;
                        // No Bronco is made yet; UpdateBroncos spawns one when the screen reaches
                        // this point.
                        case 'H': broncoStarts.Add(pos); break;
                    }
                }
            }

            map = new TileMap(OurGame.graphics, solid);
            coinMap = new TileMap(OurGame.graphics, coins);

            // Only position, velocity, health and the caught and deported flags are reset; lives,
            // green cards and the score carry over.
            player.Position = playerStart;
            player.Velocity = Vector2.Zero;
            player.Health = FULL_HEALTH;
            player.IsCaught = false;
            player.IsDeported = false;
            camera = Vector2.Zero;
        }

        /// <summary>
        /// Places the health bar at the start position, so an enemy still waiting beyond the screen
        /// has its bar in the right place.
        /// </summary>
        static Enemy NewEnemy(Enemy enemy, Vector2 pos)
        {
            enemy.Position = pos;
            enemy.Health = ENEMY_HEALTH;
            enemy.setHealthBarPosition(pos);
            return enemy;
        }

        public override void Update(GameTime gameTime)
        {
            PlayerIndex pi;

            // Before StartGame there is no level, so only the base update runs.
            if (player == null)
            {
                base.Update(gameTime);
                return;
            }

            // Back from the bonus round's fade: on to the next level, after the last to level 1.
            if (loadNextLevel)
            {
                loadNextLevel = false;
                // Level 1 gives 1 % 2 + 1 = 2; level 2 gives 2 % 2 + 1 = 1.
                level = level % levelNames.Length + 1;
                maxLevel++;
                LoadLevel(levelNames[level - 1]);
                status = GameStatuses.Play;
            }

            // In trial mode on level 1, WinLevel returns without changing status, so this branch
            // runs again on every later update.
            if (status == GameStatuses.Win)
            {
                WinLevel();
                base.Update(gameTime);
                return;
            }

            if (Input.WasPressed(PlayerIndexInControl, Buttons.Start, Keys.Escape, out pi))
            {
                GameManager.PushState(((IPausedState)Game.Services.GetService(typeof(IPausedState))).Value, PlayerIndexInControl);
                base.Update(gameTime);
                return;
            }

            // The player moves first so the camera, coins, pickups and contacts all use his new
            // position.
            UpdatePlayer(gameTime);
            UpdateCamera();
            TakeCoins();
            UpdatePickUps();
            UpdateProjectiles();
            UpdateEnemies(gameTime);
            UpdateBroncos(gameTime);
            UpdateCreatures(gameTime);

            // Walks backward so RemoveAt does not skip the next block; a block leaves once its
            // life counter reaches 0.
            for (int i = animBlocks.Count - 1; i >= 0; i--)
            {
                animBlocks[i].update(gameTime);
                if (animBlocks[i].getLifeCounter() <= 0)
                    animBlocks.RemoveAt(i);
            }

            // A back bar 200 wide with 75 health gives 200 * 75 / 100 = 150; negative health
            // counts as 0.
            player.setHealthBarWidth(player.HealthBarBackRect.Width * Math.Max(player.Health, 0) / FULL_HEALTH);

            // During the bonus round only the timer ends the round, so reaching the end of the
            // bonus map does not win a level.
            if (bonusRound)
            {
                if (--bonusTimer <= 0)
                    EndBonusRound();
            }
            else if (player.PositionX >= (map.Map.GetLength(1) - 3) * TILE)
            {
                // With 100 columns the level is won once X reaches 97 * TILE, three tiles before
                // the right edge.
                status = GameStatuses.Win;
            }

            if (player.IsCaught || player.Health <= 0)
            {
                player.IsDeported = true;
            }
            // Deport runs in the same update as the catch, so no caught or dead frame is drawn
            // first.
            if (player.IsDeported)
            {
                Deport();
            }

            base.Update(gameTime);
        }

        void UpdatePlayer(GameTime gameTime)
        {
            PlayerIndex pi;
            // With no controlling player set, the first pad is read.
            GamePadState pad = Input.GamePads[(int)(PlayerIndexInControl ?? PlayerIndex.One)];

            // A strip two pixels tall just under the player's box: he is standing if it touches
            // any solid tile.
            Rectangle feet = player.BoundingRectangle;
            feet.Y = feet.Bottom;
            feet.Height = 2;
            bool standing = map.BoundingRectangles.Exists(r => r.BoundingRectangle.Intersects(feet));

            // Left is tested first, so holding both directions runs left.
            if (Input.KeyboardState.IsHoldingKey(Keys.Left) || pad.IsButtonDown(Buttons.DPadLeft))
            {
                player.VelocityX = -RUN_SPEED;
                player.Direction = FacingDirection.Left;
            }
            else if (Input.KeyboardState.IsHoldingKey(Keys.Right) || pad.IsButtonDown(Buttons.DPadRight))
            {
                player.VelocityX = RUN_SPEED;
                player.Direction = FacingDirection.Right;
            }
            else
            {
                player.VelocityX = 0;
            }

            // Jumps only from the ground; standing is cleared so this update already picks the
            // jump animation.
            if (standing && Input.WasPressed(PlayerIndexInControl, Buttons.A, Keys.Space, out pi))
            {
                player.VelocityY = JUMP_SPEED;
                standing = false;
            }

            bool left = player.Direction == FacingDirection.Left;
            if (!standing)
                player.AnimType = (int)(left ? AnimationType.JumpLeft : AnimationType.JumpRight);
            else if (player.VelocityX != 0)
                player.AnimType = (int)(left ? AnimationType.RunLeft : AnimationType.RunRight);
            else
                player.AnimType = (int)(left ? AnimationType.NoneLeft : AnimationType.NoneRight);

            if (Input.WasPressed(PlayerIndexInControl, Buttons.X, Keys.LeftControl, out pi))
            {
                // The projectile starts 24 pixels ahead of the player and flies at (10, -4) that
                // way, so it is thrown forward and up.
                float dir = left ? -1 : 1;
                projectiles.Add(new Projectile(OurGame.graphics, 0, projectileFrames, 4,
                    player.Position + new Vector2(dir * 24, 0), new Vector2(dir * 10, -4), new Vector2(0.5f, 0.5f)));
            }

            // A brick broken from below scores.
            if (player.update(gameTime, map, coinMap, animBlocks, pickUps))
            {
                // Each update in which player.update returns true adds 10.
                score += 10;
            }

            // The player stays inside the level.
            player.PositionX = MathHelper.Clamp(player.PositionX, 0, (map.Map.GetLength(1) - 1) * TILE);
        }

        /// <summary>
        /// The camera scrolls toward the player, keeping him a third of the way across the screen.
        /// </summary>
        void UpdateCamera()
        {
            // Player at X 1000: 1000 - 1280 / 3 = 1000 - 426 = 574, then clamped between 0 and the
            // map width less one screen.
            float target = MathHelper.Clamp(player.PositionX - OurGame.SCREEN_WIDTH / 3, 0, map.Map.GetLength(1) * TILE - OurGame.SCREEN_WIDTH);
            // Camera at 560 with target 574 moves only 6, to 566; it reaches the target over later
            // updates.
            camera.X += MathHelper.Clamp(target - camera.X, -CAMERA_SPEED, CAMERA_SPEED);
        }

        void TakeCoins()
        {
            // Every coin tile the player overlaps this update is taken, so touching two coins at
            // once takes both.
            List<TileRectangle> taken = coinMap.BoundingRectangles.FindAll(r => r.BoundingRectangle.Intersects(player.BoundingRectangle));
            if (taken.Count == 0)
                return;

            foreach (TileRectangle coin in taken)
            {
                // Location holds column in X and row in Y; clearing the cell means a coin can be
                // taken only once.
                coinMap.Map[(int)coin.Location.Y, (int)coin.Location.X] = 0;
                switch (coin.BlockType)
                {
                    case 377:
                        score += 100;
                        break;

                    case 381:   // La Llorona comes for the closest enemy
                        // La Llorona starts at the screen's left edge, 100 pixels from the top.
                        Llorona llorona = new Llorona(OurGame.graphics, lloronaFrames, 6, Vector2.One, new Vector2(camera.X, 100));
                        // With no enemy left that is not food this is null, and she has no target.
                        llorona.setCloseEnemy(ClosestEnemy(player.Position));
                        lloronas.Add(llorona);
                        break;

                    case 357:   // El Cucuy walks in from the right
                        cucuys.Add(new Cucuy(OurGame.graphics, cucuyFrames, 6, Vector2.One,
                            new Vector2(camera.X + OurGame.SCREEN_WIDTH - TILE, player.PositionY - TILE)));
                        break;
                }
            }
            // The coin map is rebuilt once after all taken cells are cleared, not once per coin.
            coinMap.BuildChunk();
        }

        Enemy ClosestEnemy(Vector2 pos)
        {
            // Enemies being eaten are skipped; on equal distances the first in the list is kept.
            Enemy closest = null;
            foreach (Enemy e in enemies)
            {
                if (!e.IsFood && (closest == null || Vector2.Distance(e.Position, pos) < Vector2.Distance(closest.Position, pos)))
                    closest = e;
            }
            return closest;
        }

        void UpdatePickUps()
        {
            for (int i = pickUps.Count - 1; i >= 0; i--)
            {
                PickUpObject p = pickUps[i];
                // The pickup moves before the overlap test, so it is caught where it lands this
                // update.
                p.update(map);
                if (!p.BoundingRectangle.Intersects(player.BoundingRectangle))
                    continue;

                switch (p.getType())
                {
                    case 0: player.NumGreenCards++; break;
                    case 1: score += 500; break;
                    // Health 90 becomes 100, not 115.
                    case 2: player.Health = Math.Min(FULL_HEALTH, player.Health + 25); break;
                    case 3: player.Lives++; break;
                }
                pickUps.RemoveAt(i);
            }
        }

        void UpdateProjectiles()
        {
            for (int i = projectiles.Count - 1; i >= 0; i--)
            {
                Projectile p = projectiles[i];
                p.update(map, true);
                // Only the first enemy hit is hurt; one being eaten is ignored.
                Enemy hit = enemies.Find(e => !e.IsFood && e.BoundingRectangle.Intersects(p.BoundingRectangle));
                if (hit != null)
                {
                    // A hit hurts the enemy and stuns it until its damage count runs out.
                    hit.decHealth(1);
                    // 60 updates of stun; UpdateEnemies counts it down.
                    hit.DamageCount = 60;
                    hit.Velocity = Vector2.Zero;
                    if (hit.Health <= 0)
                    {
                        enemies.Remove(hit);
                        score += 200;
                    }
                }
                // A projectile goes on a hit or when its life runs out, whichever comes first.
                if (hit != null || p.getLifeCounter() <= 0)
                    projectiles.RemoveAt(i);
            }
        }

        void UpdateEnemies(GameTime gameTime)
        {
            // One tile beyond the screen's right edge, so an enemy starts moving just before it
            // comes into view.
            float screenRight = camera.X + OurGame.SCREEN_WIDTH + TILE;
            for (int i = enemies.Count - 1; i >= 0; i--)
            {
                Enemy e = enemies[i];
                // Enemies ahead wait until the screen reaches them.
                if (e.PositionX > screenRight)
                    continue;

                if (e.DamageCount > 0)
                    e.decDamageCount();
                e.update(map.BoundingRectangles, gameTime);
                e.setHealthBarPosition(e.Position);
                // A full bar is 64 pixels: 2 health left gives 64 * 2 / 3 = 42.
                e.setHealthBarWidth(64 * Math.Max(e.Health, 0) / ENEMY_HEALTH);

                // An enemy that falls below the bottom row of the map is removed.
                if (e.PositionY > map.Map.GetLength(0) * TILE)
                {
                    enemies.RemoveAt(i);
                    continue;
                }
                if (!e.IsFood && e.BoundingRectangle.Intersects(player.BoundingRectangle))
                {
                    // Contact takes 1 health every update it lasts, so 100 health lasts 100
                    // updates of contact.
                    player.decHealth(1);
                }
            }
        }

        void UpdateBroncos(GameTime gameTime)
        {
            // A Bronco comes in from the right when the screen's edge reaches its start.
            for (int i = broncoStarts.Count - 1; i >= 0; i--)
            {
                if (camera.X + OurGame.SCREEN_WIDTH >= broncoStarts[i].X)
                {
                    Bronco b = new Bronco(OurGame.graphics, broncoFrames, 6, new Vector2(2, 1));
                    // The Bronco appears at the screen's right edge, not at its recorded X, so it
                    // always comes in from the edge.
                    b.Position = new Vector2(camera.X + OurGame.SCREEN_WIDTH, broncoStarts[i].Y);
                    broncos.Add(b);
                    broncoStarts.RemoveAt(i);
                }
            }

            for (int i = broncos.Count - 1; i >= 0; i--)
            {
                Bronco b = broncos[i];
                b.update(map.BoundingRectangles, gameTime);
                // Touching the Bronco's own box catches the player; passing through its jump
                // rectangle without touching scores 300, once per Bronco.
                if (b.BoundingRectangle.Intersects(player.BoundingRectangle))
                {
                    player.IsCaught = true;
                }
                else if (!b.getJumped() && b.getJumpRectangle().Intersects(player.BoundingRectangle))
                {
                    b.setJumped(true);
                    score += 300;
                }
                // Broncos, and below the creatures, are removed two tiles behind the screen's left
                // edge.
                if (b.PositionX < camera.X - 2 * TILE)
                    broncos.RemoveAt(i);
            }
        }

        void UpdateCreatures(GameTime gameTime)
        {
            for (int i = lloronas.Count - 1; i >= 0; i--)
            {
                Llorona l = lloronas[i];
                // She is given the camera's top speed so she can keep pace with the scrolling
                // screen.
                l.setScreenSpeed(CAMERA_SPEED);
                l.update(gameTime);
                Enemy target = l.getClosestEnemy();
                if (target != null && l.BoundingRectangle.Intersects(target.BoundingRectangle))
                {
                    // The enemy she reaches is taken away.
                    enemies.Remove(target);
                    // Her target is cleared so she stops chasing an enemy that is gone.
                    l.setCloseEnemy(null);
                }
                else if (target != null && !enemies.Contains(target))
                {
                    // The enemy was removed some other way, by a projectile, a fall or a Cucuy, so
                    // she stops chasing it.
                    l.setCloseEnemy(null);
                }
                if (l.PositionX < camera.X - 2 * TILE)
                    lloronas.RemoveAt(i);
            }

            for (int i = cucuys.Count - 1; i >= 0; i--)
            {
                Cucuy c = cucuys[i];
                c.update(map.BoundingRectangles, gameTime);
                // While eating, the Cucuy skips looking for food and the removal check.
                if (c.getIsEating())
                {
                    // The meal lasts 60 updates; then every food enemy under the Cucuy is removed.
                    if (--mealTimers[c] <= 0)
                    {
                        // The meal is done: the enemy is gone and the Cucuy walks on.
                        enemies.RemoveAll(e => e.IsFood && e.BoundingRectangle.Intersects(c.BoundingRectangle));
                        c.setIsEating(false);
                    }
                    continue;
                }
                Enemy food = enemies.Find(e => !e.IsFood && e.BoundingRectangle.Intersects(c.BoundingRectangle));
                if (food != null)
                {
                    // Marking it food makes projectiles, contact damage, ClosestEnemy and other
                    // Cucuys ignore it.
                    food.IsFood = true;
                    c.setIsEating(true);
                    mealTimers[c] = 60;
                }
                // A Cucuy also leaves when it falls below the map.
                if (c.PositionX < camera.X - 2 * TILE || c.PositionY > map.Map.GetLength(0) * TILE)
                    cucuys.RemoveAt(i);
            }
        }

        /// <summary>
        /// Caught or out of health: a green card is spent instead of a life where he has one, and
        /// the level starts again. With no life left the game is over.
        /// </summary>
        void Deport()
        {
            // Cleared first, so the next update does not deport again.
            player.IsDeported = false;
            // A green card is used up before any life.
            if (player.NumGreenCards > 0)
            {
                player.NumGreenCards--;
            }
            else if (player.Lives > 0)
            {
                player.Lives--;
            }
            else
            {
                status = GameStatuses.Lose;
                OurGame.GameOverState.EndGameStatus = (int)GameStatuses.Lose;
                // Fade code 0 in black with the music fading, after the game over screen has been
                // told the game was lost.
                Fade(0, Color.Black, true);
                return;
            }
            // During the bonus round the bonus map reloads and bonusTimer keeps counting from
            // where it was.
            LoadLevel(bonusRound ? "Bonus" : levelNames[level - 1]);
        }

        void Fade(int fadeCode, Color color, bool musicFade)
        {
            IFadingState fading = (IFadingState)Game.Services.GetService(typeof(IFadingState));
            fading.FadeCode = fadeCode;
            fading.Color = color;
            fading.MusicFade = musicFade;
            // The fade is given the current music volume so it can start from it.
            fading.Volume = OurGame.sound.GetVolume("Music");
            GameManager.PushState(fading.Value, PlayerIndexInControl);
        }

        /// <summary>
        /// The end of a level: in trial mode level 1 stops at the buy screen until the game is
        /// bought; otherwise the bonus round starts.
        /// </summary>
        void WinLevel()
        {
            // Guide.IsTrialMode is true while the game is a trial.
            if (Guide.IsTrialMode && level == 1)
            {
                GameManager.PushState(((IBuyScreenState)Game.Services.GetService(typeof(IBuyScreenState))).Value, PlayerIndexInControl);
                return;
            }

            bonusRound = true;
            bonusTimer = BONUS_TIME;
            LoadLevel("Bonus");
            // Cleared after LoadLevel, so the bonus map keeps its coins but has no enemies or
            // Broncos.
            enemies.Clear();
            broncoStarts.Clear();
            status = GameStatuses.Play;
        }

        void EndBonusRound()
        {
            bonusRound = false;
            loadNextLevel = true;
            // Fade code -1 in white with the music left as it is.
            Fade(-1, Color.White, false);
        }

        public override void Draw(GameTime gameTime)
        {
            if (player == null)
            {
                base.Draw(gameTime);
                return;
            }

            // Everything below is drawn into the 1280x720 target, then scaled in one draw at the
            // end.
            GraphicsDevice.SetRenderTarget(OurGame.screenTarget);
            GraphicsDevice.Clear(Color.CornflowerBlue);
            GraphicsDevice.BlendState = BlendState.AlphaBlend;
            GraphicsDevice.DepthStencilState = DepthStencilState.None;
            GraphicsDevice.RasterizerState = RasterizerState.CullNone;
            // Point sampling keeps the tile pixels sharp when the target is scaled.
            GraphicsDevice.SamplerStates[0] = SamplerState.PointClamp;

            // Shifting by minus the camera turns world positions into screen positions for every
            // draw through the effect.
            effect.View = Matrix.CreateTranslation(-camera.X, -camera.Y, 0);

            // The placeholder atlas is plain white, so each kind of thing gets its own tint.
            ApplyEffect(Color.SaddleBrown);
            // ApplyEffect comes before each group's draws, so each tint covers everything drawn
            // until the next call.
            map.draw();
            ApplyEffect(Color.Gold);
            coinMap.draw();
            foreach (BreakingBlock b in animBlocks) b.draw();
            foreach (PickUpObject p in pickUps) p.draw();
            ApplyEffect(Color.DarkRed);
            foreach (Enemy e in enemies) e.draw();
            ApplyEffect(Color.Black);
            foreach (Bronco b in broncos) b.draw();
            foreach (Cucuy c in cucuys) c.draw();
            ApplyEffect(Color.GhostWhite);
            foreach (Llorona l in lloronas) l.draw();
            foreach (Projectile p in projectiles) p.draw();
            ApplyEffect(Color.Navy);
            player.draw();

            // The HUD is drawn with SpriteBatch in screen coordinates, after the world.
            OurGame.SpriteBatch.Begin();
            foreach (Enemy e in enemies)
            {
                Rectangle bar = e.HealthBarRect;
                // Enemy bars are kept in world coordinates, so only the camera's X is taken off
                // here.
                bar.X -= (int)camera.X;
                OurGame.SpriteBatch.Draw(pixel, bar, Color.LimeGreen);
            }
            // The player's bars are drawn as stored, with no camera shift.
            OurGame.SpriteBatch.Draw(pixel, player.HealthBarBackRect, Color.DarkRed);
            OurGame.SpriteBatch.Draw(pixel, player.HealthBarRect, Color.LimeGreen);
            OurGame.DrawShadowFont(OurGame.gameFont, "Score: " + score, new Vector2(60, 30), Color.White, Color.Black);
            OurGame.DrawShadowFont(OurGame.gameFont, "Lives: " + player.Lives + "   Green Cards: " + player.NumGreenCards, new Vector2(60, 70), Color.White, Color.Black);
            OurGame.DrawShadowFont(OurGame.gameFont, bonusRound ? "Bonus Round" : "Level " + level, new Vector2(900, 30), Color.Yellow, Color.Black);
            OurGame.SpriteBatch.End();

            GraphicsDevice.SetRenderTarget(null);
            OurGame.SpriteBatch.Begin();
            // A safe area of (64, 36, 1152, 648) would shrink the whole 1280x720 image to 90% and
            // centre it.
            OurGame.SpriteBatch.Draw(OurGame.screenTarget, OurGame.safeAreaRect, Color.White);
            OurGame.SpriteBatch.End();

            base.Draw(gameTime);
        }

        void ApplyEffect(Color tint)
        {
            effect.DiffuseColor = tint.ToVector3();
            // Changing DiffuseColor alone does not reach the device; the pass must be applied
            // again before the next draw.
            effect.CurrentTechnique.Passes[0].Apply();
        }
    }
}
