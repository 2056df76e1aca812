/*
 * Game state exposing a settable integer recording how the game ended.
 */
namespace BorderDash {
using XELibrary4;

public interface IGameOverState : IGameState {

        int EndGameStatus {
            get;
            set;
        }

    }
}
