/*
 * Holds the player's lives, health, green-card count and swimming, deported and caught flags on
 * top of the animated sprite. It starts with 2 lives and 100 health, and the constructor places
 * the health bar and its background at the same 350-by-40 rectangle. Breaking blocks start as an
 * empty list.
 */
#region Using Statements

using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

#endregion

namespace BorderDash
{
    /// <summary>
    /// Our fearless adventurer!
    /// </summary>
    class Player : AnimatedSprite2D
    {
        private List<BreakingBlock> breakingBlocks;
        int lives = 2;
        int health = 100;
        int numGreenCards;
        bool isSwimming;
        bool isDeported;
        bool isCaught;
        public Player(GraphicsDeviceManager g, int[,] frSeq, int frDelay)
            : base(g, frSeq, frDelay, Vector2.One)
        {
            breakingBlocks = new List<BreakingBlock>();
            // This copies the starting value of 100 into the sprite's Health.
            Health = health;
            HealthBarRect = new Rectangle(465,25,350,40);
            HealthBarBackRect = new Rectangle(465, 25, 350, 40);
        }

        public int Lives
        {
            get { return lives; }
            set { lives = value; }
        }
        
        public bool IsSwimming
        {
            get { return isSwimming; }
            set { isSwimming = value; }
        }


        public bool IsDeported
        {
            get { return isDeported; }
            set { isDeported = value; }
        }

        public bool IsCaught
        {
            get { return isCaught; }
            set { isCaught = value; }
        }

        public int NumGreenCards
        {
            get { return numGreenCards; }
            set { numGreenCards = value; }
        }

    }
}
