/*
 * Runs a menu screen that slides its entries in, lets the player move a highlighted entry and
 * passes the chosen index to MenuSelected. Update counts enterChangeTimer down from 500 and, once
 * leaveMenu is set, counts exitChangeTimer up. When exitChangeTimer reaches 500 it switches to the
 * playing state. Draw offsets each entry by these two timers, draws everything into the shared
 * screen target, then stretches that target into the safe area. Derived classes must fill Entries
 * and implement MenuSelected and CancelMenu. LoadContent supplies a plain black background only
 * when no texture was set.
 */
#region Using Statements

using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Content;
using System.Xml.Serialization;

#endregion

namespace BorderDash
{
    public abstract class BaseMenuState : BaseGameState, IMainMenuState
    {
        /// <summary>
        /// The previous and current pad states are compared so that a held D-pad or stick moves the
        /// selection once per press, not once per frame.
        /// </summary>
        GamePadState currentGamePadState;
        GamePadState previousGamePadState;
        /// <summary>
        /// Unselected entries cycle through these colors by index.
        /// </summary>
        Color[] menuColors = { Color.Red, Color.Green, Color.White };

        protected Point menuSize = new Point(1280, 720);
        protected int selected = 0;
        int cursorOffset = 0;
        public bool drawCursor = true;
        public bool enterMenu = true;
        public bool leaveMenu = false;
        /// <summary>
        /// Each Update subtracts 7 until the timer reaches 0, so 500 takes 72 updates: after 71 it
        /// is 3, and the 72nd gives -4, which is clamped to 0.
        /// </summary>
        public int enterChangeTimer = 500;
        /// <summary>
        /// Each Update adds 7 while leaving, so reaching 500 takes 72 updates (7 * 72 = 504).
        /// </summary>
        public int exitChangeTimer = 0;
        public bool startGame = false;
        protected Texture2D texture;
        RenderTarget2D mapRenderTarget;
        Texture2D blockTexture;
        Texture2D woodFloorTexture;
        public String[] Entries;
        public int[] ItemPositions;
        Random rand = new Random();

        Texture2D[] zombieTextures;
        Texture2D selectedTexture;
        List<Rectangle> mapBoundRects;

        bool toggle = false;

        float theta = 0.0f;
        float scale = 0.0f;

