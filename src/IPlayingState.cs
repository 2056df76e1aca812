/*
 * Playing state with a readable and writable score and maximum level, plus a call that starts a
 * game.
 */
namespace BorderDash {
using XELibrary4;

public interface IPlayingState : IGameState {

        int Score
        {
            get;
            set;
        }

        int MaxLevel
        {
            get;
            set;
        }

        void StartGame();

    }
}
