/*
 * Fades a full-screen tinted texture from transparent toward opaque over four seconds, can lower
 * the music volume as it goes, and then moves the game to a state chosen by fadeCode. Update
 * stamps the start time on its first call, raises fadeAmount with elapsed time and checks the
 * deadline. Draw uses fadeAmount as the alpha of Color and prints a centered message for codes 0
 * and -1. StateChanged resets the timer and alpha whenever this state becomes current, so each use
 * starts clear.
 */
#region Using Statements
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using XELibrary4;
#endregion

namespace BorderDash
{
    
    //  Not really a pause screen, but a fade-to-black or fade-in-from-black  screen
    //  Has been simplified so that it doesnt catch player input, but just serves to
    //  As a fade screen between shifting from 1 game state into another
    //  Since XNA game includes a number of such screens that are responsible for 
    //  introducing a game state , shifting between game states, this fade screen is used
    //  as a generic one shared by all game states
    
    
    public sealed class FadingState : BaseGameState,IFadingState
    {

        #region Fields

        private Texture2D fadeTexture;
        /// <summary>
        /// Alpha used in Draw; it grows by 0.25 per second, so it reaches 1.0 at the same 4000 ms
        /// mark that ends the fade.
        /// </summary>
        private float fadeAmount = 0f;

        /// <summary>
        /// Zero doubles as "not started"; Update replaces it with the total game time on its next
        /// call.
        /// </summary>
        private double fadeStartTime = 0.0;

        int tempVolume = 0;

        #endregion

        #region Public Properties

        public Color Color
        {
            get { return color; }
            set { color = value; }
        }

        public int   FadeCode
        {
            get { return fadeCode; }
            set { fadeCode = value; }
        }

        public bool  MusicFade
        {
            get { return musicFade; }
            set { musicFade = value; }
        }

        /// <summary>
        /// Starting music volume when MusicFade is true; Update lowers it by 0.002 per call and
        /// clamps it at 0.
        /// </summary>
        public float Volume

        {
            get { return volume; }
            set { volume = value; }
        }
       
        #endregion



        #region Construction and Initialization

       private Microsoft.Xna.Framework.Color color;


       private int fadeCode;

       private bool newLevel;


       private bool  musicFade;

       private float volume;


        public FadingState(Game game)
            : base(game)
        {

            Game.Services.AddService(typeof(IFadingState), this);
        }


        #endregion




        #region Updating State

        public override void Update(GameTime gameTime)
        {

            if (fadeStartTime == 0.0)
            {
                fadeStartTime = gameTime.TotalGameTime.TotalMilliseconds;
            }

            GamePad.SetVibration(OurGame.controllingPlayer, 0.0f, 0.0f);

            if(musicFade == true)
            {
                // The music step is per call, not per second: if Update runs 60 times a second, a
                // volume of 1.0 needs 500 calls, about 8.3 s, to reach zero, which is longer than
                // the fade.
                volume -= 0.002f;
                if (volume < 0.0f)
                    volume = 0.0f;
                OurGame.sound.SetVolume("Music", volume);

            }
            fadeAmount += 0.25f * (float)gameTime.ElapsedGameTime.TotalSeconds ;

            // The deadline is measured from fadeStartTime in total game time, so a fade started at
            // 10,000 ms triggers once total time passes 14,000 ms.
            if (gameTime.TotalGameTime.TotalMilliseconds > (fadeStartTime + 4000.0 ))
            {
                switch (fadeCode)
				{
                    //user died 
                    case 0:
                        // Code 0 ends in the game-over state; outside trial mode the high-score
                        // state is pushed on top of it and the score is saved.
                        GameManager.ChangeState(OurGame.GameOverState.Value, PlayerIndexInControl);

                        if (!Guide.IsTrialMode)
						{

                            GameManager.PushState(OurGame.HighScoresState.Value, PlayerIndexInControl);
                            OurGame.HighScoresState.SaveHighScore(); 

                        }

                        break;



                    // bonus round is over
				    case -1:

                        // Code -1 pops back to the state underneath and sets fadeCode to 1, so a
                        // later run of this fade that sets no new code takes the default branch.
                        fadeCode = 1;
                        GameManager.PopState();
                      
                        break;
                 
                   
					default :

                            // Any other code stops all sounds and returns to the title intro.
                            OurGame.sound.StopAll();
                            GameManager.ChangeState(OurGame.TitleIntroState.Value, PlayerIndexInControl);

                        break;
                
                }

               
            }
        }



        #endregion


        #region Draw Routine
        public override void Draw(GameTime gameTime)
        {


            Vector4 staticColor = Color.ToVector4();

            // Only the alpha channel follows fadeAmount; the RGB channels come from Color.
            staticColor.W = fadeAmount;

            Vector2 center, messageDimensions, messagePosition;
         



            OurGame.SpriteBatch.Begin();

            // fade texture is a white texture as big as the screen
            OurGame.SpriteBatch.Draw(fadeTexture, Vector2.Zero, new Color(staticColor));

            messagePosition = new Vector2(OurGame.SCREEN_WIDTH / 2, OurGame.SCREEN_HEIGHT / 2);

            switch (fadeCode)
            {
                case 0:

                    messageDimensions = OurGame.bigGameFont.MeasureString("deported!");
                
                    // Subtracting half the measured size from the screen center centers the
                    // message.
                    center = messageDimensions / 2;
                
                    OurGame.DrawCrazyText(ref OurGame.bigGameFont, "deported!", messagePosition - center, 5, Color.Yellow);

                    break;
				
				
				case -1:

                    messageDimensions = OurGame.bigGameFont.MeasureString("Bonus Round Over");
                    
                    center = messageDimensions / 2;
                   
                    OurGame.DrawCrazyText(ref OurGame.bigGameFont, "Bonus Round Over", messagePosition - center, 5, Color.Yellow);

                    break;
				
				
				default:

                    break;


            }

            OurGame.SpriteBatch.End();

            base.Draw(gameTime);
        }


        #endregion


        #region Event Handling

        protected override void StateChanged(object sender, EventArgs e)
        {
            // The reset is guarded so that it happens only when the manager's current state is
            // this one's Value.
            if (GameManager.State == Value)
            {
                fadeAmount = 0f;

                fadeStartTime = 0.0;
            
            }
        }


        protected override void LoadContent()
        {
            // make the fade texture as big as the screen
            fadeTexture = CreateFadeTexture(GraphicsDevice.Viewport.Width,
                GraphicsDevice.Viewport.Height);

            base.LoadContent();
        }

        #endregion



        #region Generate Fade Texture

        /// <summary>
        /// Create the white texture that is tinted and faded in over the screen.
        /// </summary>
        Texture2D CreateFadeTexture(int width, int height)
        {

            Texture2D texture = new Texture2D(GraphicsDevice, width, height, false,
                SurfaceFormat.Color);

            // Holds one white pixel per screen pixel, so 1280x720 gives 921,600 entries; white
            // lets the tint set in Draw decide the visible colour.
            int pixelCount = width * height;
            Color[] pixels = new Color[pixelCount];

            for (int x = 0; x < pixelCount; x++)
            {
                 pixels[x] = Color.White;
            }
            texture.SetData(pixels);

            return texture;


        }



        #endregion

    }
}
