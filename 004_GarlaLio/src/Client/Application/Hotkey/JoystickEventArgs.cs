using System;

namespace Client.Application.Hotkey
{
    /// <summary>
    /// Event arguments for joystick events
    /// </summary>
    public class JoystickEventArgs : EventArgs
    {
        /// <summary>
        /// Constructor for the event args class
        /// </summary>
        /// <param name="state">joystickState</param>
        public JoystickEventArgs(WelviTorState state)
        {
            // The same state instance may be shared by several events raised from one poll.
            this.State = state;
        }

        /// <summary>
        /// Instance of the  InputJoystickState class
        /// </summary>
        public WelviTorState State { get; }

        /// <summary>
        /// Flag to be used by observers that want to override the default operation
        /// </summary>
        public bool OverrideCursorMovement { get; set; }
    }
}