        public BaseMenuState(Game game)
            : base(game)
        {
        }
        public override void Update(GameTime gameTime)
        {
            // While the system guide is open, transitions and menu input are frozen, but the base
            // update still runs.
            if (Guide.IsVisible)
            {
                base.Update(gameTime);
                return;
            }
            if (enterMenu == true)
            {
                enterChangeTimer -= 7;
                if (enterChangeTimer <= 0)
                {
                    enterMenu = false;
                    enterChangeTimer = 0;
                }
            }

            if (leaveMenu == true)
            {
                exitChangeTimer += 7;
                if (exitChangeTimer >= 500)
                {
                    leaveMenu = false;
                    startGame = true;
                    // The startGame block just below runs in this same Update and resets the timer
                    // to 0, so the menu is back at rest when it is entered again.
                    exitChangeTimer = 550;
                }
            }

            if (startGame == true)
            {
                // The state is changed before StartGame is called on the playing state.
                GameManager.ChangeState(OurGame.PlayingState.Value, PlayerIndexInControl);
                OurGame.PlayingState.StartGame();
                exitChangeTimer = 0;
                startGame = false;
            }

            PlayerIndex index;

            #region Up input
            // The stick only counts when it crosses from zero or below to above zero, so holding
            // it up moves the selection a single step.
            if (Input.KeyboardState.WasKeyPressed(Keys.Up) ||
                (currentGamePadState.DPad.Up == ButtonState.Pressed &&
                previousGamePadState.DPad.Up == ButtonState.Released) ||
                ((currentGamePadState.ThumbSticks.Left.Y > 0) &&
                (previousGamePadState.ThumbSticks.Left.Y <= 0)))
            {
                OurGame.sound.Play("click");
                selected--;
            }
            #endregion

            #region Down input
            if (Input.KeyboardState.WasKeyPressed(Keys.Down) ||
                (currentGamePadState.DPad.Down == ButtonState.Pressed && previousGamePadState.DPad.Down == ButtonState.Released) ||
                (currentGamePadState.ThumbSticks.Left.Y < 0) && (previousGamePadState.ThumbSticks.Left.Y >= 0))
            {
                OurGame.sound.Play("click");
                selected++;
            }
            #endregion

            #region Left input
            if (Input.KeyboardState.WasKeyPressed(Keys.Left) ||
                (currentGamePadState.DPad.Left == ButtonState.Pressed &&
                previousGamePadState.DPad.Left == ButtonState.Released) ||
                (currentGamePadState.ThumbSticks.Left.X < 0) &&
                (previousGamePadState.ThumbSticks.Left.X >= 0))
            {
                OurGame.sound.Play("click");
                // Left behaves like Up and Right behaves like Down, so the list can be stepped
                // with either axis.
                selected--;
            }
            #endregion

            #region Right input
            if (Input.KeyboardState.WasKeyPressed(Keys.Right) ||
                (currentGamePadState.DPad.Right == ButtonState.Pressed &&
                previousGamePadState.DPad.Right == ButtonState.Released) ||
                (currentGamePadState.ThumbSticks.Left.X > 0) &&
                (previousGamePadState.ThumbSticks.Left.X <= 0))
            {
                OurGame.sound.Play("click");
                selected++;
            }
            #endregion

            // Wraps the selection at both ends; a step past either end lands on the other end.
            if (selected < 0)
                selected = Entries.Length - 1;
            if (selected >= Entries.Length)
                selected = 0;


            // Whichever pad pressed A becomes the controlling player, and its index is passed on
            // to MenuSelected.
            if (Input.WasPressed(PlayerIndexInControl, Buttons.A, Keys.Space, out index))
            {

                PlayerIndexInControl = index;

                MenuSelected(index, selected);
                OurGame.sound.Play("click");

            }

            previousGamePadState = currentGamePadState;
            // The pad read here is the one WasPressed reported, and it is read after the input
            // checks. The edge tests above therefore compare the states captured at the end of the
            // two previous updates.
            currentGamePadState = Input.GamePads[(int)index];
            base.Update(gameTime);
        }
        public override void Draw(GameTime gameTime)
        {
            // The menu is drawn at full menu resolution into screenTarget first, and is only
            // scaled onto the back buffer afterwards.
            GraphicsDevice.SetRenderTarget(OurGame.screenTarget);

            Vector2 itemPosition = new Vector2(300, 300);

            OurGame.SpriteBatch.Begin();
            OurGame.SpriteBatch.Draw(texture, Vector2.Zero, Color.White);

            if (Entries != null)
            {
                for (int i = 0; i < Entries.Length; i++)
                {
                    // The offset adds up across the loop, so entry i sits at x = 300 -
                    // (i+1)*enterChangeTimer. At the start, with the timer at 500, entry 0 is at x
                    // -200 and entry 1 at -700, so lower entries slide in from further left. The
                    // exit timer pushes them down in the same staggered way.
                    itemPosition += new Vector2(-enterChangeTimer, exitChangeTimer);
                    DrawMenuItem(gameTime, ref itemPosition, i, Entries[i]);
                }
            }
            if (toggle == true)
            {
                if (OurGame.displayNotSignedin == true)
                {
                    // The text is centered on x 640, which is half the 1280-wide target.
                    float xPos = 640 - (OurGame.gameFont.MeasureString("You must be signed into LIVE to purchase the full version.").X / 2);
                    OurGame.DrawShadowFont(OurGame.gameFont,
                        "You must be signed into LIVE to purchase the full version.", new Vector2(xPos, 225),
                        Color.Yellow, Color.Black);
                }
                else if (OurGame.displayNotAllowed == true)
                {

                    float xPos = 640 - (OurGame.gameFont.MeasureString("You must be signed into LIVE to purchase the full version.").X / 2);
                    OurGame.DrawShadowFont(OurGame.gameFont,
                        "You must be signed into LIVE to purchase the full version.", new Vector2(xPos, 225),
                        Color.Yellow, Color.Black);
                }
            }
            OurGame.SpriteBatch.End();

            GraphicsDevice.SetRenderTarget(null);
            OurGame.SpriteBatch.Begin();
            // The target is stretched into safeAreaRect, so the whole menu fits inside the visible
            // area.
            OurGame.SpriteBatch.Draw(
                OurGame.screenTarget,
                OurGame.safeAreaRect,
                Color.White
            );
            OurGame.SpriteBatch.End();

            // theta drives the pulsing scale of the selected entry in DrawMenuItem, advancing 0.05
            // radians per Draw.
            theta += .05f;

            // The toggle only flips on frames whose total elapsed time is an exact multiple of 50
            // ms.
            if (gameTime.TotalGameTime.TotalMilliseconds % 50 == 0)
            {
                toggle = !toggle;
            }


            base.Draw(gameTime);
        }

        protected void DrawMenuItem(GameTime gameTime, ref Vector2 position,
            int i, string text)
        {
            Color c = Color.White;
            // With an origin of half the line height, the text is centered vertically on position.
            Vector2 split = new Vector2(0, OurGame.gameFont.LineSpacing / 2);

            // A black copy drawn 2 pixels up and to the left goes down first, so the colored text
            // on top appears shadowed.
            Vector2 offsetPos = new Vector2(position.X - 2, position.Y - 2);


            if (text == null)
                text = "";

            if (i == selected)
            {
                // The value of |sin| runs from 0 to 1, so the selected entry pulses between half
                // and one and a half times its size.
                scale = (float)Math.Abs(Math.Sin(theta)) + .5f;
                c = Color.Yellow;
            }
            else
            {
                scale = 1;
                c = menuColors[i % 3];
            }
            OurGame.SpriteBatch.DrawString(OurGame.gameFont, text,
               offsetPos, Color.Black, 0f, split,
               scale, SpriteEffects.None, 0);

            OurGame.SpriteBatch.DrawString(OurGame.gameFont, text,
                position, c, 0f, split,
                scale, SpriteEffects.None, 0);
                
            // Position is passed by ref, so this advance makes the caller's next entry start
            // LineSpacing + 12 pixels lower.
            position.Y += (OurGame.gameFont.LineSpacing + 12);
        }

        protected override void LoadContent()
        {
            if (texture == null)
            {
                texture = new Texture2D(GraphicsDevice, menuSize.X, menuSize.Y, true, SurfaceFormat.Color);
                // One packed opaque black value is written for each of the 1280 * 720 = 921600
                // pixels.
                uint[] data = new uint[menuSize.X * menuSize.Y];
                for (int i = 0; i < data.Length; i++)
                    data[i] = new Color(0f, 0f, 0f, 1.0f).PackedValue;
                texture.SetData(data);
            }
            base.LoadContent();
        }

        protected abstract void CancelMenu();
        public abstract void MenuSelected(PlayerIndex playerIndex, int selected);
    }
}
