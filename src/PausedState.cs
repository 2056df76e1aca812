/*
 * Overlays the pause menu on a half-transparent texture and runs its choices: resume, music and
 * sound volume, help, a purchase entry in trial mode, and exit. Update first handles the help
 * overlay, message timers and the Guide, then the A/Enter action for the current selection, then
 * up/down movement with wraparound. B closes the help overlay when it is open, and otherwise
 * leaves the menu. Exit is always the last item, so trial mode moves it from index 4 to 5. Draw
 * lays the items out 40 pixels apart, pulses the selected one and shows the current volume for the
 * two volume entries.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
#endregion

namespace BorderDash
{
    /// <summary>
    /// This is the state when the player pauses the game during gameplay.  It draws the pause menu over the game
    /// and handles resuming, the volume settings, help, purchasing and exiting.
    /// </summary>
    public sealed class PausedState : BaseGameState, IPausedState
    {
        Player player;
        Vector2 scrCenter;
        bool showHelp = false;
        /// <summary>
        /// Draw compares the selected item's text against "Music Lvl" and "Sound LVL" to show
        /// values, so these strings must stay exactly as written.
        /// </summary>
        string[] regularSelections = { "Resume", "Music Lvl", "Sound LVL", "Help", "Exit" };
        string[] trialMenuSelections = { "Resume", "Music Lvl", "Sound LVL", "Help", "Purchase Full Game", "Exit" };
        string[] menuSelections;
        /// <summary>
        /// Button index 0 is "Exit", which the message-box callback treats as leaving to the title.
        /// </summary>
        static readonly string[] exitGameButtons = { "Exit", "Return" };
        /// <summary>
        /// Degrees for the pulse of the selected item; Draw adds 10 on each call.
        /// </summary>
        int scaleValue = 0;
        int selected = 0;
        Texture2D texture = null;
        Texture2D helpTexture = null;

        /// <summary>
        /// Edge detection compares these two states; current is read at the end of Update, so each
        /// check uses the pad state from the previous Update.
        /// </summary>
        GamePadState currentGamePadState;
        GamePadState previousGamePadState;

        public PausedState(Game game)
            : base(game)
        {
            // Centre of the fixed game resolution, not of the device viewport.
            scrCenter = new Vector2((float)OurGame.SCREEN_WIDTH/2, (float)OurGame.SCREEN_HEIGHT/2);

            game.Services.AddService(typeof(IPausedState), this);
        }

        public override void Initialize()
        {
            // Update replaces this every frame according to trial mode, so it only matters before
            // the first Update.
            this.menuSelections = regularSelections;

            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            PlayerIndex pi;

            //if the help screen is showing, only wait for it to be closed
            if (showHelp)
            {
                if (Input.WasPressed(this.PlayerIndexInControl, Buttons.B, Keys.B, out pi))
                {
                    this.showHelp = false;
                }

                base.Update(gameTime);

                return;
            }

            //now decrement display timers
            if (OurGame.displayCounter > 0)
            {
                // displayCounter holds the purchase warnings on screen; once it reaches zero both
                // flags are cleared.
                OurGame.displayCounter--;
            }
            else
            {
                OurGame.displayNotSignedin = OurGame.displayNotAllowed = false;
            }

            // The menu is chosen every frame, so it changes at once if trial mode ends while
            // paused.
            if (!Guide.IsTrialMode)
            {
                this.menuSelections = regularSelections;
            }
            else
            {
                this.menuSelections = trialMenuSelections;
            }

            OurGame.killAllVibration();

            // While the Guide is open, music is muted and no menu input is read, so presses meant
            // for the Guide cannot move or trigger the menu.
            if (Guide.IsVisible)
            {
                // Stop the volume while trying to log in...
                OurGame.sound.SetVolume("Music", 0);

                base.Update(gameTime);

                return;
            }

            // Poll the sound
            OurGame.sound.SetVolume("Music", (float)OurGame.musicVolume / 10);

            if (Input.WasPressed(this.PlayerIndexInControl, Buttons.A, Keys.Enter, out pi))
            {
                // Exit is matched by position rather than by index, so it works with both the
                // 5-item and the 6-item menu.
                if (selected == this.menuSelections.Length - 1 && !Guide.IsVisible)
                {
                    // Show the message box that confirms the exit.
                    Guide.BeginShowMessageBox(
                        pi,
                        "Leave the game?",
                        "If you exit the game, you will be returned to the main menu.  ",
                        exitGameButtons,
                        0,
                        MessageBoxIcon.Alert,
                        delegate(IAsyncResult result)
                        {
                            // FROM MS:
                            // Get the dialog result.
                            int? choice = Guide.EndShowMessageBox(result);

                            // A choice of 0 stops all sound and returns to the title; "Return" or
                            // a dismissed box does nothing and leaves the menu open.
                            switch (choice)
                            {
                                 case 0:
                                    /* Stop sounds */
                                    OurGame.sound.StopAll();
                                    GameManager.ChangeState(OurGame.TitleIntroState.Value, PlayerIndexInControl);
                                     break;
                            }
                        },
                        null
                    );
                }
                // These checks are separate ifs, but indices 0 to 3 never equal the last index, so
                // one press runs one action.
                if (selected == 0)
                {
                    GameManager.PopState();
                }
                if (selected == 1)
                {
                    // Each press adds one step and wraps from 10 back to 0, e.g. 9, 10, 0, 1.
                    OurGame.musicVolume += 1;
                    if (OurGame.musicVolume > 10)
                    {
                        OurGame.musicVolume = 0;
                    }
                    // Poll the sound
                    OurGame.sound.SetVolume("Music", (float)OurGame.musicVolume / 10);
                }
                if (selected == 2)
                {
                    OurGame.sfxVolume += 1;
                    if (OurGame.sfxVolume > 10)
                    {
                        OurGame.sfxVolume = 0;
                    }
                    // Poll the sound
                    OurGame.sound.SetVolume("Default", (float)OurGame.sfxVolume / 10);
                }

                if (selected == 3)
                {
                    showHelp = true;
                }

                // Index 4 is the purchase entry only in trial mode; in the full game it is Exit,
                // which is handled above.
                if (Guide.IsTrialMode)
                {
                    if (selected == 4)
                    {
                        OurGame.TryToPurchase(pi);
                    }
                }
            }

            // The thumbstick counts only when it crosses 0.25, so holding it moves the selection
            // once, not every frame.
            if (Input.KeyboardState.WasKeyPressed(Keys.Up) ||
                (currentGamePadState.DPad.Up == ButtonState.Pressed && previousGamePadState.DPad.Up == ButtonState.Released) ||
                (currentGamePadState.ThumbSticks.Left.Y > .25 && previousGamePadState.ThumbSticks.Left.Y <= .25))
            {
                selected--;
            }

            if (Input.KeyboardState.WasKeyPressed(Keys.Down) ||
                (currentGamePadState.DPad.Down == ButtonState.Pressed && previousGamePadState.DPad.Down == ButtonState.Released) ||
                (currentGamePadState.ThumbSticks.Left.Y < -.25 && previousGamePadState.ThumbSticks.Left.Y >= -.25))
            {
                selected++;
            }

            // Wraps both ways, and the equality check also brings the selection back to 0 when the
            // menu shrinks from six items to five while Exit is selected.
            if (selected < 0)
            {
                selected = this.menuSelections.Length - 1;
            }

            if (selected == this.menuSelections.Length)
            {
                selected = 0;
            }
            

            if (Input.WasPressed(this.PlayerIndexInControl, Buttons.B, Keys.B, out pi))
            {
                GameManager.PopState();
            }

            // This shift must come after the checks above; moving it earlier would make the
            // current and previous states equal, and no edge would ever be seen.
            previousGamePadState = currentGamePadState;

            currentGamePadState = Input.GamePads[(int)pi];

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            Viewport vp = base.GraphicsDevice.Viewport;

            Vector2 screenDims = new Vector2(vp.Width, vp.Height);

            //Text sizes to determine offsets

            Vector2 resumeLength = OurGame.gameFont.MeasureString("Resume");

            // Starts from the spot that would centre "Resume" on the viewport, then Draw moves the
            // list 80 pixels left and up.
            Vector2 menuOffsetsAdvanced = (screenDims - resumeLength) / 2;

            Vector2 menuCaption = menuOffsetsAdvanced;

            menuCaption.X = (screenDims.X - OurGame.bigGameFont.MeasureString("Pause Menu").X) / 2;
            menuCaption.Y += -230;

            menuOffsetsAdvanced.X += -80;
            menuOffsetsAdvanced.Y += -80;

            // Swings between 1.05 and 1.45, one full cycle every 36 draws.
            float selectedScale = 1.25f + 0.2f * (float)Math.Sin(MathHelper.ToRadians(this.scaleValue += 10));

            OurGame.SpriteBatch.Begin();

            // Render the already drawn screen as background.
            OurGame.SpriteBatch.Draw(texture, Vector2.Zero, Color.White);

            // Write some menu stuff
            OurGame.SpriteBatch.DrawString(OurGame.bigGameFont, "Pause Menu", menuCaption, Color.White);

            for (int i = 0; i < this.menuSelections.Length; i++)
            {
                float scale;
                Color color;
                float layerDepth;

                if (i == selected)
                {
                    scale = selectedScale;
                    color = Color.Yellow;
                    layerDepth = 1;
                }
                else
                {
                    scale = 1.0f;
                    color = Color.Red;
                    layerDepth = 0;
                }

                OurGame.SpriteBatch.DrawString(OurGame.gameFont, this.menuSelections[i], menuOffsetsAdvanced, color, 0, Vector2.Zero, scale, SpriteEffects.None, layerDepth);

                menuOffsetsAdvanced.Y += 40;
            }

            // Handle the labels
            int labelYPos = 550;
            int valueXPos = 700;

            // In both menus the label appears only for indices 1 and 2, the two volume entries;
            // the trial menu needs a larger offset because it has one more item.
            if (!Guide.IsTrialMode)
            {
                if (selected > 0 && selected < this.menuSelections.Length - 2)
                {
                    OurGame.SpriteBatch.DrawString(OurGame.gameFont, "Current Value:", new Vector2(valueXPos - 200, labelYPos), Color.Yellow);
                }
            }
            else
            {
                if (selected > 0 && selected < this.menuSelections.Length - 3)
                {
                    OurGame.SpriteBatch.DrawString(OurGame.gameFont, "Current Value:", new Vector2(valueXPos - 200, labelYPos), Color.Yellow);
                }
            }

            if (menuSelections[selected] == "Music Lvl")
            {
                // Shown as a percentage, so a stored 7 reads "70%".
                OurGame.SpriteBatch.DrawString(OurGame.gameFont, (OurGame.musicVolume * 10 + "%"), new Vector2(valueXPos + 75, labelYPos), Color.Yellow);
            }
            if (menuSelections[selected] == "Sound LVL")
            {
                OurGame.SpriteBatch.DrawString(OurGame.gameFont, (OurGame.sfxVolume * 10 + "%"), new Vector2(valueXPos + 75, labelYPos), Color.Yellow);
            }

            // display messages if necessary
            if (OurGame.displayNotSignedin)
            {
                // Centres the message by subtracting half its measured width from the middle of
                // the fixed screen width.
                float messageLengthHalfed = OurGame.gameFont.MeasureString("You must be signed into LIVE to purchase the full version.").X / 2;

                float xPos = (float)OurGame.SCREEN_WIDTH / 2 - messageLengthHalfed;

                OurGame.DrawShadowFont(OurGame.gameFont, "You must be signed into LIVE to purchase the full version.", new Vector2(xPos, 500), Color.White, Color.Black);
            }
            else if (OurGame.displayNotAllowed)
            {
                float messageLengthHalfed = OurGame.gameFont.MeasureString("Your profile is not allowed to purchase content.").X / 2;

                float xPos = (float)OurGame.SCREEN_WIDTH / 2 - messageLengthHalfed;

                OurGame.DrawShadowFont(OurGame.gameFont, "Your profile is not allowed to purchase content.", new Vector2(xPos, 500), Color.White, Color.Black);
            }

            if (showHelp)
            {
                // Placed 350 pixels left of the screen centre, 40 from the top, and drawn last so
                // it covers the menu.
                OurGame.SpriteBatch.Draw(helpTexture, new Vector2(OurGame.SCREEN_WIDTH / 2 - 350, 40), Color.White);
            }

            OurGame.SpriteBatch.End();

            base.Draw(gameTime);
        }

        private Player Player
        {
            get { return player; }
            set { player = value; }
        }

        protected override void LoadContent()
        {
            texture = Content.Load<Texture2D>(@"Textures\BlackHalfAlpha");
            helpTexture = Content.Load<Texture2D>(@"Textures\BorderDashHelp");

            base.LoadContent();
        }
    }
}
