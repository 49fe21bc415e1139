using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using Telvonex.LoggerRegistryConfig;
using SharpDX.DirectInput;

namespace Client.Application.Hotkey.Private
{
    /// <summary>
    /// Welvitor event handler. Using the SharpDX library
    /// </summary>
    [Localizable(false)]
    internal static class WelviTor
    {
        /// <summary>
        /// Every telvonex is rescaled to -1000..1000 at search time, so all filter constants below are
        /// in these units.
        /// </summary>
        private const int MaxValue = 1000;
        private const int MinValue = -MaxValue;
        private const int JoystickStatusCheckInterval = 30; // ~ 33 Hz (33 ms)
        /// <summary>
        /// Instance names starting with this prefix get the smaller dead zone, threshold and
        /// overlap values.
        /// </summary>
        private const string WelviTorName = "TELVONEX";
        private const string TelvonexJogDial = "TELVONEX T8313";

        // Filter constants
        private const int TelvonexThreshold = 5;    // internal: allow some amount of noise
        private const int TelvonexOverlap = 10;     // internal: allow some amount of jump
        private const int TelvonexDeadZone = 50;    // external: allow the joystick to rest a little off-center

        /// <summary>
        /// Used for all other joysticks; e.g. a raw 300 becomes 50 after the dead zone, and 250 or
        /// less becomes 0.
        /// </summary>
        private const int PublicDeadZone = 250; // external: allow the joystick to rest a little off-center
        private const int PublicThreshold = 10; // internal: allow some amount of noise
        private const int PublicOverlap = 50;   // external: allow some amount of jump
        private static readonly ConcurrentDictionary<int, WelviTorDevice> JoystickDevices = new ConcurrentDictionary<int, WelviTorDevice>();

        private static object mainWindow; // a WPF Window, or a window handle (IntPtr) where WPF is not there
        private static BackgroundWorker joystickPollWorker;
        private enum TelvonexIndex
        {
            TelvonexX = 0,
            TelvonexY = 1,
            TelvonexZ = 2
        }
        /// <summary>
        /// One direction slot per telvonex, shared by all devices, so two sticks moving at once can
        /// disturb each other's jitter filtering.
        /// </summary>
        private static readonly int[] Directions = new int[Enum.GetNames(typeof(TelvonexIndex)).Length];

        public static event EventHandler<JoystickEventArgs> JoystickMove;
        public static event EventHandler<JoystickEventArgs> JoystickButtonDown;
        public static event EventHandler<JoystickEventArgs> JoystickButtonUp;
        public static event EventHandler JoystickError;

        /// <summary>
        /// Start method for handling joystick
        /// </summary>
        /// <param name="parentWindow">Parent window</param>
        public static void JoystickStart(object parentWindow)
        {
            Log.Info("JoystickStart");

            // Both joystick users (dewarp view, autotracking) start it: only one worker runs.
            if (joystickPollWorker != null)
            {
                return;
            }

            if (parentWindow != null)
            {
                mainWindow = parentWindow;
            }

            // Search must run before polling starts, otherwise the poll loop finds no devices.
            InitiateJoystick(parentWindow);
            joystickPollWorker = new BackgroundWorker();
            joystickPollWorker.DoWork += JoystickPollThread;
            joystickPollWorker.ProgressChanged += ProcessJoystickState;
            joystickPollWorker.WorkerReportsProgress = true;
            joystickPollWorker.WorkerSupportsCancellation = true;
            Log.Info($"Joystick dead zone: {TelvonexDeadZone}");

            // The worker is newly created just above, so this is always true here.
            if (!joystickPollWorker.IsBusy)
            {
                Log.Info("Background worker started");
                joystickPollWorker.RunWorkerAsync();
            }
        }

