/*
 * Game state whose menu type can be set but never read back.
 */
namespace BorderDash {
using XELibrary4;

public interface IMiscMenuState : IGameState {

        int MenuType
        {
            set;
        }

    }
}
