/*
 * Pairs a DirectInput joystick with the last filtered state computed for it, so each new reading
 * can be compared against that device's previous one.
 */
using SharpDX.DirectInput;

namespace Client.Application.Hotkeys.Private.Data
{
    /// <summary>
    /// Joystick device handler.
    /// </summary>
    public class WelviTorDevice
    {
        public WelviTorDevice(Joystick device, WelviTorState state)
        {
            JoystickDevice = device;
            JoystickState = state;
        }

        public Joystick JoystickDevice
        {
            get;
            set;
        }

        public WelviTorState JoystickState
        {
            get;
            set;
        }
    }
}
