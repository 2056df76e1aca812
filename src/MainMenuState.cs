#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
#endregion

namespace BorderDash
{
    /// <summary>
    /// The main menu reached from the title and from the game over screen: start a game, show the
    /// high scores, or go back to the title.
    /// </summary>
    public sealed class MainMenuState : BaseMenuState
    {
        public MainMenuState(Game game)
            : base(game)
        {
            Entries = new string[] { "Start Game", "High Scores", "Exit" };

            game.Services.AddService(typeof(IMainMenuState), this);
        }

        public override void Update(GameTime gameTime)
        {
            PlayerIndex pi;

            if (Input.WasPressed(PlayerIndexInControl, Buttons.B, Keys.B, out pi) ||
                Input.WasPressed(PlayerIndexInControl, Buttons.Back, Keys.Escape, out pi))
            {
                CancelMenu();
                return;
            }

            base.Update(gameTime);
        }

        public override void MenuSelected(PlayerIndex playerIndex, int selected)
        {
            switch (selected)
            {
                case 0:
                    // The base slides the menu out, then starts the game.
                    leaveMenu = true;
                    break;

                case 1:
                    GameManager.PushState(OurGame.HighScoresState.Value, playerIndex);
                    // Set after the push: the high scores' StateChanged clears it.
                    OurGame.HighScoresState.AlwaysDisplay = true;
                    break;

                case 2:
                    CancelMenu();
                    break;
            }
        }

        protected override void CancelMenu()
        {
            // The menu slides in again the next time it is shown.
            enterMenu = true;
            enterChangeTimer = 500;
            GameManager.ChangeState(OurGame.TitleIntroState.Value, PlayerIndexInControl);
        }
    }
}
