namespace BorderDash {
using XELibrary4;

/// <summary>
/// Screen offering the full game at the end of the trial.
/// </summary>
public interface IBuyScreenState : IGameState {
    }
}
