// Stand-in for the host SDK's live and recorded media: namespace VideoOS.Platform.Live (JPEG, bitmap, PCM
// audio and metadata live sources) and the playback sources of VideoOS.Platform.Data (bitmap video,
// metadata, sequences). Frames, audio and metadata come from the data files named in the site file: a
// camera's folder of JPEG/PNG frames, a microphone's WAV file, a metadata device's XML packets. Each file
// is played in a loop on a fixed clock, so that live and recorded data agree: the frame "recorded" at a
// time is the one the live source showed then.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml;

namespace VideoOS.Platform.Live
{
    public enum BitmapFormat { BGR32 = 0, BGR_32 = 0, BGR_24 = 1, YV12 = 2 }

    [Flags]
    public enum StatusFlags
    {
        LiveConnected = 1, RecordingActive = 2, MotionDetected = 4, VideoLost = 8, DatabaseFail = 16, DiskFull = 32, ClientLiveStopped = 64
    }

    /// <summary>One piece of live content: its bytes and its time.</summary>
    public class LiveSourceContent : IDisposable
    {
        public byte[] Content { get; set; }
        public DateTime BeginTime { get; set; }
        public DateTime EndTime { get; set; }
        public object CustomData { get; set; }
        public virtual void Dispose() { }
    }

    public class LiveContentEventArgs : EventArgs
    {
        public LiveContentEventArgs(LiveSourceContent content, Exception exception = null) { LiveContent = content; Exception = exception; }
        public LiveSourceContent LiveContent { get; }
        public Exception Exception { get; }
    }

    public class LiveStatusEventArgs : EventArgs
    {
        public StatusFlags CurrentStatusFlags { get; set; }
        public StatusFlags ChangedStatusFlags { get; set; }
    }

    /// <summary>A decoded frame in unmanaged memory: one BGR plane, or the Y, V and U planes of YV12.</summary>
    public class LiveSourceBitmapContent : LiveSourceContent
    {
        private readonly StubMedia.Planes _planes;
        internal LiveSourceBitmapContent(StubMedia.Planes planes, DateTime time) { _planes = planes; BeginTime = EndTime = time; }
        public BitmapFormat Format => _planes.Format;
        public int GetPlaneWidth(int plane) => _planes.Width(plane);
        public int GetPlaneHeight(int plane) => _planes.Height(plane);
        public int GetPlaneStride(int plane) => _planes.Stride(plane);
        public IntPtr GetPlanePointer(int plane) => _planes.Pointer(plane);
        public override void Dispose() => _planes.Dispose();
    }

    /// <summary>Common part of the live sources: a timer thread that hands out content while started.</summary>
    public abstract class LiveSource
    {
        private Timer _timer;
        private bool _started;

        protected LiveSource(Item item) { Item = item; }
        public Item Item { get; }

        /// <summary>True starts the stream, false pauses it.</summary>
        public bool LiveModeStart
        {
            get => _started;
            set { _started = value; if (value && _timer != null) _timer.Change(0, PeriodMs); }
        }

        protected abstract int PeriodMs { get; }
        protected abstract void Tick(DateTime now);

        public virtual void Init()
        {
            _timer = new Timer(_ =>
            {
                if (!_started) return;
                try { Tick(DateTime.UtcNow); }
                catch (Exception ex) { OnError(ex); }
            }, null, 0, PeriodMs);
        }

        protected virtual void OnError(Exception ex) => EnvironmentManager.Instance.ExceptionHandler(GetType().Name, ex);

        public virtual void Close()
        {
            _started = false;
            _timer?.Dispose();
            _timer = null;
        }
    }

    /// <summary>Live JPEG frames of a camera.</summary>
    public class JPEGLiveSource : LiveSource
    {
        private readonly StubMedia.VideoFiles _video;
        public JPEGLiveSource(Item item) : base(item) { _video = StubMedia.VideoFiles.For(item); }
        public int Width { get; set; }
        public int Height { get; set; }
        public event EventHandler LiveContentEvent;
        protected override int PeriodMs => 1000 / Math.Max(1, _video.Fps);

        protected override void Tick(DateTime now)
        {
            var bytes = _video.JpegAt(now, Width, Height);
            LiveContentEvent?.Invoke(this, new LiveContentEventArgs(new LiveSourceContent { Content = bytes, BeginTime = now, EndTime = now }));
        }

