/*
 * Game state with a display flag and a method that saves high scores.
 */
namespace BorderDash {
using XELibrary4;

public interface IHighScoresState : IGameState {

        bool AlwaysDisplay
        {
            get;
            set;
        }

        void SaveHighScore();

    }
}
