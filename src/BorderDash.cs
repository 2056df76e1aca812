#region Using Statements
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using EasyStorage;
using XELibrary4;
#endregion

namespace BorderDash
{
    /// <summary>
    /// The game: it owns what every state shares (sprite batch, fonts, the 1280x720 screen target
    /// drawn into the safe area, sound, input, the state manager, storage and preferences) and
    /// creates every state at start-up, then changes to the title.
    /// </summary>
    public class BorderDash : Game
    {
        public GraphicsDeviceManager graphics;
        public SpriteBatch SpriteBatch;
        public SpriteFont gameFont, bigGameFont, controllerFont;

        public readonly int SCREEN_WIDTH = 1280;
        public readonly int SCREEN_HEIGHT = 720;
        public RenderTarget2D screenTarget;
        public Rectangle safeAreaRect;

        public SoundManager sound;
        public string introSong = "IntroSong";
        public InputHandler input;
        public GameStateManager gameManager;
        public SharedSaveDevice storageDevice;

        // Preferences share the high scores' container.
        readonly string prefsFilename = "prefs.txt";
        readonly string containerName = "BorderDash";
        public volatile bool prefsLoaded, prefsAreLoading;
        public int musicVolume = 8;
        public int sfxVolume = 8;

        public bool displayNotSignedin, displayNotAllowed;
        public int displayCounter;
        public PlayerIndex controllingPlayer = PlayerIndex.One;
        public int[] gamerIndex = { -1, -1, -1, -1 };

        public IPlayingState PlayingState;
        public ITitleIntroState TitleIntroState;
        public IMainMenuState MainMenuState;
        public IGameOverState GameOverState;
        public IHighScoresState HighScoresState;

        Random rand = new Random();

        public BorderDash()
        {
            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = SCREEN_WIDTH;
            graphics.PreferredBackBufferHeight = SCREEN_HEIGHT;
            Content.RootDirectory = "Content";

            input = new InputHandler(this);
            Components.Add(input);
            gameManager = new GameStateManager(this);
            Components.Add(gameManager);
            sound = new SoundManager();

            TitleIntroState = new global::BorderDash.TitleIntroState(this);
            MainMenuState = new global::BorderDash.MainMenuState(this);
            PlayingState = new global::BorderDash.PlayingState(this);
            GameOverState = new global::BorderDash.GameOverState(this);
            HighScoresState = new global::BorderDash.HighScoresState(this);
            Components.Add(TitleIntroState.Value);
            Components.Add(MainMenuState.Value);
            Components.Add(PlayingState.Value);
            Components.Add(GameOverState.Value);
            Components.Add(HighScoresState.Value);
            Components.Add(new PausedState(this));
            Components.Add(new BuyScreenState(this));
            Components.Add(new FadingState(this));
        }

        protected override void Initialize()
        {
            SpriteBatch = new SpriteBatch(GraphicsDevice);
            screenTarget = new RenderTarget2D(GraphicsDevice, SCREEN_WIDTH, SCREEN_HEIGHT);
            safeAreaRect = new Rectangle(0, 0, SCREEN_WIDTH, SCREEN_HEIGHT);

            base.Initialize();

            gameManager.ChangeState(TitleIntroState.Value, null);
        }

        protected override void LoadContent()
        {
            gameFont = Content.Load<SpriteFont>(@"Fonts\GameFont");
            bigGameFont = Content.Load<SpriteFont>(@"Fonts\BigGameFont");
            controllerFont = Content.Load<SpriteFont>(@"Fonts\ControllerFont");

            base.LoadContent();
        }

        protected override void Update(GameTime gameTime)
        {
            // Maps each pad to its signed-in gamer's index, -1 where nobody is signed in on it.
            for (int i = 0; i < gamerIndex.Length; i++)
            {
                gamerIndex[i] = Gamer.SignedInGamers.FindIndex(g => (int)g.PlayerIndex == i);
            }

            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);

