#region Using Statements
using System;
using System.Linq;
using System.Threading;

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
    /// This is the title screen shown when the game starts.  It waits for the preferences to load, lets the
    /// player adjust the safe area, and then moves on to the main menu when a player presses start.
    /// </summary>
    public sealed class TitleIntroState : BaseGameState, ITitleIntroState
    {
        System.Random rand;
        Texture2D titleTexture;
        Texture2D helpImage;
        Texture2D alsoAvailableTexture;
        Texture2D setSafeAreaTexture;
        Texture2D safeAreaRectTexture;
        int frame, stickDelay;
        bool helpState, alsoAvailableState, setSafeAreaState;
        Rectangle previousRect;
        int prefsTimer = 30;
        int prefsLoadTimeout = 900; //sets the max time they can try to load the preferences
        bool gameFlash, gameFlashFast;

        /// <summary>
        /// Creates the title state and registers it as a game service
        /// </summary>
        /// <param name="game"></param>
        public TitleIntroState(Game game)
            : base(game)
        {
            // Registering in the constructor lets other states resolve this one through
            // ITitleIntroState before Initialize runs; a second instance would fail because the
            // service type is already registered.
            game.Services.AddService(typeof(ITitleIntroState), this);
        }

        /// <summary>
        /// Initializes the component, called only once by the GameComponent
        /// </summary>
        public override void Initialize()
        {
            rand = new System.Random();

            // Default region in back-buffer pixels: a 50 pixel margin on the left and top, with
            // 1150 by 670 leaving 80 pixels on the right and 50 at the bottom.
            this.previousRect = new Rectangle(50, 50, 1150, 670);

            base.Initialize();
        }

        /// <summary>
        /// Loads graphics and content for this Game Component
        /// </summary>
        protected override void LoadContent()
        {
            titleTexture = Content.Load<Texture2D>(@"Textures\BorderDashRiverTitle");

            setSafeAreaTexture = Content.Load<Texture2D>(@"Textures\safeRectHelp");

            safeAreaRectTexture = Content.Load<Texture2D>(@"Textures\safeRect");

            base.LoadContent();
        }

        private static readonly string[] yesnoButtons = new string[2] { "Exit to Dashboard.", "Return to Game" };

        public override void Update(GameTime gameTime)
        {
            PlayerIndex pi;

            if (this.stickDelay > 0) this.stickDelay--;

            // prefsTimer counts down once per update from 30, so the load request waits for about
            // thirty frames after this screen first updates.
            if (this.prefsTimer > 0)
            {
                this.prefsTimer--;
            }

            //the delay between appearing on the menu and actually loading preferences has expired
            if (this.prefsTimer == 0 && !OurGame.prefsAreLoading && !OurGame.prefsLoaded && OurGame.storageDevice != null && OurGame.storageDevice.IsReady)
            {
                // The load runs on a pool thread so the title keeps drawing and flashing while
                // storage is read; it is marked as loading first, so it is queued only once.
                OurGame.prefsAreLoading = true;
                ThreadPool.QueueUserWorkItem(OurGame.loadPrefs);
            }

            // Poll the sound
            OurGame.sound.SetVolume("Music", (float)OurGame.musicVolume / 10);

            //now decrement display timers
            if (OurGame.displayCounter > 0)
            {
                OurGame.displayCounter--;
            }
            else
            {
                OurGame.displayNotSignedin = OurGame.displayNotAllowed = false;
            }

            // Each D-pad press moves one edge by a pixel and changes the size by two, so the
            // opposite edge stays put and the region stays centred.
            if (this.setSafeAreaState)
            {
                if (Input.WasPressed(null, Buttons.DPadLeft, Keys.Left, out pi))
                {
                    OurGame.safeAreaRect.X -= 1;
                    OurGame.safeAreaRect.Width += 2;
                }

                // Shrinking from the left is allowed only while X is under 320, which stops
                // repeated right presses from collapsing the width.
                if (OurGame.safeAreaRect.X < 320)
                {
                    if (Input.WasPressed(null, Buttons.DPadRight, Keys.Right, out pi))
                    {
                        OurGame.safeAreaRect.X += 1;
                        OurGame.safeAreaRect.Width -= 2;
                    }
                }

                if (Input.WasPressed(null, Buttons.DPadUp, Keys.Up, out pi))
                {
                    OurGame.safeAreaRect.Y -= 1;
                    OurGame.safeAreaRect.Height += 2;
                }

                if (Input.WasPressed(null, Buttons.DPadDown, Keys.Down, out pi))
                {
                    OurGame.safeAreaRect.Y += 1;
                    OurGame.safeAreaRect.Height -= 2;
                }

                //analog
                float dzThreshold = .40f;

                // All four pads are polled, and each one past the threshold moves the region by a
                // pixel per update, so the rectangle keeps changing while a stick is held.
                for (int ii = 0; ii < 4; ii++)
                {
                    if (Input.GamePads[ii].ThumbSticks.Left.X > dzThreshold)
                    {
                        OurGame.safeAreaRect.X += 1;
                        OurGame.safeAreaRect.Width -= 1;
                    }

                    if (Input.GamePads[ii].ThumbSticks.Left.X < -dzThreshold)
                    {
                        OurGame.safeAreaRect.X -= 1;
                        OurGame.safeAreaRect.Width += 1;
                    }

                    if (Input.GamePads[ii].ThumbSticks.Left.Y > dzThreshold)
                    {
                        OurGame.safeAreaRect.Y -= 1;
                        OurGame.safeAreaRect.Height += 1;
                    }

                    if (Input.GamePads[ii].ThumbSticks.Left.Y < -dzThreshold)
                    {
                        OurGame.safeAreaRect.Y += 1;
                        OurGame.safeAreaRect.Height -= 1;
                    }

                    if (Input.GamePads[ii].ThumbSticks.Right.X > dzThreshold)
                    {
                        OurGame.safeAreaRect.Width += 1;
                    }
                    if (Input.GamePads[ii].ThumbSticks.Right.X < -dzThreshold)
                    {
                        OurGame.safeAreaRect.Width -= 1;
                    }

                    if (Input.GamePads[ii].ThumbSticks.Right.Y > dzThreshold)
                    {
                        // The right stick's Y is inverted on purpose: pushing up makes the region
                        // shorter and pulling down makes it taller.
                        OurGame.safeAreaRect.Height -= 1;
                    }
                    if (Input.GamePads[ii].ThumbSticks.Right.Y < -dzThreshold)
                    {
                        OurGame.safeAreaRect.Height += 1;
                    }
                }
            }
            
            // Play the main menu theme.
            if (!OurGame.sound.IsPlaying(OurGame.introSong))
            {
                OurGame.sound.StopAll();
                OurGame.sound.Play(OurGame.introSong);
            }

            // do our flash calc
            if (gameTime.TotalGameTime.Milliseconds % 100 == 0)
            {
                gameFlash = !gameFlash;
            }

            if (gameTime.TotalGameTime.Milliseconds % 10 == 0)
            {
                gameFlashFast = !gameFlashFast;
            }

            /// IF THE GUIDE IS VISIBLE, WE DONT WANT TO PROCESS ANY CODE BELOW THIS, IN CASE OF INPUT CONFLICTS, SO JUST
            /// LET THE CUSTOM GAMECOMPONENTS UPDATE
            if (Guide.IsVisible)
            {
                base.Update(gameTime);
                return;
            }

            // Start and Back are ignored until the preferences are loaded or the load timeout in
            // Draw gives up, so the player cannot move on with unloaded settings.
            if (!OurGame.prefsLoaded)
            {
                base.Update(gameTime);
                return;
            }

            // X turns the safe area adjustment on and off.
            if (Input.WasPressed(null, Buttons.X, Keys.X, out pi))
            {
                this.setSafeAreaState = !this.setSafeAreaState;
            }

            if (Input.WasPressed(null, Buttons.Start, Keys.Space, out pi) ||
                Input.WasPressed(null, Buttons.A, Keys.A, out pi))
            {
                // Whoever presses Start or A becomes the controlling player, which later states
                // use to read input from that pad only.
                OurGame.controllingPlayer = pi;
                GameManager.ChangeState(OurGame.MainMenuState.Value, OurGame.controllingPlayer);
                OurGame.sound.Play("click");
            }

            if (!Guide.IsVisible)
            {
                if (Input.WasPressed(null, Buttons.Back, Keys.Escape, out pi))
                {
                    if (!Guide.IsVisible)
                    { 
                        // Show the message box that confirms the exit.
                        Guide.BeginShowMessageBox(
                            pi,
                            "Exit",
                            "Are you sure you wish to exit the game?",
                            yesnoButtons,
                            0,
                            MessageBoxIcon.Alert,
                            delegate(IAsyncResult result)
                            {
                                // FROM MS:
                                // Get the dialog result.
                                int? choice = Guide.EndShowMessageBox(result);


                                // Only button 0, "Exit to Dashboard.", quits; choosing "Return to
                                // Game" or dismissing the box gives a different value or null and
                                // falls to the default case.
                                switch (choice)
                                {
                                    case 0:
                                        OurGame.Exit();
                                        break;

                                    default:

                                        break;
                                }
                            },
                            null);
                    }
                }
            }

            // Update the game state
            base.Update(gameTime);
        }

        /// <summary>
        /// Everything is drawn to OurGame.screenTarget first and then stretched onto safeAreaRect
        /// by RenderToSafeArea, so the player's safe-area setting scales the whole title screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            /// I know that this has to be done for each GameState because I believe each one is kind of a group of 
            /// draw calls, and the point of rendering to a target is to utilize a high resolution / screen stretched render target.
            /// Frankly, the premise is not entirely clear from all the posts I've read so far.  The only seemingly flat
            /// out confirmation is from MS itself: http://forums.create.msdn.com/forums/p/58391/370338.aspx
            base.GraphicsDevice.BlendState = BlendState.AlphaBlend;
            base.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            base.GraphicsDevice.SetRenderTarget(OurGame.screenTarget);
            base.GraphicsDevice.Clear(Color.White);

            OurGame.SpriteBatch.Begin();

            // draw the title
            OurGame.SpriteBatch.Draw(titleTexture, Vector2.Zero, Color.White);

            // check to see if we need to update the prefs loaded marker
            if (!OurGame.prefsLoaded)
            {
                // prefsLoadTimeout starts at 900 and counts down once per Draw; when it reaches zero
                // the load is treated as finished, so a stuck or absent storage device cannot hold
                // the title screen forever.
                if (this.prefsLoadTimeout > 0)
                {
                    this.prefsLoadTimeout--;

                    if (this.prefsLoadTimeout <= 0)
                    {
                        OurGame.prefsLoaded = true;
                        OurGame.prefsAreLoading = false;
                    }
                }

                if (gameFlash)
                {
                    OurGame.DrawShadowFont(OurGame.gameFont, "Loading Prefs", new Vector2(475, 325), Color.Red, Color.Black);
                }

                // The early exit must still end the sprite batch and present the target, or the
                // next Begin would throw and the screen would stay black.
                OurGame.SpriteBatch.End();

                RenderToSafeArea();

                base.Draw(gameTime);

                return;
            }

            // draw the 'press start' prompt if needed
            if (!OurGame.prefsAreLoading && OurGame.prefsLoaded && gameFlash && OurGame.displayCounter <= 0)
            {
                // draw the message for press any key mesage
                OurGame.DrawShadowFont(OurGame.gameFont, "Press Start", new Vector2(500, 325), Color.Red, Color.Black);
            }
            
            // display messages if necessary
            if (OurGame.displayNotSignedin)
            {
                // Half the measured width is subtracted from the screen centre so the message is
                // centred horizontally whatever the font size.
                float messageLengthHalfed = OurGame.gameFont.MeasureString("You must be signed into LIVE to purchase the full version.").X / 2;

                float xPos = (float)OurGame.SCREEN_WIDTH / 2 - messageLengthHalfed;

                // draw the flashing purchase screen string
                if (!gameFlash)
                {
                    OurGame.DrawShadowFont(OurGame.gameFont, "You must be signed into LIVE to purchase the full version.", new Vector2(xPos, 450), Color.White, Color.Black);
                }
            }
            else if (OurGame.displayNotAllowed)
            {
                float messageLengthHalfed = OurGame.gameFont.MeasureString("Your profile is not allowed to purchase content.").X / 2;

                float xPos = (float)OurGame.SCREEN_WIDTH / 2 - messageLengthHalfed;

                // draw the flashing purchase screen string
                if (!gameFlash)
                {
                    OurGame.DrawShadowFont(OurGame.gameFont, "Your profile is not allowed to purchase content.", new Vector2(xPos, 450), Color.White, Color.Black);
                }
            }

            OurGame.SpriteBatch.End();

            // now render the render target to the screen at a safe area
            RenderToSafeArea();

            base.Draw(gameTime);
        }

        private void RenderToSafeArea()
        {
            // Setting a null target returns drawing to the back buffer, and the finished render
            // target can only be read as a texture once it is no longer bound.
            base.GraphicsDevice.SetRenderTarget(null); // can return to normal
            OurGame.SpriteBatch.Begin();

            // While adjusting, a guide image is drawn in place of the game picture so the player
            // can see exactly where the edges of the region fall.
            if (this.setSafeAreaState)
            {
                OurGame.SpriteBatch.Draw(this.safeAreaRectTexture, OurGame.safeAreaRect, Color.White);
                OurGame.SpriteBatch.Draw(this.setSafeAreaTexture, OurGame.safeAreaRect, Color.White);
            }
            else
            {
                /// get the render target onto the screen
                OurGame.SpriteBatch.Draw(OurGame.screenTarget, OurGame.safeAreaRect, Color.White);
            }

            OurGame.SpriteBatch.End();
        }
    }
}
