// Stands in for the SharpDX DirectInput joystick API (packages SharpDX and SharpDX.DirectInput), which the
// joystick code (WelviTor) calls. No DirectInput package runs on Mono/Linux and SharpDX.DirectInput is not
// served, so this stand-in keeps only the members the product calls. Its devices are not real hardware:
// a run or a test attaches them with StubJoystickDevice.Attach and moves their axes and buttons by setting
// StubJoystickDevice.State (raw device units 0..65535, centre 32767, like an uncalibrated DirectInput axis).
using System;
using System.Collections.Generic;
using System.Linq;

namespace SharpDX
{
    /// <summary>Error raised by a DirectInput call (lost or unacquired device, property on an acquired device).</summary>
    public class SharpDXException : Exception
    {
        public SharpDXException(string message) : base(message) { }
    }
}

namespace SharpDX.DirectInput
{
    public enum DeviceClass { All = 0, Device = 1, Pointer = 2, Keyboard = 3, GameControl = 4 }

    [Flags]
    public enum DeviceEnumerationFlags { AllDevices = 0, AttachedOnly = 1 }

    public enum DeviceType { Device = 17, Mouse = 18, Keyboard = 19, Joystick = 20, Gamepad = 21, Driving = 22, Flight = 23, FirstPerson = 24 }

    [Flags]
    public enum CooperativeLevel { Exclusive = 1, NonExclusive = 2, Foreground = 4, Background = 8 }

    [Flags]
    public enum DeviceObjectTypeFlags { All = 0, RelativeAxis = 1, AbsoluteAxis = 2, Axis = 3, PushButton = 4, ToggleButton = 8, Button = 12 }

    public struct DeviceObjectId
    {
        public DeviceObjectId(DeviceObjectTypeFlags flags, int instanceNumber) { Flags = flags; InstanceNumber = instanceNumber; }
        public DeviceObjectTypeFlags Flags { get; }
        public int InstanceNumber { get; }
    }

    public class DeviceObjectInstance
    {
        public DeviceObjectId ObjectId { get; set; }
        public string Name { get; set; }
    }

    public class DeviceInstance
    {
        public Guid InstanceGuid { get; set; }
        public string InstanceName { get; set; }
        public string ProductName { get; set; }
        public DeviceType Type { get; set; }
    }

    public struct InputRange
    {
        public InputRange(int minimum, int maximum) { Minimum = minimum; Maximum = maximum; }
        public int Minimum { get; }
        public int Maximum { get; }
    }

    /// <summary>Properties of one device object; setting Range changes how GetCurrentState scales that axis.</summary>
    public class ObjectProperties
    {
        private readonly Joystick joystick;
        private readonly DeviceObjectId id;

        internal ObjectProperties(Joystick joystick, DeviceObjectId id) { this.joystick = joystick; this.id = id; }

        public InputRange Range
        {
            get { return joystick.GetRange(id); }
            set { joystick.SetRange(id, value); }
        }
    }

    /// <summary>
    /// Holds only the six main axes and the buttons, while the SharpDX state also carries sliders,
    /// point-of-view hats and velocity values.
    /// </summary>
    public class JoystickState
    {
        public int X { get; set; }
        public int Y { get; set; }
        public int Z { get; set; }
        public int RotationX { get; set; }
        public int RotationY { get; set; }
        public int RotationZ { get; set; }
        public bool[] Buttons { get; } = new bool[128];
    }

    /// <summary>
    /// A stand-in game controller. <see cref="State"/> holds raw axis values (0..65535, centre 32767) and
    /// buttons; a run or a test sets it. A detached device reports "input lost" on its next poll.
    /// </summary>
    public sealed class StubJoystickDevice
    {
        private static readonly List<StubJoystickDevice> attached = new List<StubJoystickDevice>();

        private StubJoystickDevice(string name, DeviceType type)
        {
            Instance = new DeviceInstance { InstanceGuid = Guid.NewGuid(), InstanceName = name, ProductName = name, Type = type };
            State = new JoystickState { X = 32767, Y = 32767, Z = 32767, RotationX = 32767, RotationY = 32767, RotationZ = 32767 };
        }

        public DeviceInstance Instance { get; }

        /// <summary>Current raw state; replace it or change its members at any time.</summary>
        public JoystickState State { get; set; }

        public static StubJoystickDevice Attach(string name, DeviceType type = DeviceType.Joystick)
        {
            var device = new StubJoystickDevice(name, type);
            lock (attached) attached.Add(device);
            return device;
        }

        public static void Detach(StubJoystickDevice device)
        {
            lock (attached) attached.Remove(device);
        }

        internal static StubJoystickDevice Find(Guid instanceGuid)
        {
            lock (attached) return attached.FirstOrDefault(d => d.Instance.InstanceGuid == instanceGuid);
        }

        internal static List<StubJoystickDevice> All()
        {
            lock (attached) return attached.ToList();
        }
    }