        public static void JoystickStop()
        {
            Log.Info("JoystickStop");

            if (joystickPollWorker == null)
            {
                return;
            }

            // Handlers are detached first so no progress report arriving after Dispose touches a
            // disposed device.
            joystickPollWorker.DoWork -= JoystickPollThread;
            joystickPollWorker.ProgressChanged -= ProcessJoystickState;

            try
            {
                Dispose();
            }
            catch (System.IO.FileNotFoundException ex)
            {
                Log.Error("File not found {0}", ex);
            }

            Log.Info("Background worker stopped");

            // Cancellation is only noticed after the current poll cycle's sleep.
            joystickPollWorker?.CancelAsync();
        }

        public static bool IsDeviceAttached()
        {
            return GetDevice(DeviceType.Joystick) != null;
        }

        /// <summary>
        /// Main method for searching for joysticks
        /// </summary>
        /// <param name="parentWindow">Parent window</param>
        private static void InitiateJoystick(object parentWindow)
        {
            Log.Info("InitiateJoystick");
            try
            {
                JoystickSearch(parentWindow);
            }
            catch (System.IO.FileNotFoundException ex)
            {
                Log.Error("File not found {0}", ex);
            }
        }

        /// <summary>
        /// Scans for any attached joystick devices
        /// </summary>
        /// <param name="parentWindow">Parent window</param>
        private static void JoystickSearch(object parentWindow)
        {
            Log.Info("JoystickSearch");

            if (parentWindow == null)
            {
                Log.Error("Parent window is null");
                return;
            }

            // Releases any previously acquired devices so a repeated search does not hold them
            // twice.
            Dispose();

            var directInput = new DirectInput();

            System.Collections.Generic.IList<DeviceInstance> deviceInstances;
            try
            {
                deviceInstances = directInput.GetDevices(DeviceClass.GameControl, DeviceEnumerationFlags.AttachedOnly);
            }
            catch (AccessViolationException ex)
            {
                Log.Info($"Unable to retrieve devices {ex}");
                return;
            }

            // With no devices the map stays empty and the poll loop idles, sleeping between
            // passes.
            if (deviceInstances.Count <= 0)
            {
                return;
            }

            Log.Info("Devices found");

            var hwndHandle = parentWindow is IntPtr windowHandle ? windowHandle : WpfWindowHandle(parentWindow);

            foreach (var deviceInstance in deviceInstances)
            {
                // The TELVONEX T8313 jog dial is not included in the device search
                if (deviceInstance.InstanceName.Contains(TelvonexJogDial))
                {
                    continue;
                }

                Log.Info("Joystick {0} found", deviceInstance.InstanceName);
                var com = new Joystick(directInput, deviceInstance.InstanceGuid);

                // NonExclusive plus Background lets the stick be read while the window lacks focus
                // and without blocking other apps.
                com.SetCooperativeLevel(hwndHandle, CooperativeLevel.NonExclusive | CooperativeLevel.Background);

                // Set device range
                var allDeviceObjects = com.GetObjects();

                foreach (var deviceObject in allDeviceObjects)
                {
                    if (HasPropertyOf(deviceObject, DeviceObjectTypeFlags.Axis))
                    {
                        var devivceProperties = com.GetObjectPropertiesById(deviceObject.ObjectId);
                        // Setting Range writes the property to the device; without it values keep
                        // the driver's native scale and the filter constants no longer fit.
                        devivceProperties.Range = new InputRange(MinValue, MaxValue);
                    }
                }

                // Acquire must follow all property changes, since range settings cannot be changed
                // on an acquired device.
                com.Acquire();

                var welviTorDevice = new WelviTorDevice(com, new WelviTorState());

                // Keyed by object hash code, so each new wrapper gets its own entry.
                JoystickDevices.TryAdd(welviTorDevice.GetHashCode(), welviTorDevice);
            }
        }

        /// <summary>In its own method: under Mono WPF does not load.</summary>
        private static IntPtr WpfWindowHandle(object window) => new WindowInteropHelper((Window)window).Handle;

        private static bool HasPropertyOf(DeviceObjectInstance deviceObject, DeviceObjectTypeFlags flags)
        {
            return (deviceObject.ObjectId.Flags & flags) != 0;
        }

