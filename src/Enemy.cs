/*
 * Drives a 48-sized sprite that walks, bumps up when blocked sideways and lands on tiles, with
 * flags the caller sets for its alive, mad, running and food states. update counts madCounter down
 * and skips all motion while IsFood is set. Otherwise it picks facing and animation row from the
 * sign of horizontal velocity, then resolves x and y collisions in turn as separate steps.
 * HitGround latches true on any vertical collision and is cleared only through its setter. Damage
 * slows or redirects the enemy from outside; decDamageCount restores the starting velocity once
 * the count runs out.
 */
using System;
using System.Collections.Generic;
using XELibrary4;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BorderDash
{
    class Enemy : AnimatedSprite2D
    {
        private bool isAlive = false;
        private bool isMad = false;
        private bool isRunning = false;
        private bool isFood = false;
        /// <summary>
        /// Both constructors overwrite this default with the given initial velocity, so
        /// decDamageCount restores whatever was passed in.
        /// </summary>
        Vector2 startVel = new Vector2(4, 5);
        int madCounter = 0;
        bool hitGround = false;
        int damageCount = 0;

        public bool IsRunning
        {
            get { return isRunning; }
            set { this.isRunning = value; }
        }

        public Enemy(GraphicsDeviceManager g, Vector2 iv, int[,] frSeq, int frDelay, Vector2 tS) : base(g, frSeq, frDelay, tS)
        {
            this.Size = 48;
            this.startVel = iv;
            this.Velocity = iv;
        }

        public Enemy(GraphicsDeviceManager g, Vector2 iv, int[,] frSeq, int frDelay, Vector2 tS, float grav) : base(g, frSeq, frDelay, tS, grav)
        {
            this.Size = 48;
            this.startVel = iv;
            this.Velocity = iv;

            this.HealthBarRect = new Rectangle(0, 0, 64, 10);
        }

        /// <summary>
        /// Keeps the horizontal speed and sets its sign from d: with VelocityX -4, d = 1 gives 4
        /// and d = -1 gives -4; d = 0 stops horizontal motion.
        /// </summary>
        public void setDir(int d)
        {
            this.VelocityX = Math.Abs(this.Velocity.X) * d;
        }

        public bool update(List<TileRectangle> boundRects, GameTime gameTime)
        {
            // madCounter is only counted down here, never below zero.
            if (this.madCounter > 0)
                this.madCounter--;

            // Food enemies only run the parameterless update and return, so they neither move nor
            // collide.
            if (this.isFood)
            {
                this.update();
                return true;
            }

            // At zero horizontal velocity, the facing and animation row from the last update are
            // kept.
            if (this.VelocityX > 0)
            {
                this.Direction = FacingDirection.Right;
                this.AnimType = 1;
            }
            else if (this.VelocityX < 0)
            {
                this.Direction = FacingDirection.Left;
                this.AnimType = 0;
            }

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
                    // HitGround is never reset inside update, so it stays true after the enemy
                    // lifts off again.
                    hitGround = true;
                    this.VelocityY *= -1;
                    this.PositionY = cPos;
                    this.VelocityY = 0;
                    break;
                }
            }

            this.update(gameTime);

            return true;
        }

        public bool HitGround
        {
            get { return hitGround; }
            set { this.hitGround = value; }
        }

        public bool IsAlive
        {
            get { return this.isAlive; }
            set { this.isAlive = value; }
        }

        public bool IsMad
        {
            get { return this.isMad; }
            set { this.isMad = value; }
        }

        public bool IsFood
        {
            get { return this.isFood; }
            set { this.isFood = value; }
        }

        /// <summary>
        /// Each call decrements once and clamps at zero; reaching zero also resets Velocity to
        /// startVel. For example, a count of 1 becomes 0 and restores the velocity, and a count
        /// already at 0 stays 0 and restores it again.
        /// </summary>
        public int decDamageCount()
        {
            damageCount--;

            if (damageCount <= 0)
            {
                damageCount = 0;
                // reset their velocity
                this.Velocity = this.startVel;
            }

            return this.damageCount;
        }

        public int DamageCount
        {
            get { return this.damageCount; }
            set { this.damageCount = value; }
        }
    }
}
