namespace BorderDash {
using XELibrary4;

/// <summary>
/// Pause menu drawn over the game.
/// </summary>
public interface IPausedState : IGameState {
    }
}
