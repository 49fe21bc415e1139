// Stands in for the native dewarping renderer (assembly "Transformer": class Transform and its delegates)
// that the dewarp view item drives. Plain, cheap work: it keeps the last frame handed to it (YV12 planes in
// the order Y, V, U, or RGB32 in plane 0), maps it through a lookup table built from the mount type, view
// type (Normal with optional overview, Quad, Panorama) and view position (pan/tilt/zoom, 180-degree
// equidistant fisheye), and draws the result with System.Drawing into the window whose handle InitAMV got,
// at the output frame rate while started. Keys, mouse and joystick move the view; GetCurrentImage returns
// the last output as a bottom-up 24-bit DIB. A custom transform (corridor cameras) is drawn as a straight
// stretch turned by the horizon calibration (roll, pitch); the table bytes are kept but not interpreted.
// Errors are COMExceptions with E_FAIL, as the callers expect.
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace Transformer
{
    /// <summary>Raised per live sample with how far (100 ns ticks) the sample is ahead of the stream clock.</summary>
    public delegate void OnStreamInfoDelegate(long renderMargin);

    /// <summary>Raised before the renderer restarts its stream clock (a sample came too late).</summary>
    public delegate void OnBeginStreamResetDelegate();

    /// <summary>Raised after the stream clock restarted.</summary>
    public delegate void OnEndStreamResetDelegate();

    public class Transform : IDisposable
    {
        private const int E_FAIL = unchecked((int)0x80004005);
        private const long LateResetTicks = 20000000; // a live sample 2 s behind the stream clock resets it
        private const int Black = unchecked((int)0xFF000000);

        private enum Mount { Ceiling, Wall, Desk }
        private enum View { Normal, Quad, Panorama }

        private readonly bool customTransform;
        private readonly object sync = new object();
        private readonly object frameLock = new object();
        private readonly Stopwatch clock = Stopwatch.StartNew();

        // Format and output
        private int inWidth, inHeight, outWidth, outHeight;
        private bool formatYV12 = true, compatibilityMode, started;
        private Control target;
        private System.Threading.Timer renderTimer;
        private double outputFramerate = 30;
        private int presentPending;
        private Bitmap lastOutput;

        // View
        private Mount mount = Mount.Ceiling;
        private View view = View.Normal;
        private bool overview, calibration;
        private double pan, tilt = -45, zoom = 1, roll, pitch;
        private double joyX, joyY, joyZ, lastJoystickSeconds;
        private int sensitivity = 50;
        private Rectangle exclude;
        private Point mouseDownAt, lastMouse;
        private bool dragging;
        private double dragPan, dragTilt;
        private byte[] pendingTable, transformTable;
        private string cameraModel;
        private int[] map;
        private bool mapDirty = true, frameDirty;

        // Last sample
        private byte[] plane0, plane1, plane2;
        private int sampleWidth, sampleHeight, stride0, stride1;
        private bool sampleYV12;
        private long streamZeroTicks;
        private bool rebase = true;

        // Frame rate measure
        private int rendersInWindow;
        private double windowStart, measuredFramerate;

        public Transform(bool customTransform)
        {
            this.customTransform = customTransform;
        }

        public event OnStreamInfoDelegate OnStreamInfoHandler;
        public event OnBeginStreamResetDelegate OnBeginStreamResetHandler;
        public event OnEndStreamResetDelegate OnEndStreamResetHandler;

        #region Set-up
        public void SetCameraModel(string model) { cameraModel = model; }

        /// <summary>Keeps a copy of the table for the next InitTransform and frees the memory handed over.</summary>
        public void SetTransformData(IntPtr data, int size)
        {
            lock (sync)
            {
                if (data == IntPtr.Zero || size <= 0) { pendingTable = null; return; }
                pendingTable = new byte[size];
                Marshal.Copy(data, pendingTable, 0, size);
                Marshal.FreeHGlobal(data);
            }
        }

        public void InitTransform(int inputWidth, int inputHeight, int outputWidth, int outputHeight, string cameraMount,
            string cameraView, bool overviewMode, string position, out bool hardwareAcceleration, double calibrationRoll, double calibrationPitch)
        {
            lock (sync)
            {
                inWidth = inputWidth; inHeight = inputHeight; outWidth = outputWidth; outHeight = outputHeight;
                mount = ParseMount(cameraMount); view = ParseView(cameraView); overview = overviewMode;
                roll = calibrationRoll; pitch = calibrationPitch;
                transformTable = pendingTable;
                SetDefaultPosition();
                ApplyPosition(position);
                mapDirty = frameDirty = true;
            }
            hardwareAcceleration = false; // drawn in software
        }

        /// <summary>Reads the media type block (GUIDs, then a VIDEOINFOHEADER2) and binds the renderer to the window.</summary>
        public void InitAMV(IntPtr window, IntPtr mediaType, int length, bool compatibility)
        {
            if (mediaType == IntPtr.Zero || length < 82 + 112)
                throw new COMException("Media type block too short", E_FAIL);
            var block = new byte[length];
            Marshal.Copy(mediaType, block, 0, length);
            using (var reader = new BinaryReader(new MemoryStream(block)))
            {
                reader.ReadBytes(16 + 2);
                var major = new Guid(reader.ReadBytes(16));
                var subtype = new Guid(reader.ReadBytes(16));
                reader.ReadBytes(12); // fixed size flag, compression flag, sample size
                var format = new Guid(reader.ReadBytes(16));
                var formatSize = reader.ReadInt32();
                if (major != DirectShowLib.MediaType.Video || format != DirectShowLib.FormatType.VideoInfo2 || formatSize < 112 || 82 + formatSize > length)
                    throw new COMException("Unsupported media type", E_FAIL);
                if (subtype != DirectShowLib.MediaSubType.YV12 && subtype != DirectShowLib.MediaSubType.RGB32)
                    throw new COMException("Unsupported video subtype", E_FAIL);
                reader.ReadBytes(72 + 4); // VIDEOINFOHEADER2 up to the BITMAPINFOHEADER, then biSize
                lock (sync)
                {
                    inWidth = reader.ReadInt32();
                    inHeight = Math.Abs(reader.ReadInt32());
                    formatYV12 = subtype == DirectShowLib.MediaSubType.YV12;
                    compatibilityMode = compatibility;
                    target = Control.FromHandle(window);
                    mapDirty = true;
                }
            }
        }

        public void SetVideoPosition(int width, int height)
        {
            lock (sync) { outWidth = width; outHeight = height; mapDirty = frameDirty = true; }
        }

        public void SetOutputFramerate(double framerate)
        {
            lock (sync)
            {
                outputFramerate = framerate > 0 ? framerate : 30;
                renderTimer?.Change(0, (int)(1000 / outputFramerate));
            }
        }

        public double GetOutputFramerate() { return measuredFramerate; }

        public void SetExcludeRect(int left, int top, int right, int bottom)
        {
            lock (sync) { exclude = Rectangle.FromLTRB(left, top, right, bottom); mapDirty = frameDirty = true; }
        }
        #endregion

        #region Start and stop
        public void StartAMV()
        {
            lock (sync)
            {
                if (inWidth <= 0 || inHeight <= 0)
                    throw new COMException("Renderer not initialised", E_FAIL);
                streamZeroTicks = clock.Elapsed.Ticks;
                rebase = false;
                if (started) return;
                started = true;
                if (target != null) target.Paint += OnTargetPaint;
                renderTimer = new System.Threading.Timer(OnRenderTimer, null, 0, (int)(1000 / outputFramerate));
            }
        }

        public void StopAMV()
        {
            lock (sync)
            {
                if (!started)
                    throw new COMException("No video", E_FAIL);
                started = false;
                renderTimer?.Dispose();
                renderTimer = null;
                if (target != null) target.Paint -= OnTargetPaint;
            }
        }

        public void ResetTimestamps()
        {
            lock (sync) rebase = true;
        }

        public void Dispose()
        {
            lock (sync)
            {
                if (started) StopAMV();
            }
        }
        #endregion

        #region Samples
        public void RenderVideoSample(IntPtr p0, int w0, int h0, int s0, IntPtr p1, int w1, int h1, int s1, IntPtr p2, int w2, int h2, int s2,
            long start, long end, bool isYV12, bool newSegment)
        {
            TakeSample(p0, w0, h0, s0, p1, w1, h1, s1, p2, w2, h2, s2, isYV12);
            lock (sync)
            {
                if (rebase || newSegment) { streamZeroTicks = clock.Elapsed.Ticks - start; rebase = false; }
            }
        }

        public void RenderVideoSampleLive(IntPtr p0, int w0, int h0, int s0, IntPtr p1, int w1, int h1, int s1, IntPtr p2, int w2, int h2, int s2,
            bool isYV12, long start, long end)
        {
            TakeSample(p0, w0, h0, s0, p1, w1, h1, s1, p2, w2, h2, s2, isYV12);
            long margin;
            lock (sync)
            {
                if (rebase) { streamZeroTicks = clock.Elapsed.Ticks - start; rebase = false; }
                margin = start - (clock.Elapsed.Ticks - streamZeroTicks);
            }
            if (margin < -LateResetTicks)
            {
                OnBeginStreamResetHandler?.Invoke();
                lock (sync) { streamZeroTicks = clock.Elapsed.Ticks - start; rebase = false; }
                margin = 0;
                OnEndStreamResetHandler?.Invoke();
            }
            OnStreamInfoHandler?.Invoke(margin);
        }

        private void TakeSample(IntPtr p0, int w0, int h0, int s0, IntPtr p1, int w1, int h1, int s1, IntPtr p2, int w2, int h2, int s2, bool isYV12)
        {
            if (!started)
                throw new COMException("Renderer not started", E_FAIL);
            if (p0 == IntPtr.Zero || w0 <= 0 || h0 <= 0 || (isYV12 && (p1 == IntPtr.Zero || p2 == IntPtr.Zero)))
                throw new COMException("Empty sample", E_FAIL);
            var y = CopyPlane(p0, isYV12 ? w0 : w0 * 4, h0, s0);
            byte[] v = isYV12 ? CopyPlane(p1, w1, h1, s1) : null, u = isYV12 ? CopyPlane(p2, w2, h2, s2) : null;
            lock (sync)
            {
                if (w0 != sampleWidth || h0 != sampleHeight) mapDirty = true;
                plane0 = y; plane1 = v; plane2 = u;
                sampleWidth = w0; sampleHeight = h0; stride0 = isYV12 ? w0 : w0 * 4; stride1 = w1; sampleYV12 = isYV12;
                frameDirty = true;
            }
        }

        private static byte[] CopyPlane(IntPtr plane, int rowBytes, int rows, int stride)
        {
            var bytes = new byte[rowBytes * rows];
            for (var row = 0; row < rows; row++)
                Marshal.Copy(plane + row * stride, bytes, row * rowBytes, rowBytes);
            return bytes;
        }
        #endregion

        #region View control
        public void SetCameraMount(string cameraMount)
        {
            lock (sync) { mount = ParseMount(cameraMount); SetDefaultPosition(); mapDirty = frameDirty = true; }
        }

        public void SetViewMode(string cameraView)
        {
            lock (sync) { view = ParseView(cameraView); mapDirty = frameDirty = true; }
        }

        public void SetOverviewMode(bool on)
        {
            lock (sync) { overview = on; mapDirty = frameDirty = true; }
        }

        /// <summary>Position as "pan;tilt;zoom" (degrees, degrees, factor), invariant culture.</summary>
        public string GetPosition()
        {
            lock (sync) return string.Format(CultureInfo.InvariantCulture, "{0:0.##};{1:0.##};{2:0.##}", pan, tilt, zoom);
        }

        public void SetDewarpPosition(string position)
        {
            lock (sync) { ApplyPosition(position); mapDirty = frameDirty = true; }
        }

        public void IsCalibrationMode(bool on) { lock (sync) calibration = on; }

        public void ResetHorizonCalibration()
        {
            lock (sync) { roll = 0; pitch = 0; mapDirty = frameDirty = true; }
        }

        public void GetPitchRoll(ref ValueType pitchValue, ref ValueType rollValue)
        {
            lock (sync) { pitchValue = pitch; rollValue = roll; }
        }

        public void SetKeyDown(int key)
        {
            lock (sync)
            {
                var k = (Keys)key;
                if (calibration)
                {
                    if (k == Keys.W) pitch += 0.5;
                    else if (k == Keys.S) pitch -= 0.5;
                    else if (k == Keys.A) roll -= 0.5;
                    else if (k == Keys.D) roll += 0.5;
                }
                else
                {
                    var step = 5 / zoom;
                    if (k == Keys.Left || k == Keys.A) pan -= step;
                    else if (k == Keys.Right || k == Keys.D) pan += step;
                    else if (k == Keys.Up || k == Keys.W) tilt += step;
                    else if (k == Keys.Down || k == Keys.S) tilt -= step;
                    else if (k == Keys.Add) zoom *= 1.25;
                    else if (k == Keys.Subtract) zoom /= 1.25;
                }
                Clamp();
                mapDirty = frameDirty = true;
            }
        }

        public void SetMouseDown(int delta, int x, int y, int flags)
        {
            lock (sync) { dragging = true; mouseDownAt = lastMouse = new Point(x, y); dragPan = pan; dragTilt = tilt; }
        }

        /// <summary>Dragging moves the picture with the mouse.</summary>
        public void SetMouseMove(int x, int y)
        {
            lock (sync)
            {
                lastMouse = new Point(x, y);
                if (!dragging || outHeight <= 0) return;
                var degreesPerPixel = 90 / zoom / outHeight;
                pan = dragPan - (x - mouseDownAt.X) * degreesPerPixel;
                if (view == View.Normal) tilt = dragTilt + (y - mouseDownAt.Y) * degreesPerPixel;
                Clamp();
                mapDirty = frameDirty = true;
            }
        }

        public void SetMouseUp(int x, int y)
        {
            lock (sync) { dragging = false; lastMouse = new Point(x, y); }
        }

        public void SetMoveMouseWheel(int delta, int x, int y, int flags)
        {
            lock (sync) { zoom *= Math.Pow(1.1, delta / 120.0); Clamp(); mapDirty = frameDirty = true; }
        }

        /// <summary>In the normal view, turns the view to the point last clicked.</summary>
        public void SetMouseDoubleClick()
        {
            lock (sync)
            {
                if (view != View.Normal || customTransform || outWidth <= 0 || outHeight <= 0) return;
                var d = ViewRay(lastMouse.X, lastMouse.Y, outWidth, outHeight, pan, tilt, zoom);
                pan = Deg(Math.Atan2(d[0], d[2]));
                tilt = Deg(Math.Asin(d[1]));
                Clamp();
                mapDirty = frameDirty = true;
            }
        }

        public void SetJoystickSensitivity(int value) { lock (sync) sensitivity = value; }

        /// <summary>Stick deflection (-1000..1000 per axis) sets the speed of pan, tilt and zoom.</summary>
        public void SetJoystickMove(int x, int y, int z)
        {
            lock (sync) { joyX = x / 1000.0; joyY = y / 1000.0; joyZ = z / 1000.0; lastJoystickSeconds = clock.Elapsed.TotalSeconds; }
        }
        #endregion

        #region Output
        /// <summary>Writes the last output, scaled to width x height, as BITMAPINFOHEADER + bottom-up 24-bit rows.</summary>
        public bool GetCurrentImage(IntPtr buffer, int width, int height, int bufferSize)
        {
            var stride = (width * 24 + 31 & ~31) >> 3;
            if (buffer == IntPtr.Zero || width <= 0 || height <= 0 || bufferSize < 40 + stride * height)
                return false;
            var bytes = new byte[40 + stride * height];
            using (var scaled = new Bitmap(width, height, PixelFormat.Format24bppRgb))
            {
                lock (frameLock)
                {
                    if (lastOutput == null)
                        throw new COMException("No image available", E_FAIL);
                    using (var g = Graphics.FromImage(scaled))
                        g.DrawImage(lastOutput, 0, 0, width, height);
                }
                var data = scaled.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
                for (var row = 0; row < height; row++)
                    Marshal.Copy(data.Scan0 + row * data.Stride, bytes, 40 + (height - 1 - row) * stride, width * 3);
                scaled.UnlockBits(data);
            }
            var header = new[] { 40, width, height, 1 | 24 << 16, 0, stride * height, 0, 0, 0, 0 };
            Buffer.BlockCopy(header, 0, bytes, 0, 40);
            Marshal.Copy(bytes, 0, buffer, bytes.Length);
            return true;
        }

        private void OnRenderTimer(object state)
        {
            if (!Monitor.TryEnter(frameLock)) return;
            try
            {
                int[] pixels; int width, height;
                lock (sync)
                {
                    ApplyJoystick();
                    if (!started || !frameDirty || plane0 == null || outWidth <= 0 || outHeight <= 0) return;
                    if (mapDirty || map == null || map.Length != outWidth * outHeight) { map = BuildMap(); mapDirty = false; }
                    width = outWidth; height = outHeight;
                    pixels = Gather();
                    frameDirty = false;
                }
                var bitmap = new Bitmap(width, height, PixelFormat.Format32bppRgb);
                var data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format32bppRgb);
                for (var row = 0; row < height; row++)
                    Marshal.Copy(pixels, row * width, data.Scan0 + row * data.Stride, width);
                bitmap.UnlockBits(data);
                lastOutput?.Dispose();
                lastOutput = bitmap;
                CountRender();
            }
            finally
            {
                Monitor.Exit(frameLock);
            }
            Present();
        }

        private void Present()
        {
            var control = target;
            if (control == null || control.IsDisposed || !control.IsHandleCreated) return;
            if (Interlocked.Exchange(ref presentPending, 1) == 1) return;
            try
            {
                control.BeginInvoke((MethodInvoker)(() =>
                {
                    presentPending = 0;
                    if (control.IsDisposed) return;
                    using (var g = control.CreateGraphics())
                        Draw(g);
                }));
            }
            catch (InvalidOperationException)
            {
                presentPending = 0;
            }
        }

        private void OnTargetPaint(object sender, PaintEventArgs e) { Draw(e.Graphics); }

        private void Draw(Graphics g)
        {
            lock (frameLock)
            {
                if (lastOutput != null) g.DrawImageUnscaled(lastOutput, 0, 0);
            }
        }

        private void CountRender()
        {
            var now = clock.Elapsed.TotalSeconds;
            rendersInWindow++;
            if (now - windowStart >= 1)
            {
                measuredFramerate = rendersInWindow / (now - windowStart);
                rendersInWindow = 0;
                windowStart = now;
            }
        }

        private void ApplyJoystick()
        {
            var now = clock.Elapsed.TotalSeconds;
            var seconds = Math.Min(now - lastJoystickSeconds, 0.2);
            lastJoystickSeconds = now;
            if (joyX == 0 && joyY == 0 && joyZ == 0) return;
            var speed = 90.0 * sensitivity / 50 / zoom; // degrees per second at full deflection
            pan += joyX * speed * seconds;
            tilt -= joyY * speed * seconds;
            zoom *= Math.Pow(2, joyZ * seconds * sensitivity / 50);
            Clamp();
            mapDirty = frameDirty = true;
        }

        /// <summary>Converts the mapped source pixels of the last sample to RGB (BT.601 for YV12).</summary>
        private int[] Gather()
        {
            var pixels = new int[map.Length];
            for (var i = 0; i < map.Length; i++)
            {
                var m = map[i];
                if (m < 0) { pixels[i] = Black; continue; }
                int sx = m & 0xFFFF, sy = m >> 16;
                if (!sampleYV12)
                {
                    var o = sy * stride0 + sx * 4;
                    pixels[i] = Black | plane0[o + 2] << 16 | plane0[o + 1] << 8 | plane0[o];
                    continue;
                }
                int c = plane0[sy * stride0 + sx] - 16, ci = (sy >> 1) * stride1 + (sx >> 1);
                int e = plane1[ci] - 128, d = plane2[ci] - 128;
                var r = Clip((298 * c + 409 * e + 128) >> 8);
                var gr = Clip((298 * c - 100 * d - 208 * e + 128) >> 8);
                var b = Clip((298 * c + 516 * d + 128) >> 8);
                pixels[i] = Black | r << 16 | gr << 8 | b;
            }
            return pixels;
        }

        private static int Clip(int value) { return value < 0 ? 0 : value > 255 ? 255 : value; }
        #endregion

        #region Mapping
        /// <summary>One entry per output pixel: source x | y &lt;&lt; 16, or -1 for black.</summary>
        private int[] BuildMap()
        {
            int w = outWidth, h = outHeight;
            var result = new int[w * h];
            if (customTransform)
            {
                var r = Rad(roll); double cos = Math.Cos(r), sin = Math.Sin(r), shift = pitch / 90 * sampleHeight;
                for (var y = 0; y < h; y++)
                    for (var x = 0; x < w; x++)
                    {
                        double dx = (x + 0.5) * sampleWidth / w - sampleWidth / 2.0, dy = (y + 0.5) * sampleHeight / h - sampleHeight / 2.0;
                        result[y * w + x] = Source(sampleWidth / 2.0 + dx * cos - dy * sin, sampleHeight / 2.0 + dx * sin + dy * cos + shift);
                    }
            }
            else if (view == View.Quad)
            {
                int hw = w / 2, hh = h / 2;
                var quadTilt = mount == Mount.Ceiling ? -45 : mount == Mount.Desk ? 45 : 0;
                for (var q = 0; q < 4; q++)
                    Perspective(result, w, q % 2 * hw, q / 2 * hh, q % 2 == 0 ? hw : w - hw, q / 2 == 0 ? hh : h - hh, pan + q * 90, quadTilt, 1);
            }
            else if (view == View.Panorama)
            {
                var round = mount != Mount.Wall;
                double width = round ? 360 : 180, top = mount == Mount.Desk ? 75 : mount == Mount.Ceiling ? 0 : 60, height = mount == Mount.Wall ? 120 : 75;
                for (var y = 0; y < h; y++)
                    for (var x = 0; x < w; x++)
                    {
                        double azimuth = Rad(pan + (round ? 0 : -90) + width * (x + 0.5) / w), elevation = Rad(top - height * (y + 0.5) / h);
                        result[y * w + x] = Project(Math.Cos(elevation) * Math.Sin(azimuth), Math.Sin(elevation), Math.Cos(elevation) * Math.Cos(azimuth));
                    }
            }
            else
            {
                Perspective(result, w, 0, 0, w, h, pan, tilt, zoom);
                if (overview)
                {
                    int size = Math.Min(w, h) / 4, left = w - size;
                    for (var y = 0; y < size; y++)
                        for (var x = 0; x < size; x++)
                            result[y * w + left + x] = Source((x + 0.5) * sampleWidth / size, (y + 0.5) * sampleHeight / size);
                }
            }
            // The excluded strip (e.g. the camera's text overlay) is shown as it is, not dewarped.
            if (!exclude.IsEmpty && sampleWidth > 0)
                for (var y = 0; y < h; y++)
                    for (var x = 0; x < w; x++)
                    {
                        double sx = (x + 0.5) * sampleWidth / w, sy = (y + 0.5) * sampleHeight / h;
                        if (exclude.Contains((int)sx, (int)sy)) result[y * w + x] = Source(sx, sy);
                    }
            return result;
        }

        private void Perspective(int[] result, int stride, int left, int top, int width, int height, double viewPan, double viewTilt, double viewZoom)
        {
            for (var y = 0; y < height; y++)
                for (var x = 0; x < width; x++)
                {
                    var d = ViewRay(x, y, width, height, viewPan, viewTilt, viewZoom);
                    result[(top + y) * stride + left + x] = Project(d[0], d[1], d[2]);
                }
        }

        /// <summary>World direction (right, up, forward) of an output pixel for a view with the given pan, tilt, zoom.</summary>
        private static double[] ViewRay(int x, int y, int width, int height, double viewPan, double viewTilt, double viewZoom)
        {
            var half = Math.Tan(Rad(90 / viewZoom) / 2);
            double vx = (2 * (x + 0.5) / width - 1) * half * width / height, vy = (1 - 2 * (y + 0.5) / height) * half, vz = 1;
            double t = Rad(viewTilt), p = Rad(viewPan);
            double uy = vy * Math.Cos(t) + vz * Math.Sin(t), uz = -vy * Math.Sin(t) + vz * Math.Cos(t);
            double rx = vx * Math.Cos(p) + uz * Math.Sin(p), rz = -vx * Math.Sin(p) + uz * Math.Cos(p);
            var length = Math.Sqrt(rx * rx + uy * uy + rz * rz);
            return new[] { rx / length, uy / length, rz / length };
        }

        /// <summary>Maps a world direction into the 180-degree equidistant fisheye image, by mount.</summary>
        private int Project(double right, double up, double forward)
        {
            double cx, cy, cz;
            switch (mount)
            {
                case Mount.Wall: cx = right; cy = -up; cz = forward; break;
                case Mount.Desk: cx = right; cy = -forward; cz = up; break;
                default: cx = right; cy = forward; cz = -up; break;
            }
            var length = Math.Sqrt(cx * cx + cy * cy + cz * cz);
            var theta = Math.Acos(Math.Max(-1, Math.Min(1, cz / length)));
            if (theta > Math.PI / 2) return -1;
            var radius = Math.Min(sampleWidth, sampleHeight) / 2.0 * theta / (Math.PI / 2);
            var planar = Math.Sqrt(cx * cx + cy * cy);
            if (planar < 1e-9) return Source(sampleWidth / 2.0, sampleHeight / 2.0);
            return Source(sampleWidth / 2.0 + radius * cx / planar, sampleHeight / 2.0 + radius * cy / planar);
        }

        private int Source(double x, double y)
        {
            int sx = (int)x, sy = (int)y;
            if (sx < 0 || sy < 0 || sx >= sampleWidth || sy >= sampleHeight) return -1;
            return sx | sy << 16;
        }
        #endregion

        #region Helpers
        private static Mount ParseMount(string text)
        {
            text = text ?? "";
            if (text.IndexOf("wall", StringComparison.OrdinalIgnoreCase) >= 0) return Mount.Wall;
            if (text.IndexOf("desk", StringComparison.OrdinalIgnoreCase) >= 0) return Mount.Desk;
            return Mount.Ceiling;
        }

        private static View ParseView(string text)
        {
            text = text ?? "";
            if (text.IndexOf("quad", StringComparison.OrdinalIgnoreCase) >= 0) return View.Quad;
            if (text.IndexOf("panorama", StringComparison.OrdinalIgnoreCase) >= 0) return View.Panorama;
            return View.Normal;
        }

        private void SetDefaultPosition()
        {
            pan = 0; zoom = 1;
            tilt = mount == Mount.Ceiling ? -45 : mount == Mount.Desk ? 45 : 0;
        }

        /// <summary>Takes "pan;tilt;zoom"; anything else leaves the position as it is.</summary>
        private void ApplyPosition(string position)
        {
            var parts = (position ?? "").Split(';');
            if (parts.Length != 3) return;
            double p, t, z;
            if (double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out p) &&
                double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out t) &&
                double.TryParse(parts[2], NumberStyles.Float, CultureInfo.InvariantCulture, out z))
            {
                pan = p; tilt = t; zoom = z;
                Clamp();
            }
        }

        private void Clamp()
        {
            zoom = Math.Max(1, Math.Min(8, zoom));
            if (mount == Mount.Wall)
            {
                pan = Math.Max(-80, Math.Min(80, pan));
                tilt = Math.Max(-80, Math.Min(80, tilt));
            }
            else
            {
                pan = (pan % 360 + 540) % 360 - 180;
                tilt = mount == Mount.Ceiling ? Math.Max(-90, Math.Min(0, tilt)) : Math.Max(0, Math.Min(90, tilt));
            }
        }

        private static double Rad(double degrees) { return degrees * Math.PI / 180; }

        private static double Deg(double radians) { return radians * 180 / Math.PI; }
        #endregion
    }
}