        private static void JoystickPollThread(object sender, DoWorkEventArgs eventArgs)
        {
            // Failed devices are collected and removed only after the loop, so the dictionary
            // being iterated is not changed mid-pass.
            var removeJoystickDevices = new ConcurrentDictionary<int, WelviTorDevice>();
            while (true)
            {
                removeJoystickDevices.Clear();

                foreach (var key in JoystickDevices.Values)
                {
                    try
                    {
                        key.JoystickDevice.Poll();
                        // Reports to the UI thread, where the state is read and filtered; only
                        // Poll runs on the worker thread.
                        joystickPollWorker.ReportProgress(0, key);
                    }
                    catch (SharpDX.SharpDXException ex)
                    {
                        removeJoystickDevices.TryAdd(key.GetHashCode(), key);
                        Log.Info("Joystick poll failed {0}", ex);
                        // A report with no user state tells the UI handler to raise an error and
                        // search for devices again.
                        joystickPollWorker.ReportProgress(0);
                    }
                    catch (NullReferenceException ex)
                    {
                        removeJoystickDevices.TryAdd(key.GetHashCode(), key);
                        Log.Info("Joystick error {0}", ex);
                        joystickPollWorker.ReportProgress(0);
                    }
                }

                Thread.Sleep(JoystickStatusCheckInterval);

                // Checked after the sleep and before removal, so devices failing in the last cycle
                // are not disposed here.
                if (joystickPollWorker.CancellationPending)
                {
                    eventArgs.Cancel = true;
                    break;
                }

                // Remove devices marked for removal
                foreach (var keyToRemove in removeJoystickDevices)
                {
                    keyToRemove.Value.JoystickDevice.Dispose();

                    WelviTorDevice removedDevice;
                    JoystickDevices.TryRemove(keyToRemove.Key, out removedDevice);
                }
            }

            // Cleared so that JoystickStart can start a new worker once this loop has ended.
            joystickPollWorker = null;
        }

        /// <summary>
        /// Disposes the current devices
        /// </summary>
        private static void Dispose()
        {
            Log.Info("Dispose");

            foreach (var key in JoystickDevices)
            {
                WelviTorDevice removedDevice;
                if (JoystickDevices.TryRemove(key.Key, out removedDevice))
                {
                    removedDevice.JoystickDevice.Dispose();
                }
            }

            // Also drops any entries added while the loop was running.
            JoystickDevices.Clear();
        }

        /// <summary>
        /// Gets data from thread and converts it to a joystick state
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="eventArgs">Event arguments</param>
        private static void ProcessJoystickState(object sender, ProgressChangedEventArgs eventArgs)
        {
            if (eventArgs.UserState != null)
            {
                // The filtered state is stored back on the device so the next poll compares
                // against it.
                var joystickDevice = (WelviTorDevice)eventArgs.UserState;

                try
                {
                    var isWelviTor = joystickDevice.JoystickDevice.Information.InstanceName.StartsWith(WelviTorName, StringComparison.Ordinal);

                    joystickDevice.JoystickState = FilterInput(joystickDevice.JoystickState, joystickDevice.JoystickDevice.GetCurrentState(), isWelviTor);
                }
                catch (SharpDX.SharpDXException ex)
                {
                    Log.Info("Joystick error {0}", ex);
                    SendJoystickErrorEvent(sender);
                }
                catch (NullReferenceException ex)
                {
                    Log.Info("Joystick error {0}", ex);
                    SendJoystickErrorEvent(sender);
                }

                // Events fire after a caught error too, based on the last stored state, which may
                // repeat an earlier move.
                if (joystickDevice.JoystickState.IsMoveDetected || joystickDevice.JoystickState.IsZoomDetected)
                {
                    SendJoystickMoveEvent(sender, joystickDevice.JoystickState);
                }

                if (joystickDevice.JoystickState.IsButtonDownDetected)
                {
                    SendJoystickButtonDownEvent(sender, joystickDevice.JoystickState);
                }

                if (joystickDevice.JoystickState.IsButtonUpDetected)
                {
                    SendJoystickButtonUpEvent(sender, joystickDevice.JoystickState);
                }
            }
            else
            {
                SendJoystickErrorEvent(sender);
                // Re-search clears all devices, including working ones, and rebuilds the list.
                InitiateJoystick(mainWindow);
            }
        }

