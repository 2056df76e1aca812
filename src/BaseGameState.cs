using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using XELibrary4;

namespace BorderDash
{
    /// <summary>
    /// Base for game states. It exposes the game's content manager and the concrete BorderDash game
    /// to derived states.
    /// </summary>
    public class BaseGameState : GameState
    {
        // These variables are handy to have around so declare them
        // as protected in the base class so any child object has access
        protected BorderDash OurGame;
        protected ContentManager Content;

        public BaseGameState(Game game)
            : base(game)
        {
            this.Content = game.Content;
            // The cast throws InvalidCastException if a state is created with any Game other than
            // BorderDash.
            this.OurGame = (BorderDash)game;
        }
    }
}
