namespace BorderDash {
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using XELibrary4;

    /// <summary>
    /// This game state is entered after the game is over
    /// It then takes the player back to the title screen
    /// </summary>
    public sealed class GameOverState : BaseGameState, IGameOverState {

        int endGameStatus;

        Texture2D fixedCarTexture;
        Texture2D cloudTexture, hillTexture, mountainTexture;

        Texture2D creditsTexture;

        Vector2[] hillPos, mountainPos;
        Vector2 carPos;

        int frame = 0;
        bool gameFlashFast;
        bool showCredits;

        /// <summary>
        /// Constructor automatically includes the standard services: device, content, and input. Adds self
        /// to the game services container in Game.
        /// </summary>
        /// <param name="game"></param>
        public GameOverState(Game game)
            : base(game) {

            // Add this state to the Services collection
            game.Services.AddService(typeof(IGameOverState), this);
        }

        /// <summary>
        /// Set by other states before switching here; nothing in this class reads it.
        /// </summary>
        public int EndGameStatus {
            get {
                return endGameStatus;
            }
            set {
                endGameStatus = value;
            }
        }
        
        /// <summary>
        /// Gets called after graphics device gets initialized
        /// </summary>
        public override void Initialize() {

			// Hill Animation Positions
			//Mini-hills
			hillPos = new Vector2[2]; hillPos[0] = new Vector2(0.0f, 462.0f); hillPos[1] = new Vector2(-1280.0f, 462.0f);
			//Mountains
			mountainPos = new Vector2[2]; mountainPos[0] = new Vector2(300.0f, 264.0f); mountainPos[1] = new Vector2(-980.0f, 264.0f);

            base.Initialize();
        }

        /// <summary>
        /// Loads the textures used by this state.
        /// </summary>
        protected override void LoadContent() {

            // Load textures
            fixedCarTexture = Content.Load<Texture2D>(@"Textures\BroncoLoaded-Anim");
            cloudTexture = Content.Load<Texture2D>(@"Textures\SmallMoonClouds");
            hillTexture = Content.Load<Texture2D>(@"Textures\Hills");
            mountainTexture = Content.Load<Texture2D>(@"Textures\Mountains");

            creditsTexture = Content.Load<Texture2D>(@"Textures\BorderDashCredits");

            carPos = new Vector2(525, 520);
            
            base.LoadContent();
        }

        /// <summary>
        /// Write game logic here.
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Update(GameTime gameTime) {
            // Music volume setting is shifted by 2 before scaling, so a setting of 0 still plays
            // at 0.2 and 8 reaches full volume.
            OurGame.sound.SetVolume("Music", (OurGame.musicVolume + 2) / 10.0f);

            // Check if the player pressed the B or A button. If so, we go back to the MainMenuState.
            PlayerIndex pi;

            // While credits are open only B is handled, so Y, A and B cannot also leave to the
            // menu; the landscape keeps scrolling behind.
            if (showCredits) {
                // They want to close out the credits
                if (OurGame.input.WasPressed(OurGame.controllingPlayer, Buttons.B, Keys.B, out pi)) {
                    showCredits = false;
                }

                //Create Minihills moving
                for (int i = 0; i < hillPos.Length; i++) {
                    hillPos[i].X += 15;
                    // Hills move 15 per frame and jump back by a full screen and more, to -1280,
                    // keeping the two copies 1280 apart.
                    if (hillPos[i].X >= 1265) { hillPos[i].X = -1280; }

                    mountainPos[i].X += 1;
                    if (mountainPos[i].X >= 1280) { mountainPos[i].X = -1280; }
                }
                
                base.Update(gameTime);
                return;
            }
            
            if (OurGame.input.WasPressed(OurGame.controllingPlayer, Buttons.Y, Keys.Y, out pi)) {
                showCredits = true;
            }
            if (OurGame.input.WasPressed(OurGame.controllingPlayer, Buttons.B, Keys.B, out pi)
                || OurGame.input.WasPressed(OurGame.controllingPlayer, Buttons.A, Keys.A, out pi)) {
                GameManager.ChangeState(OurGame.MainMenuState.Value, OurGame.controllingPlayer);
            }

            //Toggle the flashing text.
            if (gameTime.TotalGameTime.Milliseconds % 10 == 0) { gameFlashFast = !gameFlashFast; }

            //Create Minihills moving
            for (int i = 0; i < hillPos.Length; i++) {
                hillPos[i].X += 15;
                if (hillPos[i].X >= 1265) { hillPos[i].X = -1280; }

                mountainPos[i].X += 1;
                if (mountainPos[i].X >= 1280) { mountainPos[i].X = -1280; }
            }

            //Handle fixed car animation
            if (gameTime.TotalGameTime.Milliseconds % 5 == 0) {
                // Three car frames, each a 256x128 cell of the sprite sheet, chosen as 256*frame.
                frame++;
                frame %= 3;
            }
            
            base.Update(gameTime);
        }

        /// <summary>
        /// Write drawing code here
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(GameTime gameTime) {
			
			OurGame.SpriteBatch.Begin();
            // The cloud layer is stretched to 1920 wide, wider than the 1280 layers.
            OurGame.SpriteBatch.Draw(cloudTexture, new Rectangle(0, 0, 1920, 720), Color.White);

			//Draw hill's in the background
			for (int i = 0; i < 2; i++) {
                OurGame.SpriteBatch.Draw(mountainTexture, mountainPos[i], Color.White);
            }
			for (int i = 0; i < 2; i++) {
                OurGame.SpriteBatch.Draw(hillTexture, hillPos[i], Color.White);
			}
			
			//Draw car
            OurGame.SpriteBatch.Draw(fixedCarTexture, carPos, new Rectangle(256 * frame, 0, 256, 128), Color.White);
            
            // Draw title screen option
			OurGame.SpriteBatch.DrawString(OurGame.controllerFont, ")", new Vector2(520, 185), Color.White, 0, Vector2.Zero, 0.45f, SpriteEffects.None, 1);
            if (gameFlashFast) {
                OurGame.DrawShadowFont(OurGame.gameFont, "Title Screen", new Vector2(565, 210), Color.White, Color.Black);
            }
            else {
                OurGame.DrawShadowFont(OurGame.gameFont, "Title Screen", new Vector2(565, 210), Color.Yellow, Color.Black);
            }

            //show credits text...
            OurGame.SpriteBatch.DrawString(OurGame.controllerFont, "(", new Vector2(520, 130), Color.White, 0, Vector2.Zero, 0.45f, SpriteEffects.None, 1);
            // Half the text width, used to center "Credits" around x 640 with a 15 pixel shift.
            int creditsSize = (int)(OurGame.gameFont.MeasureString("Credits").X / 2);
            if (gameFlashFast) {
                OurGame.DrawShadowFont(OurGame.gameFont, "Credits", new Vector2(640 - (creditsSize + 15), 155), Color.White, Color.Black);
            }
            else {
                OurGame.DrawShadowFont(OurGame.gameFont, "Credits", new Vector2(640 - (creditsSize + 15), 155), Color.Yellow, Color.Black);
            }

            //Show BorderDash credits
            if (showCredits) {
                // Drawn last inside the batch so the credits cover the whole scene.
                OurGame.SpriteBatch.Draw(creditsTexture, Vector2.Zero, Color.White);
            }

			OurGame.SpriteBatch.End();
            base.Draw(gameTime);
        }
    }
}
