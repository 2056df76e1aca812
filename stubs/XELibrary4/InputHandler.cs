// Stand-in for the XELibrary4 input handler, written from its callers in src/: the real
// MonoGame keyboard and pads, where a press counts once, on the update it happens.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace XELibrary4
{
    public class KeyboardHandler
    {
        private KeyboardState previous;
        private KeyboardState current;

        public void Update()
        {
            previous = current;
            current = Keyboard.GetState();
        }

        public bool WasKeyPressed(Keys key)
        {
            return current.IsKeyDown(key) && previous.IsKeyUp(key);
        }

        public bool IsHoldingKey(Keys key)
        {
            return current.IsKeyDown(key);
        }
    }

    public class InputHandler : GameComponent
    {
        private readonly KeyboardHandler keyboard = new KeyboardHandler();
        private readonly GamePadState[] previousGamePads = new GamePadState[4];
        private readonly GamePadState[] gamePads = new GamePadState[4];

        public InputHandler(Game game)
            : base(game)
        {
            game.Services.AddService(typeof(InputHandler), this);
        }

        public override void Update(GameTime gameTime)
        {
            keyboard.Update();
            for (int i = 0; i < 4; i++)
            {
                previousGamePads[i] = gamePads[i];
                gamePads[i] = GamePad.GetState((PlayerIndex)i);
            }
            base.Update(gameTime);
        }

        public KeyboardHandler KeyboardState
        {
            get { return keyboard; }
        }

        public GamePadState[] GamePads
        {
            get { return gamePads; }
        }

        /// <summary>
        /// True when the button was pressed on the given pad (on any pad when playerIndex is null),
        /// or the key on the keyboard, which stands for player one. playerIndex tells who pressed.
        /// </summary>
        public bool WasPressed(PlayerIndex? controllingPlayer, Buttons button, Keys key, out PlayerIndex playerIndex)
        {
            for (int i = 0; i < 4; i++)
            {
                if (controllingPlayer.HasValue && (int)controllingPlayer.Value != i)
                    continue;
                if (gamePads[i].IsButtonDown(button) && previousGamePads[i].IsButtonUp(button))
                {
                    playerIndex = (PlayerIndex)i;
                    return true;
                }
            }
            playerIndex = controllingPlayer ?? PlayerIndex.One;
            return keyboard.WasKeyPressed(key);
        }
    }
}
