namespace BorderDash {
using Microsoft.Xna.Framework.Graphics;

    /// <summary>
    /// Enumerated values for various sprite animations
    /// </summary>
    public enum AnimationType {

        NoneLeft,
        NoneRight,
        RunLeft,
        RunRight,
        JumpLeft,
        JumpRight,
        Die

    }

    //Protoype to version 2
    class Tile {
        /// <summary>
        /// Never read or set anywhere in this class.
        /// </summary>
        VertexPositionTexture[] vertices;
    }

    enum EnemyAnimations {

        RunLeft,
        RunRight

    }

    /// <summary>
    /// Enumerated values for the direction of the sprite
    /// </summary>
    public enum FacingDirection {
        Right,
        Left
    }

    /// <summary>
    /// Stores the game statuses whether the player won, lost, or just is playing
    /// </summary>
    public enum GameStatuses {

        /// <summary>
        /// Outcome values for a round; Play means still in progress.
        /// </summary>
        Play,
        Win,
        Lose

    }
}
