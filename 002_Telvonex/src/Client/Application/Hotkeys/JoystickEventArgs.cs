/*
 * Carries a filtered joystick state to handlers of the joystick move and button events.
 */
using System;

namespace Client.Application.Hotkeys
{
    public class JoystickEventArgs : EventArgs
    {
        public JoystickEventArgs(WelviTorState state)
        {
            State = state;
        }

        public WelviTorState State
        {
            get;
            private set;
        }
    }
}
