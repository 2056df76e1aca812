// Stand-in for the XELibrary4 state manager, written from its callers in src/.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace XELibrary4
{
    public interface IGameStateManager
    {
        event EventHandler OnStateChange;
        GameState State { get; }
        void PushState(GameState state, PlayerIndex? playerIndex);
        void PopState();
        void ChangeState(GameState newState, PlayerIndex? playerIndex);
    }

    /// <summary>
    /// Keeps the states on a stack: only the top one updates, and every one on the stack draws,
    /// the bottom first, so a pause or fade screen draws over the game under it.
    /// </summary>
    public class GameStateManager : GameComponent, IGameStateManager
    {
        private readonly List<GameState> states = new List<GameState>();

        public event EventHandler OnStateChange;

        public GameStateManager(Game game)
            : base(game)
        {
            game.Services.AddService(typeof(IGameStateManager), this);
        }

        public GameState State
        {
            get { return states.Count > 0 ? states[states.Count - 1] : null; }
        }

        public void PushState(GameState state, PlayerIndex? playerIndex)
        {
            state.PlayerIndexInControl = playerIndex;
            states.Remove(state);
            states.Add(state);
            Changed();
        }

        public void PopState()
        {
            if (states.Count == 0)
                return;
            GameState top = State;
            states.RemoveAt(states.Count - 1);
            top.Enabled = false;
            top.Visible = false;
            Changed();
        }

        public void ChangeState(GameState newState, PlayerIndex? playerIndex)
        {
            foreach (GameState state in states)
            {
                state.Enabled = false;
                state.Visible = false;
            }
            states.Clear();
            PushState(newState, playerIndex);
        }

        private void Changed()
        {
            for (int i = 0; i < states.Count; i++)
            {
                states[i].DrawOrder = i;
                states[i].Visible = true;
                states[i].Enabled = i == states.Count - 1;
            }
            if (OnStateChange != null)
                OnStateChange(this, EventArgs.Empty);
        }
    }
}
