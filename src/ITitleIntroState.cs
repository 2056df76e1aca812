namespace BorderDash {
using XELibrary4;

/// <summary>
/// Title screen shown at start and returned to from the menus.
/// </summary>
public interface ITitleIntroState : IGameState {
    }
}