        protected override void OnError(Exception ex) => LiveContentEvent?.Invoke(this, new LiveContentEventArgs(null, ex));
    }

    /// <summary>Live decoded frames of a camera, with the camera's status.</summary>
    public class BitmapLiveSource : LiveSource
    {
        private readonly StubMedia.VideoFiles _video;
        private readonly BitmapFormat _format;
        private bool _keepAspectRatio = true;
        private int _width, _height;
        private bool _statusSent;

        public BitmapLiveSource(Item item, BitmapFormat format) : base(item) { _video = StubMedia.VideoFiles.For(item); _format = format; }

        public int Width { get; set; }
        public int Height { get; set; }
        /// <summary>
        /// SingleFrameQueue is stored but never read in this stub, so frames are handed out on
        /// every tick whatever its value; in the SDK, setting it keeps only the newest frame
        /// waiting for delivery.
        /// </summary>
        public bool SingleFrameQueue { get; set; }
        public event EventHandler LiveContentEvent;
        public event EventHandler LiveStatusEvent;
        protected override int PeriodMs => 1000 / Math.Max(1, _video.Fps);

        /// <summary>
        /// The allowUpscale argument is ignored in this stub: BitmapOf scales the frame to the set
        /// width and height even when that enlarges it, unlike the SDK, where false keeps the image
        /// from being scaled up beyond its source size.
        /// </summary>
        public void SetKeepAspectRatio(bool keepAspectRatio, bool allowUpscale) { _keepAspectRatio = keepAspectRatio; }
        public void SetWidthHeight() { _width = Width; _height = Height; }

        public override void Init() { SetWidthHeight(); base.Init(); }

        protected override void Tick(DateTime now)
        {
            if (!_statusSent)
            {
                _statusSent = true;
                var flags = StatusFlags.LiveConnected | StatusFlags.RecordingActive;
                LiveStatusEvent?.Invoke(this, new LiveStatusEventArgs { CurrentStatusFlags = flags, ChangedStatusFlags = flags });
            }
            using (var bmp = _video.BitmapAt(now, _width, _height, _keepAspectRatio))
                LiveContentEvent?.Invoke(this, new LiveContentEventArgs(new LiveSourceBitmapContent(StubMedia.Planes.From(bmp, _format), now)));
        }

        protected override void OnError(Exception ex) => LiveContentEvent?.Invoke(this, new LiveContentEventArgs(null, ex));
    }

    /// <summary>The format asked of a PCM source.</summary>
    public class PcmSourceSettings
    {
        public enum BitsPerSampleType { BITS_8 = 8, BITS_16 = 16 }
        public BitsPerSampleType BitsPerSample { get; set; } = BitsPerSampleType.BITS_16;
        public int SamplingRate { get; set; } = 8000;
        public int Channels { get; set; } = 1;
    }

    public class LiveContentPcmEventArgs : EventArgs
    {
        public LiveContentPcmEventArgs(LiveSourceContent content) { LiveContent = content; }
        public LiveSourceContent LiveContent { get; }
    }

    /// <summary>Live PCM audio of a microphone in chunks of 100 ms, in the asked format.</summary>
    public class PcmLiveSource : LiveSource
    {
        private StubMedia.AudioFile _audio;
        private DateTime _last;
        private bool? _rising;

        public PcmLiveSource(Item item) : base(item) { }
        public PcmSourceSettings PcmSourceSettings { get; } = new PcmSourceSettings();
        public event EventHandler LiveContentEvent;
        protected override int PeriodMs => 100;

        public override void Init()
        {
            _audio = StubMedia.AudioFile.For(Item);
            _last = DateTime.UtcNow;
            base.Init();
        }

        protected override void Tick(DateTime now)
        {
            var from = _last;
            _last = now;
            var bytes = _audio.Pcm(from, now, PcmSourceSettings.SamplingRate, (int)PcmSourceSettings.BitsPerSample);
            LiveContentEvent?.Invoke(this, new LiveContentPcmEventArgs(new LiveSourceContent { Content = bytes, BeginTime = from, EndTime = now }));
            // The recording server's audio level events, sent when the level crosses the threshold.
            var rising = _audio.IsLoud(now);
            if (_rising != rising)
            {
                if (_rising.HasValue) Data.AudioEvents.Publish(Item, rising, now);
                _rising = rising;
            }
        }
    }