    public class DirectInput : IDisposable
    {
        /// <summary>Lists the attached stand-in devices of the class asked for.</summary>
        public IList<DeviceInstance> GetDevices(DeviceClass deviceClass, DeviceEnumerationFlags flags)
        {
            return StubJoystickDevice.All()
                .Where(d => deviceClass == DeviceClass.All || deviceClass == DeviceClass.GameControl && d.Instance.Type >= DeviceType.Joystick)
                .Select(d => d.Instance).ToList();
        }

        public void Dispose() { }
    }

    public class Joystick : IDisposable
    {
        private const int RawMax = 65535;
        private static readonly string[] AxisNames = { "X Axis", "Y Axis", "Z Axis", "X Rotation", "Y Rotation", "Z Rotation" };
        private readonly Guid instanceGuid;
        private readonly InputRange[] ranges = Enumerable.Repeat(new InputRange(0, RawMax), AxisNames.Length).ToArray();
        private bool acquired;
        private bool disposed;

        public Joystick(DirectInput directInput, Guid instanceGuid)
        {
            var device = StubJoystickDevice.Find(instanceGuid);
            if (device == null)
                throw new SharpDXException("Device not registered");
            this.instanceGuid = instanceGuid;
            Information = device.Instance;
        }

        public DeviceInstance Information { get; }

        public void SetCooperativeLevel(IntPtr windowHandle, CooperativeLevel level)
        {
            // The window handle is ignored, and only Exclusive together with NonExclusive is
            // rejected, whereas DirectInput also fails when neither of those or neither Foreground
            // nor Background is given.
            if ((level & CooperativeLevel.Exclusive) != 0 && (level & CooperativeLevel.NonExclusive) != 0)
                throw new SharpDXException("Invalid cooperative level");
        }

        /// <summary>Six absolute axes followed by the push buttons.</summary>
        public IList<DeviceObjectInstance> GetObjects()
        {
            // Every device reports the same six axes and twelve buttons here, whatever its type,
            // where DirectInput lists the objects the hardware actually has.
            var objects = AxisNames.Select((name, i) => new DeviceObjectInstance
            {
                ObjectId = new DeviceObjectId(DeviceObjectTypeFlags.AbsoluteAxis, i), Name = name
            }).ToList();
            for (var i = 0; i < 12; i++)
                objects.Add(new DeviceObjectInstance { ObjectId = new DeviceObjectId(DeviceObjectTypeFlags.PushButton, i), Name = "Button " + i });
            return objects;
        }

        public ObjectProperties GetObjectPropertiesById(DeviceObjectId objectId)
        {
            return new ObjectProperties(this, objectId);
        }

        internal InputRange GetRange(DeviceObjectId id)
        {
            CheckAxis(id);
            return ranges[id.InstanceNumber];
        }

        internal void SetRange(DeviceObjectId id, InputRange range)
        {
            CheckAxis(id);
            if (acquired)
                throw new SharpDXException("Property cannot be set while the device is acquired");
            ranges[id.InstanceNumber] = range;
        }

        public void Acquire()
        {
            if (disposed) throw new ObjectDisposedException(nameof(Joystick));
            if (StubJoystickDevice.Find(instanceGuid) == null)
                throw new SharpDXException("Input lost");
            acquired = true;
        }

        public void Poll()
        {
            Device();
        }

        /// <summary>The device's current state, its axes scaled to the ranges set.</summary>
        public JoystickState GetCurrentState()
        {
            var raw = Device().State;
            var state = new JoystickState
            {
                X = Scale(raw.X, 0), Y = Scale(raw.Y, 1), Z = Scale(raw.Z, 2),
                RotationX = Scale(raw.RotationX, 3), RotationY = Scale(raw.RotationY, 4), RotationZ = Scale(raw.RotationZ, 5)
            };
            Array.Copy(raw.Buttons, state.Buttons, Math.Min(raw.Buttons.Length, state.Buttons.Length));
            return state;
        }

        public void Dispose()
        {
            acquired = false;
            disposed = true;
        }

        private StubJoystickDevice Device()
        {
            if (!acquired)
                throw new SharpDXException("Device not acquired");
            var device = StubJoystickDevice.Find(instanceGuid);
            if (device == null)
                throw new SharpDXException("Input lost");
            return device;
        }

        private int Scale(int raw, int axis)
        {
            var range = ranges[axis];
            raw = Math.Max(0, Math.Min(RawMax, raw));
            return range.Minimum + (int)(((long)raw * (range.Maximum - range.Minimum) + RawMax / 2) / RawMax);
        }

        private static void CheckAxis(DeviceObjectId id)
        {
            if ((id.Flags & DeviceObjectTypeFlags.Axis) == 0 || id.InstanceNumber < 0 || id.InstanceNumber >= AxisNames.Length)
                throw new SharpDXException("Object has no range");
        }
    }
}
