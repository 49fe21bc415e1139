/*
 * Holds one filtered joystick reading: axis values, move and zoom flags, and three 12-slot button
 * arrays for held buttons and for press and release edges. FilterInput builds a new instance for
 * each reading, so the edge arrays and flags describe only that reading's changes.
 */
namespace Client.Application.Hotkeys
{
    /// <summary>
    /// Joystick state.
    /// </summary>
    public class WelviTorState
    {
        /// <summary>
        /// Setters ignore indexes at or above this count, and IsButtonPressed returns false for
        /// them.
        /// </summary>
        private const int MaxNbrOfSupportedButtons = 12;
        private readonly bool[] buttons = new bool[MaxNbrOfSupportedButtons];
        private readonly bool[] buttonDowns = new bool[MaxNbrOfSupportedButtons];
        private readonly bool[] buttonUps = new bool[MaxNbrOfSupportedButtons];

        /// <summary>
        /// An X telvonex input between [-1000, 1000].
        /// </summary>
        public int X
        {
            get;
            set;
        }

        /// <summary>
        /// An Y telvonex input between [-1000, 1000].
        /// </summary>
        public int Y
        {
            get;
            set;
        }

        /// <summary>
        /// An Z telvonex input between [-1000, 1000].
        /// </summary>
        public int Z
        {
            get;
            set;
        }

        /// <summary>
        /// Whether a move input was detected.
        /// </summary>
        public bool IsMoveDetected
        {
            get;
            set;
        }

        /// <summary>
        /// Whether a zoom input was detected.
        /// </summary>
        public bool IsZoomDetected
        {
            get;
            set;
        }

        public bool IsButtonDownDetected
        {
            get;
            set;
        }

        public bool IsButtonUpDetected
        {
            get;
            set;
        }

        /// <summary>
        /// Gives the lowest index with a down edge in this reading, or -1 when there is none; when
        /// several buttons go down together only the first is reported.
        /// </summary>
        public int ButtonDownIndex
        {
            get
            {
                for (var i = 0; i <= buttonDowns.Length - 1; i++)
                {
                    if (buttonDowns[i])
                    {
                        return i;
                    }
                }

                return -1;
            }
        }

        /// <summary>
        /// Returns the internal array itself, so writes through it change this state; FilterInput
        /// reads the previous state's held buttons this way.
        /// </summary>
        public bool[] GetButtons()
        {
            return buttons;
        }

        public void SetButton(int index, bool pressed)
        {
            if (index < MaxNbrOfSupportedButtons)
            {
                buttons[index] = pressed;
            }
        }

        public bool[] GetButtonDowns()
        {
            return buttonDowns;
        }

        public bool[] GetButtonUps()
        {
            return buttonUps;
        }

        /// <summary>
        /// Also sets the summary flag that ProcessJoystickState checks before raising
        /// JoystickButtonDown.
        /// </summary>
        public void SetButtonDown(int index)
        {
            if (index < MaxNbrOfSupportedButtons)
            {
                buttonDowns[index] = true;
                IsButtonDownDetected = true;
            }
        }

        /// <summary>
        /// Also sets the summary flag that ProcessJoystickState checks before raising
        /// JoystickButtonUp.
        /// </summary>
        public void SetButtonUp(int index)
        {
            if (index < MaxNbrOfSupportedButtons)
            {
                buttonUps[index] = true;
                IsButtonUpDetected = true;
            }
        }

        /// <summary>
        /// Reports whether the button is held in this reading, not whether it changed.
        /// </summary>
        public bool IsButtonPressed(int index)
        {
            if (index < MaxNbrOfSupportedButtons)
                return buttons[index];
            return false;
        }
    }
}
