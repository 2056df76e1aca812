/*
 * Moves a sprite that starts heading left at 5 units per update, resolving tile collisions one
 * axis at a time. update applies horizontal motion first; on any tile overlap it undoes that step
 * and sets vertical velocity to -10. Then it adds gravity and applies vertical motion, undoing the
 * step and zeroing vertical speed on overlap. Last, it rebuilds jumpRectangle, refreshes vertices
 * and buffers, and runs the base animation update. The three flags are only stored here, through
 * their accessors.
 */
using System.Collections.Generic;
using XELibrary4;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BorderDash
{
    class Bronco : AnimatedSprite2D
    {
        /// <summary>
        /// Covers the column above the sprite, from y = 0 down to the top of its bounding
        /// rectangle; it stays all zeros until update first runs.
        /// </summary>
        private Rectangle jumpRectangle;
        private bool didJump;
        private bool didHit;
        private bool jumped;

        public bool getDidJump()
        {
            return this.didJump;
        }

        public void setDidJump(bool value)
        {
            this.didJump = value;
        }

        public bool getDidHit()
        {
            return this.didHit;
        }

        public void setDidHit(bool value)
        {
            this.didHit = value;
        }

        public bool getJumped()
        {
            return this.jumped;
        }

        public void setJumped(bool value)
        {
            this.jumped = value;
        }

        public Bronco(GraphicsDeviceManager g, int[,] frSeq, int frDelay, Vector2 tS) : base(g, frSeq, frDelay, tS)
        {
            this.Velocity = new Vector2(-5, 0);
            this.jumpRectangle = new Rectangle();
            this.didJump = false;
            this.didHit = false;
            this.jumped = false;
        }

        public Rectangle getJumpRectangle()
        {
            return this.jumpRectangle;
        }

        public bool update(List<TileRectangle> boundRects, GameTime gameTime)
        {
            // The pre-move X is kept so that a blocked horizontal step can be undone exactly.
            float cPos = this.PositionX;

            // apply x-motion
            this.PositionX += this.VelocityX;
            this.setBoundRectXY((int)this.PositionX, (int)this.PositionY);

            // check for x-collisions
            foreach (TileRectangle tr in boundRects)
            {
                if (this.BoundingRectangle.Intersects(tr.BoundingRectangle))
                {
                    this.VelocityY = -10;
                    this.PositionX = cPos;
                    break;
                }
            }

            cPos = this.PositionY;

            this.VelocityY += this.Gravity;

            // apply y-motion
            this.PositionY += this.VelocityY;
            this.setBoundRectXY((int)this.PositionX, (int)this.PositionY);

            // check for y-collisions
            foreach (TileRectangle tr in boundRects)
            {
                if (this.BoundingRectangle.Intersects(tr.BoundingRectangle))
                {
                    this.VelocityY *= -1;
                    this.PositionY = cPos;
                    this.VelocityY = 0;
                    break;
                }
            }

            // For example, a bounding rectangle at X 100, Y 300 and 64 wide gives a jump rectangle
            // of X 100, Y 0, width 64, height 300.
            this.jumpRectangle.X = this.BoundingRectangle.X;
            this.jumpRectangle.Y = 0;
            this.jumpRectangle.Width = this.BoundingRectangle.Width;
            this.jumpRectangle.Height = this.BoundingRectangle.Y;

            this.setVertexPositions(this.Position);

            this.setBuffers();

            this.update(gameTime);

            // Always true, so the return value carries no collision result.
            return true;
        }
    }
}
