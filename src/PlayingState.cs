using Microsoft.Xna.Framework;

namespace BorderDash
{
    public sealed class PlayingState : BaseGameState, IPlayingState
    {
        public PlayingState(Game game)
            : base(game)
        {
            game.Services.AddService(typeof(IPlayingState), this);
        }

        public int Score { get; set; }
        public int MaxLevel { get; set; }
        public void StartGame() { }
    }
}