            base.Draw(gameTime);
        }

        /// <summary>
        /// Queued on the thread pool by the title: reads the volumes and the safe area from the
        /// storage device, then marks the preferences loaded.
        /// </summary>
        public void loadPrefs(object state)
        {
            prefsAreLoading = true;

            if (storageDevice.FileExists(containerName, prefsFilename))
            {
                storageDevice.Load(containerName, prefsFilename, delegate(Stream stream)
                {
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        musicVolume = int.Parse(reader.ReadLine());
                        sfxVolume = int.Parse(reader.ReadLine());
                        safeAreaRect = new Rectangle(int.Parse(reader.ReadLine()), int.Parse(reader.ReadLine()),
                            int.Parse(reader.ReadLine()), int.Parse(reader.ReadLine()));
                    }
                });
            }
            sound.SetVolume("Music", (float)musicVolume / 10);
            sound.SetVolume("Default", (float)sfxVolume / 10);

            prefsLoaded = true;
            prefsAreLoading = false;
        }

        /// <summary>
        /// Writes the preferences back when the game exits, so they are there at the next start.
        /// </summary>
        void savePrefs()
        {
            storageDevice.Save(containerName, prefsFilename, delegate(Stream stream)
            {
                using (StreamWriter writer = new StreamWriter(stream))
                {
                    writer.WriteLine(musicVolume);
                    writer.WriteLine(sfxVolume);
                    writer.WriteLine(safeAreaRect.X);
                    writer.WriteLine(safeAreaRect.Y);
                    writer.WriteLine(safeAreaRect.Width);
                    writer.WriteLine(safeAreaRect.Height);
                }
            });
        }

        protected override void OnExiting(object sender, ExitingEventArgs args)
        {
            if (prefsLoaded && storageDevice != null && storageDevice.IsReady)
            {
                savePrefs();
            }

            base.OnExiting(sender, args);
        }

        /// <summary>
        /// Opens the marketplace for a player on LIVE with the right to buy; otherwise shows for
        /// three seconds why the full game can't be bought.
        /// </summary>
        public void TryToPurchase(PlayerIndex player)
        {
            int index = gamerIndex[(int)player];

            if (index != -1 && Gamer.SignedInGamers[index].IsSignedInToLive && Gamer.SignedInGamers[index].Privileges.AllowPurchaseContent)
            {
                Guide.ShowMarketplace(player);
                return;
            }

            sound.Play("errorSound");
            if (index != -1 && Gamer.SignedInGamers[index].IsSignedInToLive)
            {
                displayNotAllowed = true;
            }
            else
            {
                displayNotSignedin = true;
            }
            displayCounter = 180;   //display for 3 seconds
        }

        public void killAllVibration()
        {
            for (int i = 0; i < 4; i++)
            {
                GamePad.SetVibration((PlayerIndex)i, 0.0f, 0.0f);
            }
        }

        /// <summary>
        /// Draws text with its shadow two pixels down and right. Call between SpriteBatch.Begin
        /// and End.
        /// </summary>
        public void DrawShadowFont(SpriteFont font, string text, Vector2 position, Color color, Color shadowColor)
        {
            SpriteBatch.DrawString(font, text, position + new Vector2(2, 2), shadowColor);
            SpriteBatch.DrawString(font, text, position, color);
        }

        /// <summary>
        /// Draws each letter shaken by up to shake pixels, with a black shadow. Call between
        /// SpriteBatch.Begin and End.
        /// </summary>
        public void DrawCrazyText(ref SpriteFont font, string text, Vector2 position, int shake, Color color)
        {
            foreach (char letter in text)
            {
                string s = letter.ToString();
                Vector2 offset = new Vector2(rand.Next(-shake, shake + 1), rand.Next(-shake, shake + 1));
                DrawShadowFont(font, s, position + offset, color, Color.Black);
                position.X += font.MeasureString(s).X;
            }
        }
    }
}
