namespace Client.Application.Hotkey
{
    /// <summary>
    /// Joystick state (Used for external communication)
    /// </summary>
    public class WelviTorState
    {
        /// <summary>
        /// Flag to indicate if any buttons are pressed 
        /// </summary>
        public bool IsButtonDownDetected { get; set; }

        /// <summary>
        /// Flag to indicate if buttons has been released
        /// </summary>
        public bool IsButtonUpDetected { get; set; }
        
        /// <summary>
        /// Flag indicating that the joystick has been moved
        /// </summary>
        public bool IsMoveDetected { get; set; }

        /// <summary>
        /// Flag indicating that the joystick has been moved back and forth
        /// </summary>
        public bool IsZoomDetected { get; set; }

        /// <summary>
        /// X pos
        /// </summary>
        public int X { get; set; }

        /// <summary>
        /// Y pos
        /// </summary>
        public int Y { get; set; }

        /// <summary>
        /// Forward/backward
        /// </summary>
        public int Z { get; set; }

        /// <summary>
        /// Index to the button that is pressed
        /// </summary>
        public int ButtonDownIndex
        {
            get
            {
                // Returns the lowest index whose down-edge is set, so when several buttons go down
                // in the same poll only the first one is reported here.
                for (int i = 0; i <= buttonDowns.Length - 1; i++)
                {
                    if (buttonDowns[i])
                    {
                        return i;
                    }
                }

                // -1 means no button went down in this state.
                return -1;
            }
        }

        /// <summary>
        /// Buttons beyond this count are ignored by every setter and read as not pressed, so
        /// devices with more buttons lose the higher indices silently.
        /// </summary>
        private const int MaxNbrOfSupportedButtons = 12;
        private readonly bool[] buttons = new bool[MaxNbrOfSupportedButtons];
        private readonly bool[] buttonDowns = new bool[MaxNbrOfSupportedButtons];
        private readonly bool[] buttonUps = new bool[MaxNbrOfSupportedButtons];

        /// <summary>
        /// Get the array with all buttons
        /// </summary>
        /// <returns>array of booleans</returns>
        public bool[] GetButtons()
        {
            // Returns the live array, not a copy; writes through it change this state.
            return buttons;
        }

        /// <summary>
        /// Set the button with given index to (un)checked (button is physically pressed)
        /// </summary>
        /// <param name="index">Button index</param>
        /// <param name="pressed">Status</param>
        public void SetButton(int index, bool pressed)
        {
            // Only the upper bound is checked; a negative index still throws.
            if (index < MaxNbrOfSupportedButtons)
            {
                buttons[index] = pressed;
            }
        }

        /// <summary>
        /// Get the array of buttons that has been pressed
        /// </summary>
        /// <returns>Array of booleans</returns>
        public bool[] GetButtonDowns()
        {
            return buttonDowns;
        }

        /// <summary>
        /// Get the array of buttons that has been released
        /// </summary>
        /// <returns>Array of booleans</returns>
        public bool[] GetButtonUps()
        {
            return buttonUps;
        }

        /// <summary>
        /// Check that the button with the given index has been pressed 
        /// </summary>
        /// <param name="index">Button index</param>
        public void SetButtonDown(int index)
        {
            // The down-edge stays set for the life of this state object; a fresh state is built
            // for every poll, so each press is reported once.
            if (index < MaxNbrOfSupportedButtons)
            {
                buttonDowns[index] = true;
                IsButtonDownDetected = true;
            }
        }

        /// <summary>
        /// Check that the button with the given index has been released
        /// </summary>
        /// <param name="index">Button index</param>
        public void SetButtonUp(int index)
        {
            if (index < MaxNbrOfSupportedButtons)
            {
                buttonUps[index] = true;
                IsButtonUpDetected = true;
            }
        }

        /// <summary>
        /// Check that a specific button with the given index is physically pressed
        /// </summary>
        /// <param name="index">Button index</param>
        /// <returns>True if button is pressed</returns>
        public bool IsButtonPressed(int index)
        {
            // Out-of-range indices at or above the limit read as false instead of throwing.
            return index < MaxNbrOfSupportedButtons && buttons[index];
        }
    }
}
