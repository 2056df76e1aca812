/*
 * Wraps an animated sprite with an integer pickup type that is fixed at construction and read back
 * through getType.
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
    class PickUpObject:AnimatedSprite2D
    {
        
        /// <summary>
        /// No range is enforced for the type value here.
        /// </summary>
        private int type;
        
        public PickUpObject(GraphicsDeviceManager g, int t, int[,] frSeq, int frDelay, Vector2 ts)
            :base(g,frSeq,frDelay,ts)
        {
            type = t;
        }
        
        public int getType()
        {
            return type;
        }
    }
}