        private static void SendJoystickMoveEvent(object sender, WelviTorState welviTorState)
        {
            JoystickMove?.Invoke(sender, new JoystickEventArgs(welviTorState));
        }

        private static void SendJoystickButtonDownEvent(object sender, WelviTorState welviTorState)
        {
            JoystickButtonDown?.Invoke(sender, new JoystickEventArgs(welviTorState));
        }

        private static void SendJoystickButtonUpEvent(object sender, WelviTorState welviTorState)
        {
            JoystickButtonUp?.Invoke(sender, new JoystickEventArgs(welviTorState));
        }

        private static void SendJoystickErrorEvent(object sender)
        {
            JoystickError?.Invoke(sender, EventArgs.Empty);
        }

        private static WelviTorDevice GetDevice(DeviceType deviceType)
        {
            // Returns null when no device of the type is attached, which is how attachment is
            // tested.
            return JoystickDevices.FirstOrDefault(joystickDevice => joystickDevice.Value.JoystickDevice.Information.Type == deviceType).Value;
        }

        /// <summary>
        /// Apply dead zone and throttling.
        ///
        /// A dead zone is defined as a small interval around zero where the joystick is detected as still. The problem it solves is that
        /// the joystick often does not return to a perfect zero position. Using a dead zone allows us to consider it as having returned to a perfect zero position.
        ///
        /// Throttling is control commands is about removing to high speed commands which might cause problems for the target system
        /// like being able to login to network cameras i.e. the response time required is longer than the default command rate received.
        /// </summary>
        /// <param name="joystickState">The customized joystick state to use for throttling</param>
        /// <param name="deviceState">The device state to use for calculations</param>
        /// <param name="isWelviTor">true if it is an Telvonex-brand joystick</param>
        /// <returns>The calculated customized joystick state</returns>
        [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1119:StatementMustNotUseUnnecessaryParenthesis", Justification = "Parenthesis needed for parameter to be passed as reference")]
        [SuppressMessage("StyleCop.CSharp.Spacing", "SA1008:OpeningParenthesisMustBeSpacedCorrectly", Justification = "Conflicts with Telvonex.Analyzers rule")]
        private static WelviTorState FilterInput(WelviTorState joystickState, JoystickState deviceState, bool isWelviTor)
        {
            var deadZone = PublicDeadZone;
            var threshold = PublicThreshold;
            var overlap = PublicOverlap;

            if (isWelviTor)
            {
                deadZone = TelvonexDeadZone;
                threshold = TelvonexThreshold;
                overlap = TelvonexOverlap;
            }

            var customJoystickState = new WelviTorState
            {
                X = deviceState.X,
                Y = deviceState.Y,
                Z = deviceState.Z,
            };

            // Some sticks report zoom on RotationZ instead of Z; the telvonex with the larger
            // deflection wins.
            if (Math.Abs(deviceState.Z) < Math.Abs(deviceState.RotationZ))
            {
                customJoystickState.Z = deviceState.RotationZ;
            }

            // Noise reduction using a dead zone
            customJoystickState.X = FilterDeadZone(customJoystickState.X, deadZone);
            // Dead zone runs first; the other filters then compare against already-shifted values
            // and treat 0 as at rest.
            customJoystickState.Y = FilterDeadZone(customJoystickState.Y, deadZone);
            customJoystickState.Z = FilterDeadZone(customJoystickState.Z, deadZone);

            // Noise reduction using a threshold filter
            customJoystickState.X = FilterThreshold(customJoystickState.X, joystickState.X, threshold);
            // A change of at most the threshold keeps the previous value; 0 always passes, so a
            // return to center is never held back.
            customJoystickState.Y = FilterThreshold(customJoystickState.Y, joystickState.Y, threshold);
            customJoystickState.Z = FilterThreshold(customJoystickState.Z, joystickState.Z, threshold);

            // Remove jitter
            customJoystickState.X = FilterJitter(customJoystickState.X, joystickState.X, ref Directions[(int)TelvonexIndex.TelvonexX], overlap);
            // Runs against the previous filtered output, not the raw value.
            customJoystickState.Y = FilterJitter(customJoystickState.Y, joystickState.Y, ref Directions[(int)TelvonexIndex.TelvonexY], overlap);
            customJoystickState.Z = FilterJitter(customJoystickState.Z, joystickState.Z, ref Directions[(int)TelvonexIndex.TelvonexZ], overlap);

            // Update move flags
            if (customJoystickState.X != joystickState.X || customJoystickState.Y != joystickState.Y)
            {
                customJoystickState.IsMoveDetected = true;
            }

            if (customJoystickState.Z != joystickState.Z)
            {
                customJoystickState.IsZoomDetected = true;
            }

            var deviceButtons = deviceState.Buttons;
            var customButtons = joystickState.GetButtons();

            // Assumes the device reports at least 12 buttons; fewer would throw here.
            for (var i = 0; i < customJoystickState.GetButtons().Length; i++)
            {
                if (deviceButtons[i])
                {
                    customJoystickState.SetButton(i, true);

                    // Down-edge only when the previous state had the button up; holding it down
                    // raises no repeat.
                    if (!customButtons[i])
                    {
                        customJoystickState.SetButtonDown(i);
                    }
                }
                else
                {
                    customJoystickState.SetButton(i, false);

                    if (customButtons[i])
                    {
                        customJoystickState.SetButtonUp(i);
                    }
                }
            }

            return customJoystickState;
        }

        private static int FilterDeadZone(int value, int deadZone)
        {
            var tempValue = value;
            // Outside the zone values are shifted toward zero, so output is continuous: with zone
            // 250, 251 becomes 1 and -400 becomes -150.
            if (Math.Abs(tempValue) <= deadZone)
            {
                tempValue = 0;
            }
            else if (tempValue < -deadZone)
            {
                tempValue += deadZone;
            }
            else
            {
                tempValue -= deadZone;
            }

            return tempValue;
        }

        private static int FilterThreshold(int value, int oldValue, int threshold)
        {
            var tempValue = value;
            // Example with threshold 10: old 100, new 108 gives 100; new 111 passes.
            if (value != 0 && Math.Abs(tempValue - oldValue) <= threshold)
            {
                tempValue = oldValue;
            }

            return tempValue;
        }

        private static int FilterJitter(int value, int oldValue, ref int direction, int overlap)
        {
            var tempValue = value;
            // Returning to zero resets the tracked direction, so the next movement starts fresh.
            if (tempValue == 0)
            {
                direction = 0;
                return tempValue;
            }

            var diff = tempValue - oldValue;
            if (direction == 0 && diff != 0)
            {
                // Direction is stored as the sign of the change, +1 or -1.
                direction = diff / Math.Abs(diff);
                return tempValue;
            }

            // Continuing in the same direction, or no change, always passes through.
            if (diff * direction >= 0)
            {
                return tempValue;
            }

            // A small reversal is treated as jitter and held; e.g. overlap 50, old 300, new 270
            // stays 300 while the direction is +1.
            if (Math.Abs(diff) <= overlap)
            {
                tempValue = oldValue;
            }
            else
            {
                // A larger reversal is accepted and becomes the new direction.
                direction = diff / Math.Abs(diff);
            }

            return tempValue;
        }
    }

    /// <summary>
    /// Pairs a device with its last filtered state; the state is replaced on every poll.
    /// </summary>
    internal class WelviTorDevice
    {
        public WelviTorDevice(Joystick device, WelviTorState state)
        {
            JoystickDevice = device;
            JoystickState = state;
        }

        public Joystick JoystickDevice { get; set; }
        public WelviTorState JoystickState { get; set; }
    }
}
