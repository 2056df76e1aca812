// Stand-in for the XELibrary4 game state library, written from its callers in src/: a game
// state is a drawable component that the state manager switches on and off.
using System;
using Microsoft.Xna.Framework;

namespace XELibrary4
{
    public interface IGameState
    {
        GameState Value { get; }
    }

    /// <summary>
    /// Base of every screen. It gets the input handler and the state manager from the game's
    /// services and hears of every state change through StateChanged.
    /// </summary>
    public abstract class GameState : DrawableGameComponent, IGameState
    {
        protected IGameStateManager GameManager;
        protected InputHandler Input;

        public GameState(Game game)
            : base(game)
        {
            GameManager = (IGameStateManager)game.Services.GetService(typeof(IGameStateManager));
            Input = (InputHandler)game.Services.GetService(typeof(InputHandler));
            GameManager.OnStateChange += StateChanged;
            Enabled = false;
            Visible = false;
        }

        public GameState Value
        {
            get { return this; }
        }

        /// <summary>
        /// The player the manager gave this state when it was pushed; null means any player.
        /// </summary>
        public PlayerIndex? PlayerIndexInControl { get; set; }

        protected virtual void StateChanged(object sender, EventArgs e)
        {
        }
    }
}
