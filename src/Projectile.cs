/*
 * Moves a typed animated sprite under gravity, or hands its movement to a tile map, while counting
 * down a lifetime.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace BorderDash
{
    class Projectile:AnimatedSprite2D
    {

        

         private int type;


         /// <summary>
         /// Starts at 240 and drops by one per update call; nothing here resets it or acts when it
         /// reaches zero.
         /// </summary>
         private int lifeCounter;


        public Projectile(GraphicsDeviceManager g, int t, int[,] frSeq, int frDelay, Vector2 pos, Vector2 vel , Vector2 ts)
            :base(g,frSeq,frDelay,ts)
        {
            Position = pos;
            Velocity = vel;
            lifeCounter = 240;  //enough time to go off screen

            type = t;
        }


          
         public void update(TileMap map,bool useMap)

        {
             
             lifeCounter--;

             // With useMap, the map-based update replaces the manual step, so the gravity
             // integration below is skipped; the lifetime still counts down.
             if (useMap)
             { 
                 update(map); 
                 return;
             }


            PositionX += VelocityX;

            VelocityY += Gravity;

            PositionY += VelocityY;

            update();


        }
         
         public int getLifeCounter()
         {
             return lifeCounter;
         
         }



         public int getType()
         {
             return type;
         
         }
    }
}
