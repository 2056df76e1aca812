/*
 * Shows a centered purchase image while the game is in trial mode. An A press offers the
 * Marketplace to the controlling player's signed-in profile, and a B press leads back to the title
 * intro. When a purchase attempt fails, Update plays an error sound and raises one of two notice
 * flags with a frame countdown, and Draw reads those flags to print a yellow notice under the
 * image. The instance registers itself as the IBuyScreenState service when it is constructed.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using XELibrary4;


namespace BorderDash
{
    /// <summary>
    /// Screen presented on playing a Trial Game - Upsize to a Full Game
    /// </summary>
    public sealed class BuyScreenState : BaseGameState, IBuyScreenState
    {
        #region Fields

        Texture2D buyTexture;

        /// <summary>
        /// Set by Update when a purchase attempt fails; if both flags are set, Draw shows only the
        /// not-signed-in text.
        /// </summary>
        bool displayNotSignedin = false;
        
        bool displayNotAllowed = false;

        /// <summary>
        /// Frames left for the current notice; Update decrements it once per call and clears both
        /// flags once it drops below zero.
        /// </summary>
        int displayCounter = 0;


        #endregion

        #region Texture Initialization

        public BuyScreenState(Game game)
            : base(game)
        {

            Game.Services.AddService(typeof(IBuyScreenState), this);
        }


        protected override void LoadContent()
        {
           

            // load the textures
           

            buyTexture = Content.Load<Texture2D>("Textures\\NewBuyScreen");


            base.LoadContent();
        }

        #endregion




        #region Update
        /// <summary>
        /// Update routine
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Update(GameTime gameTime)
        {
			// If this is NOT a trial game - return to main menu
            if (!Guide.IsTrialMode)
            {
                OurGame.gameManager.PopState();

            }
            
            OurGame.killAllVibration();


            PlayerIndex playerIndex;



            // Post-decrement: with the counter at 180, the flags stay set through the next 181
            // updates and are cleared on the one after, when the test first sees -1.
            if (displayCounter-- < 0)
            {
                displayNotSignedin = false;
                displayNotAllowed = false;
            }

            int gamerIndex = -1;

            // Input is ignored while the Guide overlay is open, so presses meant for the
            // Marketplace or sign-in screens do not re-trigger this screen.
            if (!Guide.IsVisible) 
            if (Input.WasPressed(PlayerIndexInControl,
                                       Buttons.A, Keys.A,
                                                               out playerIndex))
            {
                    try
				    {
                        // The profile slot comes from the controlling player's entry in
                        // gamerIndex, not from the pad that pressed A; -1 is treated as having no
                        // profile.
                        gamerIndex = OurGame.gamerIndex[(int)OurGame.controllingPlayer] ;


                        if (gamerIndex != -1 && Gamer.SignedInGamers[gamerIndex].IsSignedInToLive && Gamer.SignedInGamers[gamerIndex].Privileges.AllowPurchaseContent)
                            {


                                Guide.ShowMarketplace(playerIndex);
                            }
                        else
                            {
       
                               OurGame.sound.Play("errorSound");
							

                               // Splits the failure: a profile signed in to Live but lacking the
                               // purchase privilege gets the not-allowed notice, while every other
                               // case, including gamerIndex -1 or a profile not on Live, gets the
                               // not-signed-in notice.
                               if (gamerIndex != -1 && Gamer.SignedInGamers[gamerIndex].IsSignedInToLive && !Gamer.SignedInGamers[gamerIndex].Privileges.AllowPurchaseContent)
                                {
                               
                                    displayNotAllowed = true;
                                    displayCounter = 180;   //display for 3 seconds
                               
                                }
                                else
                                {
                                     displayNotSignedin = true;
                                     displayCounter = 180;   //display for 3 seconds
                                }
                            
                        }
                   }

                    catch (Exception)
                    {

                        // Any exception from the profile lookup or the Marketplace call lands here
                        // and is reported the same way as a missing sign-in.
                        OurGame.sound.Play("errorSound");

							//show an 'u need to be signed into Live screen'
                                displayNotSignedin = true;
                              
                                displayCounter = 180; //display for 3 seconds
					}
					
			}



            if (!Guide.IsVisible)

                if (Input.WasPressed(PlayerIndexInControl,
                                        Buttons.B, Keys.B,
                                                                out playerIndex))
			                    {
		                    // B stops every playing sound, pops this screen and changes to the
		                    // title intro using the index of the pad that pressed B.
		                    OurGame.sound.StopAll();
                            
                            GameManager.PopState();
                            
                          
                            GameManager.ChangeState(OurGame.TitleIntroState.Value, playerIndex);
                    }




            base.Update(gameTime);
        }


        #endregion



        #region Draw Routine
        public override void Draw(GameTime gameTime)
        {

            Vector2 pos;

            Viewport viewport = GraphicsDevice.Viewport;
            
            // Centers the image in the viewport using integer division: a 1280x720 viewport and a
            // 1000x600 texture give (140, 60).
            pos = new Vector2((viewport.Width - buyTexture.Width) / 2, (viewport.Height - buyTexture.Height) / 2);


            OurGame.SpriteBatch.Begin();




            OurGame.SpriteBatch.Draw(buyTexture, pos, Color.White);
 


            float x;
            if (displayNotSignedin)
            {
                // The text is centered on SCREEN_WIDTH rather than on the viewport, at a fixed y
                // of 525.
                x = OurGame.SCREEN_WIDTH / 2 - OurGame.gameFont.MeasureString("You must be signed into LIVE to purchase the full version.").X / 2;
                OurGame.SpriteBatch.DrawString(OurGame.gameFont, "You must be signed into LIVE to purchase the full version." ,
                  new Vector2(x, 525), Color.Yellow);
            }
            else if (displayNotAllowed)
            {
                x = OurGame.SCREEN_WIDTH / 2 - OurGame.gameFont.MeasureString("Your profile is not allowed to purchase content.").X / 2;
                OurGame.SpriteBatch.DrawString(OurGame.gameFont, "Your profile is not allowed to purchase content.",
                  new Vector2(x, 525), Color.Yellow);
            }



            OurGame.SpriteBatch.End();

            base.Draw(gameTime);
        }


        #endregion



    }
}
