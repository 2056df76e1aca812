namespace BorderDash {
using XELibrary4;

/// <summary>
/// Main menu reached from the title and the game over screen.
/// </summary>
public interface IMainMenuState : IGameState {
    }
}
