/*
 * Enumerates attached game controllers through DirectInput, polls them on a background worker and
 * turns their raw readings into filtered move, zoom, button and error events. JoystickStart finds
 * and acquires the devices, then runs JoystickPollThread, which polls each listed device under the
 * list lock and hands it to ProcessJoystickState through ReportProgress. ProcessJoystickState runs
 * FilterInput against the device's stored state, stores the result back on the device and raises
 * events from the new flags. A failed poll sends a report with no device, which raises
 * JoystickError and re-enumerates all devices against the saved window. JoystickStop unhooks the
 * handlers, disposes the devices and requests cancellation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using Telvonex.LoggerRegistryConfig;
using Client.Application.Hotkeys.Private.Data;
using SharpDX;
using SharpDX.DirectInput;

namespace Client.Application.Hotkeys
{
    /// <summary>
    /// Joystick handling based on SharpDX lib.
    /// </summary>
    public static class WelviTor
    {
        /// <summary>
        /// Telvonex ranges are set to [MinValue, MaxValue] on every device in JoystickSearch, so all
        /// filter constants below are in these units.
        /// </summary>
        private const int MaxValue = 1000;
        private const int MinValue = -1000;
        /// <summary>
        /// Milliseconds the poll loop sleeps after each pass over the device list.
        /// </summary>
        private const int JoystickStatusCheckInterval = 30;
        /// <summary>
        /// Matched as an ordinal prefix of the device instance name in ProcessJoystickState to pick
        /// the smaller filter constants.
        /// </summary>
        private const string WelviTorName = "TELVONEX";
        /// <summary>
        /// Telvonex-branded sticks get a smaller dead zone, threshold and overlap than other game
        /// controllers; FilterInput chooses the set by device name prefix.
        /// </summary>
        private const int TelvonexDeadZone = 50;
        private const int TelvonexThreshold = 5;
        private const int TelvonexOverlap = 10;
        /// <summary>
        /// For other controllers a reading within 250 of 1000 units is forced to zero, and larger
        /// readings are shifted toward zero by 250.
        /// </summary>
        private const int PublicDeadZone = 250;
        private const int PublicThreshold = 10;
        private const int PublicOverlap = 50;
        /// <summary>
        /// Saved by JoystickStart and reused by ProcessJoystickState to re-enumerate devices after
        /// a disconnect; a null argument to JoystickStart leaves any earlier window in place.
        /// </summary>
        private static Window mainWindow;
        /// <summary>
        /// Touched by both the calling thread and the poll worker; the search, poll, removal and
        /// dispose paths take JoystickDevicesLock around it.
        /// </summary>
        private static readonly IList<WelviTorDevice> JoystickDevices = new List<WelviTorDevice>();
        private static readonly object JoystickDevicesLock = new object();
        /// <summary>
        /// Non-null from JoystickStart until the poll loop exits after cancellation and clears it,
        /// so a new start is ignored until then.
        /// </summary>
        private static BackgroundWorker joystickPollWorker;
        /// <summary>
        /// One direction slot per telvonex, shared by all devices, so with two joysticks attached each
        /// one's jitter direction overwrites the other's.
        /// </summary>
        private static readonly Int32[] Directions = new Int32[Enum.GetNames(typeof(TelvonexIndex)).Length];

        /// <summary>
        /// Names the axis slots of Directions; its member count sizes that array.
        /// </summary>
        private enum TelvonexIndex
        {
            TelvonexX = 0,
            TelvonexY = 1,
            TelvonexZ = 2
        }

        /// <summary>
        /// Raised when the filtered X or Y value, or the Z value, differs from the device's
        /// previous state.
        /// </summary>
        public static event EventHandler<JoystickEventArgs> JoystickMove;
        public static event EventHandler<JoystickEventArgs> JoystickButtonDown;
        public static event EventHandler<JoystickEventArgs> JoystickButtonUp;
        /// <summary>
        /// Raised with empty arguments both when reading a device fails and when a poll fails.
        /// </summary>
        public static event EventHandler JoystickError;
        
        /// <summary>
        /// Repeat calls are ignored while a worker exists. Devices are searched synchronously
        /// before the worker starts, so the first pass already sees them. BackgroundWorker raises
        /// ProgressChanged through the synchronization context captured by RunWorkerAsync, so
        /// ProcessJoystickState and the events run on the calling thread when it has one.
        /// </summary>
        public static void JoystickStart(Window parentWindow)
        {
            Log.Info("JoystickStart");
            if (joystickPollWorker != null)
            {
                // There is already a started worker.
                return;
            }

            if (parentWindow != null)
            {
                mainWindow = parentWindow;
            }
            // The parameter is passed rather than mainWindow, so a null argument logs an error and
            // adds no devices even when an earlier window was saved.
            InitiateJoystick(parentWindow);
            joystickPollWorker = new BackgroundWorker();
            joystickPollWorker.DoWork += JoystickPollThread;
            joystickPollWorker.ProgressChanged += ProcessJoystickState;
            joystickPollWorker.WorkerReportsProgress = true;
            joystickPollWorker.WorkerSupportsCancellation = true;
            if (!joystickPollWorker.IsBusy)
            {
                Log.Info("Background worker started");
                joystickPollWorker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Returns at once when no worker exists; otherwise the loop only stops after it next
        /// checks for cancellation.
        /// </summary>
        public static void JoystickStop()
        {
            Log.Info("JoystickStop");
            if (joystickPollWorker == null)
            {
                // There is no worker running.
                return;
            }

            // Unhooking ProgressChanged before the list is cleared keeps later reports from
            // raising events or starting a re-search.
            joystickPollWorker.DoWork -= JoystickPollThread;
            joystickPollWorker.ProgressChanged -= ProcessJoystickState;

            try
            {
                // Disposes and clears the device list under the list lock; the worker exits only
                // on its next cancellation check.
                Dispose();
            }
            catch (System.IO.FileNotFoundException exception)
            {
                Log.Error("File not found {0}", exception);
            }
            Log.Info("Background worker stopped");
            // Only requests cancellation; the null-conditional covers the loop having already
            // cleared the field.
            joystickPollWorker?.CancelAsync();
        }

        /// <summary>
        /// Checks for a listed device whose DirectInput type is Joystick; other game controller
        /// types found by JoystickSearch do not count.
        /// </summary>
        public static bool IsDeviceAttached()
        {
            return GetDevice(DeviceType.Joystick) != null;
        }
        
        /// <summary>
        /// Wraps JoystickSearch so that a FileNotFoundException from it is logged instead of
        /// reaching JoystickStart or ProcessJoystickState.
        /// </summary>
        private static void InitiateJoystick(Window parentWindow)
        {
            Log.Info("InitiateJoystick");
            try
            {
                // Check for existing joysticks.
                JoystickSearch(parentWindow);
            }
            catch (System.IO.FileNotFoundException exception)
            {
                Log.Error("File not found {0}", exception);
            }
        }

        /// <summary>
        /// Rebuilds the device list from scratch. It disposes the current devices, enumerates
        /// attached game controllers, and for each one sets cooperation with the window, forces
        /// every axis range to [-1000, 1000], acquires it and adds it with a fresh state. A null
        /// window returns before anything is disposed, so the list is left as it was; finding no
        /// devices leaves it empty.
        /// </summary>
        private static void JoystickSearch(Window parentWindow)
        {
            Log.Info("JoystickSearch");
            if (parentWindow == null)
            {
                Log.Error("Parent window is null");
                return;
            }

            // Reinitialize joystick device searching.
            Dispose();

            // Initialize DirectInput.
            var directInput = new DirectInput();

            // Find a Joystick Guid.
            ICollection<DeviceInstance> directInputDevices = directInput.GetDevices(DeviceClass.GameControl, DeviceEnumerationFlags.AttachedOnly);
            
            // If at least one device is found.
            if (directInputDevices.Count <= 0)
                return;
            Log.Info("Devices found");
            // DirectInput needs a native window handle to set the cooperative level; background
            // non-exclusive access keeps input flowing while the window is unfocused and lets
            // other applications use the device too.
            var handle = new WindowInteropHelper(parentWindow).Handle;
            foreach (var directInputDevice in directInputDevices)
            {
                Log.Info("Joystick {0} found", directInputDevice.InstanceName.TrimEnd('\0'));
                var joystick = new Joystick(directInput, directInputDevice.InstanceGuid);
                joystick.SetCooperativeLevel(handle, CooperativeLevel.Background | CooperativeLevel.NonExclusive);
                // Set range of telvonex
                foreach (var deviceObject in joystick.GetObjects())
                {
                    // Only axis objects get the range; buttons and other objects are left as they
                    // are.
                    if (HasPropertyOf(deviceObject, DeviceObjectTypeFlags.Axis))
                        joystick.GetObjectPropertiesById(deviceObject.ObjectId).Range = new InputRange(MinValue, MaxValue);
                }
                // Acquire the joystick
                joystick.Acquire();
                // A fresh state starts at zero with no buttons held, so a button already held at
                // acquisition reports a down edge on the first reading.
                var joystickDevice = new WelviTorDevice(joystick, new WelviTorState());
                lock (JoystickDevicesLock)
                {
                    JoystickDevices.Add(joystickDevice);
                }
            }
        }

        /// <summary>
        /// True when the object's type flags share any bit with flags, so a combined mask matches
        /// if any one of its flags is set.
        /// </summary>
        private static bool HasPropertyOf(DeviceObjectInstance deviceObject, DeviceObjectTypeFlags flags)
        {
            return (deviceObject.ObjectId.Flags & flags) != 0;
        }
        
        /// <summary>
        /// Runs on the worker thread. Each pass polls every listed device under the lock and
        /// reports it as progress. A device whose poll throws is queued for removal, and a report
        /// with no device is sent, which ProcessJoystickState treats as a disconnect. Removal is a
        /// separate locked step after the sleep, because the list cannot change while it is being
        /// enumerated.
        /// </summary>
        private static void JoystickPollThread(object sender, DoWorkEventArgs eventArgs)
        {
            // Collects the devices that failed in the current pass; reused and cleared at the
            // start of each pass.
            IList<WelviTorDevice> joystickDevicesToRemove = new List<WelviTorDevice>();
            while (true)
            {
                joystickDevicesToRemove.Clear();
                lock (JoystickDevicesLock)
                foreach (var joystickDevice in JoystickDevices)
                {

                    try
                    {
                        joystickDevice.JoystickDevice.Poll();
                        // The device object itself is the user state, so its current state is read
                        // later by the handler, not here at poll time.
                        joystickPollWorker.ReportProgress(0, joystickDevice);
                    }
                    catch (SharpDXException sharpException)
                    {
                        joystickDevicesToRemove.Add(joystickDevice);
                        Log.Info("Joystick poll failed {0}", sharpException);
                        // A report without a device is the disconnect signal for
                        // ProcessJoystickState.
                        joystickPollWorker.ReportProgress(0);
                    }
                    catch (NullReferenceException exception)
                    {
                        joystickDevicesToRemove.Add(joystickDevice);
                        Log.Info("Joystick error {0}", exception);
                        joystickPollWorker.ReportProgress(0);
                    }
                }
                // It is not suitable to do infinite loop due to removing joysticks. Therefore the loop needs break condition checking.
                Thread.Sleep(JoystickStatusCheckInterval);
                // Cancellation is checked only here, after a full pass and its sleep; on exit,
                // devices queued in this pass are not removed.
                if (joystickPollWorker.CancellationPending)
                {
                    eventArgs.Cancel = true;
                    break;
                }

                // If a re-search has already cleared the list and disposed its devices, Remove
                // returns false and the device is not disposed a second time.
                lock (JoystickDevicesLock)
                {
                    foreach (var joystickDevice in joystickDevicesToRemove)
                    {
                        if (JoystickDevices.Remove(joystickDevice))
                            joystickDevice.JoystickDevice.Dispose();
                    }
                }
            }
            // Clearing the field here is what lets a later JoystickStart create a new worker.
            joystickPollWorker = null;
        }
        
        /// <summary>
        /// Disposes every listed device and empties the list under the lock; used by JoystickStop
        /// and at the start of each search.
        /// </summary>
        private static void Dispose()
        {
            Log.Info("Dispose");
            lock (JoystickDevicesLock)
            {
                foreach (var joystickDevice in JoystickDevices)
                {
                    joystickDevice.JoystickDevice.Dispose();
                }
                JoystickDevices.Clear();
            }
        }

        /// <summary>
        /// With a device, it reads that device's current state, filters it against the stored state
        /// and raises events from the new flags. With no device, it treats the report as a
        /// disconnect.
        /// </summary>
        private static void ProcessJoystickState(object sender, ProgressChangedEventArgs eventArgs)
        {
            if (eventArgs.UserState != null)
            {
                var joystickDevice = (WelviTorDevice) eventArgs.UserState;
                // Get data from joystick.
                try
                {
                    // The ordinal, case-sensitive prefix test on the DirectInput instance name
                    // chooses the Telvonex filter constants.
                    var isWelviTor = joystickDevice.JoystickDevice.Information.InstanceName.StartsWith(WelviTorName, StringComparison.Ordinal);
                    // The stored state is replaced only when both reads succeed; on an exception
                    // the previous state is kept and its flags are checked below as they were.
                    joystickDevice.JoystickState = FilterInput(joystickDevice.JoystickState, joystickDevice.JoystickDevice.GetCurrentState(), isWelviTor);
                }
                catch (SharpDXException exception)
                {
                    Log.Info("Joystick error {0}", exception);
                    SendJoystickErrorEvent(sender);
                }
                catch (NullReferenceException exception)
                {
                    Log.Info("Joystick error {0}", exception);
                    SendJoystickErrorEvent(sender);
                }

                // Move and zoom share one event; handlers tell them apart through IsMoveDetected
                // and IsZoomDetected.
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
                // Joystick was disconnected.
                SendJoystickErrorEvent(sender);
                // Re-enumerating replaces every device, including ones still working, and each
                // starts again from a fresh zero state.
                InitiateJoystick(mainWindow);
            }
        }

        /// <summary>
        /// The arguments hold the same state object stored on the device, not a copy.
        /// </summary>
        private static void SendJoystickMoveEvent(object sender, WelviTorState welviTorState)
        {
            if (JoystickMove != null)
            {
                JoystickMove(sender, new JoystickEventArgs(welviTorState));
            }
        }

        private static void SendJoystickButtonDownEvent(object sender, WelviTorState welviTorState)
        {
            if (JoystickButtonDown != null)
            {
                JoystickButtonDown(sender, new JoystickEventArgs(welviTorState));
            }
        }

        private static void SendJoystickButtonUpEvent(object sender, WelviTorState welviTorState)
        {
            if (JoystickButtonUp != null)
            {
                JoystickButtonUp(sender, new JoystickEventArgs(welviTorState));
            }
        }

        /// <summary>
        /// Sent for both read failures and disconnects; the empty arguments do not say which.
        /// </summary>
        private static void SendJoystickErrorEvent(object sender)
        {
            if (JoystickError != null)
            {
                JoystickError(sender, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Returns null when no listed device has the requested type.
        /// </summary>
        private static WelviTorDevice GetDevice(DeviceType deviceType)
        {
            return JoystickDevices.FirstOrDefault(joystickDevice =>
                joystickDevice.JoystickDevice.Information.Type == deviceType);
        }

        /// <summary>
        /// Builds a new state from a raw reading in three steps per axis: dead zone, then a change
        /// threshold against the previous filtered value, then jitter against that value and the
        /// remembered direction. Move is flagged when X or Y differs from the previous state and
        /// zoom when Z differs. Button down and up flags are set only where the raw button differs
        /// from the previous held state.
        /// </summary>
        private static WelviTorState FilterInput(WelviTorState joystickState, JoystickState deviceState,
            bool isWelviTor)
        {
            int deadZone = PublicDeadZone;
            int threshold = PublicThreshold;
            int overlap = PublicOverlap;

            if (isWelviTor)
            {
                deadZone = TelvonexDeadZone;
                threshold = TelvonexThreshold;
                overlap = TelvonexOverlap;
            }

            // A new object starts with every detection and edge flag cleared, so the flags
            // describe only this reading.
            var customJoystickState = new WelviTorState
            {
                X = deviceState.X,
                Y = deviceState.Y,
                Z = deviceState.Z
            };


            // Some controllers report zoom on the Z rotation telvonex; whichever of Z and RotationZ
            // has the larger magnitude is used.
            if (Math.Abs(deviceState.Z) < Math.Abs(deviceState.RotationZ))
            {
                // For example Z = 100 and RotationZ = -600 gives Z = -600; on equal magnitudes Z
                // is kept.
                customJoystickState.Z = deviceState.RotationZ;
            }

            // With the public dead zone of 250, 200 becomes 0, 600 becomes 350 and -600 becomes
            // -350, so the output spans [-750, 750].
            customJoystickState.X = FilterDeadZone(customJoystickState.X, deadZone);
            customJoystickState.Y = FilterDeadZone(customJoystickState.Y, deadZone);
            customJoystickState.Z = FilterDeadZone(customJoystickState.Z, deadZone);

            // With threshold 10, previous 350 and new 358 keep 350; a new value of 0 is never
            // held, so a return to rest always gets through.
            customJoystickState.X = FilterThreshold(customJoystickState.X, joystickState.X, threshold);
            customJoystickState.Y = FilterThreshold(customJoystickState.Y, joystickState.Y, threshold);
            customJoystickState.Z = FilterThreshold(customJoystickState.Z, joystickState.Z, threshold);

            // Each direction is updated in place through ref and kept for the next reading.
            customJoystickState.X = FilterJitter(customJoystickState.X, joystickState.X, ref Directions[0], overlap);
            customJoystickState.Y = FilterJitter(customJoystickState.Y, joystickState.Y, ref Directions[1], overlap);
            customJoystickState.Z = FilterJitter(customJoystickState.Z, joystickState.Z, ref Directions[2], overlap);

            // These compare against the previous filtered values, so a value held back by the
            // threshold or jitter filter counts as no movement.
            if (customJoystickState.X != joystickState.X || customJoystickState.Y != joystickState.Y)
            {
                customJoystickState.IsMoveDetected = true;
            }

            if (customJoystickState.Z != joystickState.Z)
            {
                customJoystickState.IsZoomDetected = true;
            }

            var deviceButtons = deviceState.Buttons;
            var inputButtons = joystickState.GetButtons();
            // Walks the 12 slots of the state's button array; raw buttons beyond that are ignored.
            for (var i = 0; i < customJoystickState.GetButtons().Length; i++)
            {
                if (deviceButtons[i])
                {
                    customJoystickState.SetButton(i, true);
                    // A down edge is set only when the button was released in the previous state;
                    // holding it sets no further down flags.
                    if (!inputButtons[i])
                        customJoystickState.SetButtonDown(i);
                }
                else
                {
                    customJoystickState.SetButton(i, false);
                    // An up edge is set only when the button was held in the previous state.
                    if (inputButtons[i])
                        customJoystickState.SetButtonUp(i);
                }
            }

            return customJoystickState;
        }

        /// <summary>
        /// Zeroes values within the dead zone and shifts the rest toward zero by its width, so
        /// output rises from 0 just past the edge: with 50, 51 becomes 1 and -51 becomes -1.
        /// </summary>
        private static int FilterDeadZone(int value, int deadZone)
        {
            var newValue = value;
            if (Math.Abs(newValue) <= deadZone)
            {
                newValue = 0;
            }
            else if (newValue < -deadZone)
            {
                newValue += deadZone;
            }
            else
            {
                newValue -= deadZone;
            }

            return newValue;
        }

        /// <summary>
        /// Returns oldValue when a nonzero value is within threshold of it; with threshold 5 and
        /// old 100, a new 104 stays 100 and a new 106 passes.
        /// </summary>
        private static int FilterThreshold(int value, int oldValue, int threshold)
        {
            var newValue = value;
            if (value != 0 && Math.Abs(newValue - oldValue) <= threshold)
            {
                newValue = oldValue;
            }

            return newValue;
        }

        /// <summary>
        /// Remembers the last direction of movement per telvonex. A reversal of overlap or less is
        /// ignored; a larger one flips direction. Example with overlap 50: moving up to 400 then
        /// 370 stays 400, then 320 is accepted and direction becomes -1. A value of 0 resets
        /// direction.
        /// </summary>
        private static int FilterJitter(int value, int oldValue, ref int direction, int overlap)
        {
            var newValue = value;

            if (newValue == 0)
            {
                direction = 0;
                return newValue;
            }

            // oldValue is the previous filtered output, so after a hold the next reading is
            // compared with the held value, not with the rejected one.
            var diff = newValue - oldValue;

            // The first nonzero change after a reset only records its sign: a diff of 30 sets
            // direction 1 and a diff of -30 sets -1.
            if (direction == 0 && diff != 0)
            {
                direction = diff / (Math.Abs(diff));
                return newValue;
            }

            // A change in the remembered direction, or no change at all, passes through.
            if (diff * direction >= 0)
            {
                return newValue;
            }

            if (Math.Abs(diff) <= overlap)
            {
                newValue = oldValue;
            }
            else
            {
                direction = diff / (Math.Abs(diff));
            }

            return newValue;
        }
    }
}