    /// <summary>The metadata of one live packet.</summary>
    public class MetadataContent
    {
        private readonly string _xml;
        public MetadataContent(string xml) { _xml = xml; }
        public string GetMetadataString() => _xml;
    }

    public class MetadataLiveContent : EventArgs
    {
        public MetadataLiveContent(MetadataContent content, DateTime time) { Content = content; DateTime = time; }
        public MetadataContent Content { get; }
        public DateTime DateTime { get; }
    }

    public delegate void MetadataLiveContentHandler(MetadataLiveSource sender, MetadataLiveContent e);

    /// <summary>Live metadata packets of a metadata device.</summary>
    public class MetadataLiveSource : LiveSource
    {
        private StubMedia.MetadataFile _file;
        private DateTime _last;

        public MetadataLiveSource(Item item) : base(item) { }
        public event MetadataLiveContentHandler LiveContentEvent;
        protected override int PeriodMs => 200;

        public override void Init()
        {
            _file = StubMedia.MetadataFile.For(Item);
            _last = DateTime.UtcNow;
            base.Init();
        }

        protected override void Tick(DateTime now)
        {
            foreach (var p in _file.Between(_last, now))
                LiveContentEvent?.Invoke(this, new MetadataLiveContent(new MetadataContent(p.Xml), p.Time));
            _last = now;
        }
    }
}

namespace VideoOS.Platform.StubMedia
{
    using VideoOS.Platform.Live;

    /// <summary>The fixed clock all looped data files run on.</summary>
    internal static class Clock
    {
        public static readonly DateTime Epoch = new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        public static double Seconds(DateTime t) => (t.ToUniversalTime() - Epoch).TotalSeconds;
        public static DateTime At(double seconds) => Epoch.AddTicks((long)(seconds * TimeSpan.TicksPerSecond));
    }

    /// <summary>Frames of a camera: the images of its folder shown one after another at its frame rate.</summary>
    internal class VideoFiles
    {
        private static readonly Dictionary<Guid, VideoFiles> Cache = new Dictionary<Guid, VideoFiles>();
        private readonly List<string> _files;
        private readonly Dictionary<int, byte[]> _bytes = new Dictionary<int, byte[]>();
        public int Fps { get; }

        private VideoFiles(StubCamera cam)
        {
            Fps = Math.Max(1, cam?.FramesPerSecond ?? 5);
            var path = StubSite.Current.DataPath(cam?.Frames);
            _files = path == null ? new List<string>()
                : Directory.Exists(path) ? Directory.GetFiles(path).Where(f => f.EndsWith(".jpg", StringComparison.OrdinalIgnoreCase) || f.EndsWith(".jpeg", StringComparison.OrdinalIgnoreCase) || f.EndsWith(".png", StringComparison.OrdinalIgnoreCase)).OrderBy(f => f, StringComparer.Ordinal).ToList()
                : File.Exists(path) ? new List<string> { path } : new List<string>();
            if (_files.Count == 0) throw new CommunicationMIPException("No frames for camera " + cam?.Name + " (" + path + ")");
        }

        public static VideoFiles For(Item item)
        {
            lock (Cache)
            {
                if (!Cache.TryGetValue(item.FQID.ObjectId, out var v))
                    Cache[item.FQID.ObjectId] = v = new VideoFiles(StubSite.Current.FindCamera(item.FQID.ObjectId));
                return v;
            }
        }

        /// <summary>Index of the frame shown at a time.</summary>
        public long FrameNumber(DateTime t) => (long)Math.Floor(Clock.Seconds(t) * Fps);
        public DateTime FrameTime(long number) => Clock.At((double)number / Fps);

        private byte[] Bytes(long number)
        {
            var i = (int)(((number % _files.Count) + _files.Count) % _files.Count);
            lock (_bytes)
            {
                if (!_bytes.TryGetValue(i, out var b)) _bytes[i] = b = File.ReadAllBytes(_files[i]);
                return b;
            }
        }

        public Bitmap BitmapOf(long number, int width, int height, bool keepAspect)
        {
            using (var ms = new MemoryStream(Bytes(number)))
            using (var img = Image.FromStream(ms))
            {
                int w = width > 0 ? width : img.Width, h = height > 0 ? height : img.Height;
                if (keepAspect && width > 0 && height > 0)
                {
                    var scale = Math.Min((double)width / img.Width, (double)height / img.Height);
                    w = Math.Max(1, (int)(img.Width * scale)); h = Math.Max(1, (int)(img.Height * scale));
                }
                var bmp = new Bitmap(w, h, PixelFormat.Format32bppRgb);
                using (var g = Graphics.FromImage(bmp)) g.DrawImage(img, 0, 0, w, h);
                return bmp;
            }
        }

