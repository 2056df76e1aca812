/*
 * Game state carrying a message string and a flag marking it as an error.
 */
namespace BorderDash {
using XELibrary4;

public interface IMessageDialogState : IGameState {

        string Message
        {
            get;
            set;
        }

        bool IsError
        {
            get;
            set;
        }

    }
}
