using Microsoft.Xna.Framework;

namespace BorderDash
{
    /// <summary>
    /// The short animation of a broken brick: it plays the four break frames once while rising,
    /// then getLifeCounter reaches 0 and the owner drops it.
    /// </summary>
    class BreakingBlock : AnimatedSprite2D
    {
        private int lifeCounter;

        public BreakingBlock(Vector2 pos, GraphicsDeviceManager g)
            : base(g, new int[,] { { 323, 324, 325, 326 } }, 3, Vector2.One)
        {
            Position = pos;
            lifeCounter = 16;   // four frames of four updates each
        }

        public new void update(GameTime gameTime)
        {
            lifeCounter--;
            PositionY -= 1;
            base.update(gameTime);
        }

        public int getLifeCounter()
        {
            return lifeCounter;
        }
    }
}