        public Bitmap BitmapAt(DateTime t, int width, int height, bool keepAspect) => BitmapOf(FrameNumber(t), width, height, keepAspect);

        public byte[] JpegAt(DateTime t, int width, int height)
        {
            using (var bmp = BitmapAt(t, width, height, true))
            using (var ms = new MemoryStream())
            {
                bmp.Save(ms, ImageFormat.Jpeg);
                return ms.ToArray();
            }
        }
    }

    /// <summary>Pixel planes in unmanaged memory.</summary>
    internal class Planes : IDisposable
    {
        private readonly IntPtr[] _ptr = new IntPtr[3];
        private readonly int[] _w = new int[3], _h = new int[3], _stride = new int[3];
        public BitmapFormat Format { get; private set; }

        public int Width(int p) => _w[p];
        public int Height(int p) => _h[p];
        public int Stride(int p) => _stride[p];
        public IntPtr Pointer(int p) => _ptr[p];

        public static Planes From(Bitmap bmp, BitmapFormat format)
        {
            var planes = new Planes { Format = format };
            var rect = new Rectangle(0, 0, bmp.Width, bmp.Height);
            var pf = format == BitmapFormat.BGR_24 ? PixelFormat.Format24bppRgb : PixelFormat.Format32bppRgb;
            var data = bmp.LockBits(rect, ImageLockMode.ReadOnly, PixelFormat.Format32bppRgb);
            try
            {
                var bgra = new byte[data.Stride * bmp.Height];
                Marshal.Copy(data.Scan0, bgra, 0, bgra.Length);
                if (format == BitmapFormat.YV12) planes.FillYv12(bgra, data.Stride, bmp.Width, bmp.Height);
                else if (format == BitmapFormat.BGR_24)
                {
                    var stride = (bmp.Width * 3 + 3) & ~3;
                    var outp = new byte[stride * bmp.Height];
                    for (int y = 0; y < bmp.Height; y++)
                        for (int x = 0; x < bmp.Width; x++)
                            for (int c = 0; c < 3; c++) outp[y * stride + x * 3 + c] = bgra[y * data.Stride + x * 4 + c];
                    planes.Set(0, outp, bmp.Width, bmp.Height, stride);
                }
                else planes.Set(0, bgra, bmp.Width, bmp.Height, data.Stride);
            }
            finally { bmp.UnlockBits(data); }
            return planes;
        }

        private void FillYv12(byte[] bgra, int srcStride, int width, int height)
        {
            width &= ~1; height &= ~1;
            int cw = width / 2, ch = height / 2;
            var yp = new byte[width * height];
            var vp = new byte[cw * ch];
            var up = new byte[cw * ch];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    int i = y * srcStride + x * 4;
                    int b = bgra[i], g = bgra[i + 1], r = bgra[i + 2];
                    yp[y * width + x] = (byte)Math.Max(0, Math.Min(255, ((66 * r + 129 * g + 25 * b + 128) >> 8) + 16));
                    if ((x & 1) == 0 && (y & 1) == 0)
                    {
                        up[(y / 2) * cw + x / 2] = (byte)Math.Max(0, Math.Min(255, ((-38 * r - 74 * g + 112 * b + 128) >> 8) + 128));
                        vp[(y / 2) * cw + x / 2] = (byte)Math.Max(0, Math.Min(255, ((112 * r - 94 * g - 18 * b + 128) >> 8) + 128));
                    }
                }
            Set(0, yp, width, height, width);
            Set(1, vp, cw, ch, cw);
            Set(2, up, cw, ch, cw);
        }

        private void Set(int p, byte[] bytes, int w, int h, int stride)
        {
            _ptr[p] = Marshal.AllocHGlobal(bytes.Length);
            Marshal.Copy(bytes, 0, _ptr[p], bytes.Length);
            _w[p] = w; _h[p] = h; _stride[p] = stride;
        }

