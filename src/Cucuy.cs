/*
 * Moves an enemy sprite that walks sideways, hops when it runs into a tile, falls under gravity,
 * and holds still while its eating flag is set. Movement resolves one axis at a time against the
 * tile rectangles, then the vertex data and animation are refreshed.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace BorderDash
{
    class Cucuy:AnimatedSprite2D
    {
        
        private bool isEating;
        
        public bool getIsEating()
        {
            return isEating ;
        }
        public void setIsEating(bool value)
        {
            isEating = value;

        }
        
         public Cucuy(GraphicsDeviceManager g,int[,] frS,int frD, Vector2 tS, Vector2 pos)
            :base(g,frS,frD,tS)
        {
            Position = pos;
            Velocity = new Vector2(-3, 0);
            isEating = false;

        }
    

        /// <summary>
        /// Returns true on every path; while isEating is set, only the parameterless update runs,
        /// so position and velocity stay unchanged.
        /// </summary>
        public bool update(List<TileRectangle>  boundRects,GameTime gameTime)

        {
            if (isEating)
            {
                update();
                return true;
            }
			
            // AnimType follows direction, 1 with Right and 0 with Left; a VelocityX of zero keeps
            // the previous direction and animation.
            if(VelocityX  > 0)
            {
                Direction = FacingDirection.Right;
				
				
                AnimType = 1;

            }
            else
                if(VelocityX < 0)
                {
                    Direction = FacingDirection.Left;

                    AnimType = 0;
                }


            float prevX = PositionX;

            PositionX += VelocityX;

            setBoundRectXY((int)PositionX ,(int)PositionY);

            foreach (TileRectangle t in boundRects)
            {
                // Tiles of block type 322 are passed through in both collision loops.
                if (t.BlockType == 322)
                {
                    continue;
                }


                Rectangle r = this.BoundingRectangle;
                if (r.Intersects(t.BoundingRectangle))
                {

                    // A sideways hit undoes the X step and starts a hop: from x 100 at speed -3
                    // the sprite moves to 97, collides, returns to 100 and gets VelocityY -10.
                    VelocityY = -10.0f;


                    PositionX = prevX;

                    break;

                }


            }
            //the Y action update
            float prevY = PositionY;

            VelocityY += Gravity;


            PositionY += VelocityY;

            setBoundRectXY((int)PositionX, (int)PositionY);

            foreach (TileRectangle t in boundRects)
            {
                if (t.BlockType == 322)
                {
                    continue;
                }

                if (this.BoundingRectangle.Intersects(t.BoundingRectangle))
                {

                    // A vertical hit restores Y and leaves VelocityY at 0, so the sprite rests on
                    // a floor or stops under a ceiling.
                    VelocityY *= -1.0f;

                    PositionY = prevY;

                     VelocityY = 0.0f;

                    break;

                }
            }




            this.setVertexPositions(Position);

            this.setBuffers();



            update(gameTime);

            return true;

        }

    }
}
