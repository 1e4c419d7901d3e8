using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace GP
{
    /// <summary>
    /// Helper for reading input from keyboard and gamepad. This class tracks both
    /// the current and previous state of both input devices, and implements query
    /// properties for high level input actions such as "move up through the menu"
    /// or "pause the game".
    /// </summary>
    public class InputState
    {
        #region Defines

        /// <summary>
        /// One slot per PlayerIndex value. Every array is indexed by (int)PlayerIndex, so valid
        /// indices are 0 to 3.
        /// </summary>
        public const int MaxInputs = 4;

        #endregion

        #region Members

        public readonly KeyboardState[] CurrentKeyboardStates;
        public readonly GamePadState[] CurrentGamePadStates;

        public readonly KeyboardState[] LastKeyboardStates;
        public readonly GamePadState[] LastGamePadStates;

        /// <summary>
        /// Seconds each player has held A, B or Y without a break. Only these three buttons
        /// auto-repeat in IsNewButtonPress.
        /// </summary>
        public readonly float[] GamePadButtonHeldTime_A;
        public readonly float[] GamePadButtonHeldTime_B;
        public readonly float[] GamePadButtonHeldTime_Y;

        /// <summary>
        /// Set once a pad is seen and never cleared here, so false means that slot has never had a
        /// pad.
        /// </summary>
        public readonly bool[] GamePadWasConnected;

        #endregion

        #region Initialization

        /// <summary>
        /// Constructs a new input state.
        /// </summary>
        public InputState()
        {
            CurrentKeyboardStates = new KeyboardState[MaxInputs];
            CurrentGamePadStates = new GamePadState[MaxInputs];

            LastKeyboardStates = new KeyboardState[MaxInputs];
            LastGamePadStates = new GamePadState[MaxInputs];

            GamePadButtonHeldTime_A = new float[MaxInputs];
            GamePadButtonHeldTime_B = new float[MaxInputs];
            GamePadButtonHeldTime_Y = new float[MaxInputs];

            GamePadWasConnected = new bool[MaxInputs];
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Reads the latest state of the keyboard and gamepad.
        /// </summary>
        public void Update(float elapsedTime)
        {
            for (int i = 0; i < MaxInputs; i++)
            {
                // The old states must be saved before polling. Reversing these steps would make
                // last and current equal, and no new press would ever be seen.
                LastKeyboardStates[i] = CurrentKeyboardStates[i];
                LastGamePadStates[i] = CurrentGamePadStates[i];

                CurrentKeyboardStates[i] = Keyboard.GetState((PlayerIndex)i);
                CurrentGamePadStates[i] = GamePad.GetState((PlayerIndex)i, GamePadDeadZone.Circular);

                // Keep track of whether a gamepad has ever been
                // connected, so we can detect if it is unplugged.
                if (CurrentGamePadStates[i].IsConnected)
                    GamePadWasConnected[i] = true;

                // these buttons are processed every frame
                // if held long enough, they auto fire even if not pressed

                // To keep track of the number of seconds the button has been held
                // A
                if (CurrentGamePadStates[i].IsButtonDown(Buttons.A) && LastGamePadStates[i].IsButtonDown(Buttons.A))
                    GamePadButtonHeldTime_A[i] += elapsedTime;
                else
                    GamePadButtonHeldTime_A[i] = 0;

                // B
                if (CurrentGamePadStates[i].IsButtonDown(Buttons.B) && LastGamePadStates[i].IsButtonDown(Buttons.B))
                    GamePadButtonHeldTime_B[i] += elapsedTime;
                else
                    GamePadButtonHeldTime_B[i] = 0;

                // Y
                if (CurrentGamePadStates[i].IsButtonDown(Buttons.Y) && LastGamePadStates[i].IsButtonDown(Buttons.Y))
                    GamePadButtonHeldTime_Y[i] += elapsedTime;
                else
                    GamePadButtonHeldTime_Y[i] = 0;
            }
        }

        // Button must be a new up/down
        // Helper for checking if a key was newly pressed during this update. The
        // controllingPlayer parameter specifies which player to read input for.
        // If this is null, it will accept input from any player. When a keypress
        // is detected, the output playerIndex reports which player pressed it.
        //
        public bool IsNewKeyPress(Keys key, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            // With no controlling player, players One to Four are tried in order and the first hit
            // wins. On a miss, playerIndex is left as Four from the last call.
            if (controllingPlayer.HasValue)
            {
                // Read input from the specified player.
                playerIndex = controllingPlayer.Value;

                int i = (int)playerIndex;

                return (CurrentKeyboardStates[i].IsKeyDown(key) &&
                        LastKeyboardStates[i].IsKeyUp(key));
            }
            else
            {
                // Accept input from any player.
                return (IsNewKeyPress(key, PlayerIndex.One, out playerIndex) ||
                        IsNewKeyPress(key, PlayerIndex.Two, out playerIndex) ||
                        IsNewKeyPress(key, PlayerIndex.Three, out playerIndex) ||
                        IsNewKeyPress(key, PlayerIndex.Four, out playerIndex));
            }
        }

        // Helper for checking if a key was newly released during this update. The
        // controllingPlayer parameter specifies which player to read input for.
        // If this is null, it will accept input from any player. When a release
        // is detected, the output playerIndex reports which player released it.
        //
        public bool IsNewKeyRelease(Keys key, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            // Same player rules as IsNewKeyPress, including playerIndex left as Four when nobody
            // releases the key.
            if (controllingPlayer.HasValue)
            {
                // Read input from the specified player.
                playerIndex = controllingPlayer.Value;

                int i = (int)playerIndex;

                return (CurrentKeyboardStates[i].IsKeyUp(key) &&
                        LastKeyboardStates[i].IsKeyDown(key));
            }
            else
            {
                // Accept input from any player.
                return (IsNewKeyRelease(key, PlayerIndex.One, out playerIndex) ||
                        IsNewKeyRelease(key, PlayerIndex.Two, out playerIndex) ||
                        IsNewKeyRelease(key, PlayerIndex.Three, out playerIndex) ||
                        IsNewKeyRelease(key, PlayerIndex.Four, out playerIndex));
            }
        }

        // Button must be a new up/down
        // Helper for checking if a gamepad button was newly pressed during this
        // update. The controllingPlayer parameter specifies which player to read
        // input for. If this is null, it will accept input from any player. When
        // a button press is detected, the output playerIndex reports which player
        // pressed it.
        // OR auto fire from held repeat time
        public bool IsNewButtonPress(Buttons button, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            if (controllingPlayer.HasValue)
            {
                // Read input from the specified player.
                playerIndex = controllingPlayer.Value;

                int i = (int)playerIndex;

                bool result = (CurrentGamePadStates[i].IsButtonDown(button) &&
                                LastGamePadStates[i].IsButtonUp(button));

                // Only A, B and Y repeat. Every other button needs a fresh press.
                if (!result)
                {
                    // treat button as newly pressed if auto repeat
                    // key is being held
                    if (button == Buttons.A)
                    {
                        // Repeat fires once the hold passes Dashboard.autoRepeatButtonTime and
                        // restarts the count. A held A therefore fires on the press, then about
                        // once per interval. The reset happens inside this query, so a second
                        // query for the same button in the same frame sees 0 and returns false.
                        if (GamePadButtonHeldTime_A[i] > Dashboard.autoRepeatButtonTime)
                        {
                            result = true;
                            GamePadButtonHeldTime_A[i] = 0;
                        }
                    }
                    else if (button == Buttons.B)
                    {
                        if (GamePadButtonHeldTime_B[i] > Dashboard.autoRepeatButtonTime)
                        {
                            result = true;
                            GamePadButtonHeldTime_B[i] = 0;
                        }
                    }
                    else if (button == Buttons.Y)
                    {
                        if (GamePadButtonHeldTime_Y[i] > Dashboard.autoRepeatButtonTime)
                        {
                            result = true;
                            GamePadButtonHeldTime_Y[i] = 0;
                        }
                    }
                }

                return result;
            }
            else
            {
                // Accept input from any player.
                return (IsNewButtonPress(button, PlayerIndex.One, out playerIndex) ||
                        IsNewButtonPress(button, PlayerIndex.Two, out playerIndex) ||
                        IsNewButtonPress(button, PlayerIndex.Three, out playerIndex) ||
                        IsNewButtonPress(button, PlayerIndex.Four, out playerIndex));
            }
        }

        /// <summary>
        /// Helper for checking if a gamepad button of the given player was
        /// newly released during this update.
        /// </summary>
        public bool IsNewButtonRelease(Buttons button, PlayerIndex controllingPlayer)
        {
                // Read input from the specified player.
                int i = (int)controllingPlayer;

                // Unlike the press helpers, this reads one given player only and has no
                // auto-repeat.
                return (CurrentGamePadStates[i].IsButtonUp(button) &&
                        LastGamePadStates[i].IsButtonDown(button));
            }

        /// <summary>
        /// Determines if a key is still being held for more than one update
        /// </summary>
        public bool IsButtonHeld(Buttons button, PlayerIndex controllingPlayer)
        {
            // Read input from the specified player.
            int index = (int)controllingPlayer;

            // True from the second frame of a hold. The frame of the press itself gives false.
            return (CurrentGamePadStates[index].IsButtonDown(button) && LastGamePadStates[index].IsButtonDown(button));
        }

        public bool IsKeyHeld(Keys key, PlayerIndex controllingPlayer)
        {
            // Read input from the specified player.
            int index = (int)controllingPlayer;

            return (CurrentKeyboardStates[index].IsKeyDown(key) && LastKeyboardStates[index].IsKeyDown(key));
        }

        /// <summary>
        /// Helper for checking if the menu select button has been pressed.
        /// </summary>
        public bool IsMenuSelect(PlayerIndex? controllingPlayer,
                                 out PlayerIndex playerIndex)
        {
            // Terms short-circuit, so playerIndex comes from the first source that matches. The
            // keyboard A key counts as select as well as the pad's A.
            return IsNewKeyPress(Keys.Space, controllingPlayer, out playerIndex) ||
                   IsNewKeyPress(Keys.Enter, controllingPlayer, out playerIndex) ||
                   IsNewKeyPress(Keys.A, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.A, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.Start, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Helper for checking if the X key or button has been pressed.
        /// </summary>
        public bool IsMenuX(PlayerIndex? controllingPlayer,
                                 out PlayerIndex playerIndex)
        {
            return IsNewKeyPress(Keys.X, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.X, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Helper for checking if the cancel button has been pressed.
        /// </summary>
        public bool IsMenuCancel(PlayerIndex? controllingPlayer,
                                 out PlayerIndex playerIndex)
        {
            // Escape and Back also trigger IsPauseGame, so a screen checking both sees the same
            // press as cancel and pause.
            return IsNewKeyPress(Keys.Escape, controllingPlayer, out playerIndex) ||
                   IsNewKeyPress(Keys.B, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.B, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.Back, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Helper for checking if a menu Up command has been issued.
        /// This can be either the gamepad or the keyboard.
        /// </summary>
        public bool IsMenuUp(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            // Menu moves do not auto-repeat because only A, B and Y have hold timers. Holding Up
            // steps once.
            return IsNewKeyPress(Keys.Up, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.DPadUp, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.LeftThumbstickUp, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Helper for checking if a menu Down command has been issued.
        /// This can be either the gamepad or the keyboard.
        /// </summary>
        public bool IsMenuDown(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return IsNewKeyPress(Keys.Down, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.DPadDown, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.LeftThumbstickDown, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Helper for checking if a menu Left command has been issued.
        /// This can be either the gamepad or the keyboard.
        /// </summary>
        public bool IsMenuLeft(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return IsNewKeyPress(Keys.Left, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.DPadLeft, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.LeftThumbstickLeft, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Helper for checking if a menu Right command has been issued.
        /// This can be either the gamepad or the keyboard.
        /// </summary>
        public bool IsMenuRight(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return IsNewKeyPress(Keys.Right, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.DPadRight, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.LeftThumbstickRight, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Helper for checking if the pause command has been issued.
        /// This can be either the gamepad or the keyboard.
        /// </summary>
        public bool IsPauseGame(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            // Start also counts as select in IsMenuSelect.
            return IsNewKeyPress(Keys.Escape, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.Back, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.Start, controllingPlayer, out playerIndex); 
        }
        #endregion
    }
}