        public void Dispose()
        {
            for (int i = 0; i < 3; i++)
                if (_ptr[i] != IntPtr.Zero) { Marshal.FreeHGlobal(_ptr[i]); _ptr[i] = IntPtr.Zero; }
        }
    }

    /// <summary>A microphone's WAV file (PCM, 8 or 16 bit, mono or stereo), looped.</summary>
    internal class AudioFile
    {
        private static readonly Dictionary<Guid, AudioFile> Cache = new Dictionary<Guid, AudioFile>();
        private readonly short[] _samples; // mono, 16 bit
        private readonly int _rate;
        private readonly bool[] _loudPerTenth; // level above the threshold, per 100 ms
        public const double LoudDbfs = -30;

        private AudioFile(string path)
        {
            using (var r = new BinaryReader(File.OpenRead(path)))
            {
                if (new string(r.ReadChars(4)) != "RIFF") throw new InvalidDataException("Not a WAV file: " + path);
                r.ReadInt32();
                if (new string(r.ReadChars(4)) != "WAVE") throw new InvalidDataException("Not a WAV file: " + path);
                int channels = 1, bits = 16;
                byte[] data = null;
                while (r.BaseStream.Position + 8 <= r.BaseStream.Length)
                {
                    var id = new string(r.ReadChars(4));
                    var size = r.ReadInt32();
                    if (id == "fmt ")
                    {
                        r.ReadInt16(); channels = r.ReadInt16(); _rate = r.ReadInt32(); r.ReadInt32(); r.ReadInt16(); bits = r.ReadInt16();
                        r.BaseStream.Seek(size - 16, SeekOrigin.Current);
                    }
                    else if (id == "data") { data = r.ReadBytes(size); break; }
                    else r.BaseStream.Seek(size, SeekOrigin.Current);
                }
                if (data == null || _rate <= 0) throw new InvalidDataException("No audio in " + path);
                int bytesPerSample = bits / 8, frame = bytesPerSample * channels;
                _samples = new short[data.Length / frame];
                for (int i = 0; i < _samples.Length; i++)
                    _samples[i] = bits == 8 ? (short)((data[i * frame] - 128) << 8) : BitConverter.ToInt16(data, i * frame);
            }
            var tenth = Math.Max(1, _rate / 10);
            _loudPerTenth = new bool[Math.Max(1, _samples.Length / tenth)];
            for (int t = 0; t < _loudPerTenth.Length; t++)
            {
                int max = 0;
                for (int i = t * tenth; i < (t + 1) * tenth && i < _samples.Length; i++) max = Math.Max(max, Math.Abs((int)_samples[i]));
                _loudPerTenth[t] = max > 0 && 20 * Math.Log10(max / 32768.0) > LoudDbfs;
            }
        }

        public static AudioFile For(Item item)
        {
            lock (Cache)
            {
                if (!Cache.TryGetValue(item.FQID.ObjectId, out var a))
                {
                    var mic = StubSite.Current.Microphones.FirstOrDefault(m => m.Id == item.FQID.ObjectId);
                    Cache[item.FQID.ObjectId] = a = new AudioFile(StubSite.Current.DataPath(mic?.Audio) ?? throw new FileNotFoundException("No audio for " + item.Name));
                }
                return a;
            }
        }

        public double LengthSeconds => (double)_samples.Length / _rate;

        private short SampleAt(double seconds)
        {
            var i = (long)Math.Floor(seconds * _rate) % _samples.Length;
            return _samples[i < 0 ? i + _samples.Length : i];
        }

        /// <summary>The audio between two times, resampled to the asked rate and sample size (mono, little endian).</summary>
        public byte[] Pcm(DateTime from, DateTime to, int rate, int bits)
        {
            double s0 = Clock.Seconds(from), s1 = Clock.Seconds(to);
            var count = Math.Max(0, (int)((s1 - s0) * rate));
            var bytes = new byte[count * (bits / 8)];
            for (int i = 0; i < count; i++)
            {
                var v = SampleAt(s0 + (double)i / rate);
                if (bits == 8) bytes[i] = (byte)((v >> 8) + 128);
                else { bytes[2 * i] = (byte)(v & 0xff); bytes[2 * i + 1] = (byte)((v >> 8) & 0xff); }
            }
            return bytes;
        }

        public bool IsLoud(DateTime t)
        {
            var tenths = (long)Math.Floor(Clock.Seconds(t) * 10) % _loudPerTenth.Length;
            return _loudPerTenth[tenths < 0 ? tenths + _loudPerTenth.Length : tenths];
        }

        /// <summary>Times the level rises above (true) or falls below (false) the threshold, in a period.</summary>
        public IEnumerable<Tuple<DateTime, bool>> Changes(DateTime from, DateTime to)
        {
            var t0 = (long)Math.Floor(Clock.Seconds(from) * 10);
            var t1 = (long)Math.Floor(Clock.Seconds(to) * 10);
            bool prev = IsLoud(Clock.At((t0 - 1) / 10.0));
            for (var t = t0; t <= t1; t++)
            {
                var time = Clock.At(t / 10.0);
                var cur = IsLoud(time);
                if (cur != prev) yield return Tuple.Create(time, cur);
                prev = cur;
            }
        }
    }

    /// <summary>A metadata device's XML file of packets, looped: &lt;packets period="s"&gt;&lt;packet offset="s"&gt;&lt;![CDATA[xml]]&gt;&lt;/packet&gt;...</summary>
    internal class MetadataFile
    {
        private static readonly Dictionary<Guid, MetadataFile> Cache = new Dictionary<Guid, MetadataFile>();
        private readonly List<Tuple<double, string>> _packets = new List<Tuple<double, string>>();
        private readonly double _period;

        public struct Packet { public DateTime Time; public string Xml; }

        private MetadataFile(string path)
        {
            var doc = new XmlDocument();
            doc.Load(path);
            var root = doc.DocumentElement;
            foreach (XmlElement p in root.SelectNodes("packet"))
                _packets.Add(Tuple.Create(double.Parse(p.GetAttribute("offset"), System.Globalization.CultureInfo.InvariantCulture), p.InnerText.Trim()));
            _packets.Sort((a, b) => a.Item1.CompareTo(b.Item1));
            _period = double.TryParse(root.GetAttribute("period"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var per) && per > 0
                ? per : (_packets.Count > 0 ? _packets[_packets.Count - 1].Item1 + 1 : 1);
        }

        public static MetadataFile For(Item item)
        {
            lock (Cache)
            {
                if (!Cache.TryGetValue(item.FQID.ObjectId, out var m))
                {
                    var md = StubSite.Current.Metadata.FirstOrDefault(x => x.Id == item.FQID.ObjectId);
                    Cache[item.FQID.ObjectId] = m = new MetadataFile(StubSite.Current.DataPath(md?.Data) ?? throw new FileNotFoundException("No metadata for " + item.Name));
                }
                return m;
            }
        }

        /// <summary>The packets with from &lt; time &lt;= to, in time order.</summary>
        public IEnumerable<Packet> Between(DateTime from, DateTime to)
        {
            if (_packets.Count == 0) yield break;
            double s0 = Clock.Seconds(from), s1 = Clock.Seconds(to);
            for (var cycle = Math.Floor(s0 / _period); cycle * _period <= s1; cycle++)
                foreach (var p in _packets)
                {
                    var s = cycle * _period + p.Item1;
                    if (s > s0 && s <= s1) yield return new Packet { Time = Clock.At(s), Xml = p.Item2 };
                }
        }

        /// <summary>The first packet after a time (or at it, when inclusive).</summary>
        public Packet? Next(DateTime t, bool inclusive)
        {
            if (_packets.Count == 0) return null;
            var s = Clock.Seconds(t);
            var cycle = Math.Floor(s / _period);
            for (var c = cycle; c <= cycle + 1; c++)
                foreach (var p in _packets)
                {
                    var ps = c * _period + p.Item1;
                    if (ps > s || (inclusive && ps == s)) return new Packet { Time = Clock.At(ps), Xml = p.Item2 };
                }
            return null;
        }

        /// <summary>The last packet before a time (or at it, when inclusive).</summary>
        public Packet? Previous(DateTime t, bool inclusive)
        {
            if (_packets.Count == 0) return null;
            var s = Clock.Seconds(t);
            var cycle = Math.Floor(s / _period);
            for (var c = cycle; c >= cycle - 1; c--)
                for (int i = _packets.Count - 1; i >= 0; i--)
                {
                    var ps = c * _period + _packets[i].Item1;
                    if (ps < s || (inclusive && ps == s)) return new Packet { Time = Clock.At(ps), Xml = _packets[i].Item2 };
                }
            return null;
        }
    }
}
