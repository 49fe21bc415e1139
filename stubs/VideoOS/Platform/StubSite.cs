// Stand-in only (no counterpart in the host SDK): the description of the video management site that every
// stand-in reads (host SDK, configuration API, host program, camera HTTP server). Loaded from one JSON file,
// stubs/site.json: next to VideoOS.Platform.dll, or the path in the environment variable STUB_SITE.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace VideoOS.Platform
{
    /// <summary>The loaded site: servers, hardware, devices and users.</summary>
    public class StubSite
    {
        private static StubSite _current;
        private static readonly object _lock = new object();

        public string Name { get; set; } = "Site";
        public string ProductName { get; set; } = "";
        public string ProductVersion { get; set; } = "";
        /// <summary>Licence product code of the installation (e.g. 480 for a "Plus" edition).</summary>
        public int ProductCode { get; set; }
        /// <summary>Folder of the data files (frames, audio, metadata); relative to the site file.</summary>
        public string DataFolder { get; set; } = "data";
        public StubServer ManagementServer { get; set; } = new StubServer();
        public List<StubServer> RecordingServers { get; set; } = new List<StubServer>();
        public List<StubHardware> Hardware { get; set; } = new List<StubHardware>();
        public List<StubCamera> Cameras { get; set; } = new List<StubCamera>();
        public List<StubMicrophone> Microphones { get; set; } = new List<StubMicrophone>();
        public List<StubMetadata> Metadata { get; set; } = new List<StubMetadata>();
        public List<StubUser> Users { get; set; } = new List<StubUser>();
        public List<StubRole> Roles { get; set; } = new List<StubRole>();

        /// <summary>Full path of the file this site was loaded from.</summary>
        [JsonIgnore] public string FilePath { get; private set; }

        /// <summary>The site of this process, loaded on first use.</summary>
        public static StubSite Current
        {
            get
            {
                lock (_lock)
                {
                    if (_current == null) _current = Load(DefaultPath());
                    return _current;
                }
            }
            set { lock (_lock) _current = value; }
        }

        /// <summary>STUB_SITE, else site.json next to this assembly (where it was loaded from, not a shadow copy), else in its parent folders.</summary>
        public static string DefaultPath()
        {
            var env = Environment.GetEnvironmentVariable("STUB_SITE");
            if (!string.IsNullOrEmpty(env)) return env;
            var dir = Path.GetDirectoryName(new Uri(typeof(StubSite).Assembly.CodeBase).LocalPath);
            for (var d = dir; d != null; d = Path.GetDirectoryName(d))
            {
                var p = Path.Combine(d, "site.json");
                if (File.Exists(p)) return p;
                p = Path.Combine(d, "stubs", "site.json");
                if (File.Exists(p)) return p;
            }
            return Path.Combine(dir ?? ".", "site.json");
        }

        public static StubSite Load(string path)
        {
            var site = JsonConvert.DeserializeObject<StubSite>(File.ReadAllText(path)) ?? new StubSite();
            site.FilePath = Path.GetFullPath(path);
            return site;
        }

        public void Save(string path = null)
        {
            File.WriteAllText(path ?? FilePath, JsonConvert.SerializeObject(this, Formatting.Indented));
        }

        /// <summary>Full path of a data file named in the site file.</summary>
        public string DataPath(string file)
        {
            if (string.IsNullOrEmpty(file)) return null;
            if (Path.IsPathRooted(file)) return file;
            var baseDir = Path.GetDirectoryName(FilePath ?? Path.GetFullPath("site.json"));
            var p = Path.Combine(baseDir, DataFolder ?? "", file);
            return File.Exists(p) || Directory.Exists(p) ? p : Path.Combine(baseDir, file);
        }

        public IEnumerable<StubServer> AllServers => new[] { ManagementServer }.Concat(RecordingServers);
        public StubHardware FindHardware(Guid id) => Hardware.FirstOrDefault(h => h.Id == id);
        public StubCamera FindCamera(Guid id) => Cameras.FirstOrDefault(c => c.Id == id);
        public StubServer FindRecordingServer(Guid id) => RecordingServers.FirstOrDefault(s => s.Id == id);
        public IEnumerable<StubCamera> CamerasOf(Guid hardwareId) => Cameras.Where(c => c.HardwareId == hardwareId);
        public IEnumerable<StubMicrophone> MicrophonesOf(Guid hardwareId) => Microphones.Where(c => c.HardwareId == hardwareId);
        public IEnumerable<StubMetadata> MetadataOf(Guid hardwareId) => Metadata.Where(c => c.HardwareId == hardwareId);
    }

    public class StubServer
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string HostName { get; set; } = "127.0.0.1";
        public int Port { get; set; } = 80;
        public string Version { get; set; }
        public string Uri => "http://" + HostName + ":" + Port + "/";
    }

    public class StubHardware
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public Guid RecordingServerId { get; set; }
        public string HostName { get; set; } = "127.0.0.1";
        public int Port { get; set; } = 80;
        public string UserName { get; set; }
        public string Password { get; set; }
        public string Brand { get; set; }
        public string Model { get; set; }
        public string SerialNumber { get; set; }
        public string MacAddress { get; set; }
        public string FirmwareVersion { get; set; }
        public string DriverName { get; set; }
        public int DriverNumber { get; set; }
        public bool Enabled { get; set; } = true;
        /// <summary>http://host:port/</summary>
        public string Address => "http://" + HostName + ":" + Port + "/";
    }

    public abstract class StubDevice
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public Guid HardwareId { get; set; }
        public int Channel { get; set; }
        public bool Enabled { get; set; } = true;
    }

    public class StubCamera : StubDevice
    {
        public bool Ptz { get; set; }
        /// <summary>Lens kind: "Normal", "Fisheye" or "Panoramic".</summary>
        public string Lens { get; set; } = "Normal";
        /// <summary>Folder (or one file) of JPEG/PNG frames, relative to the data folder.</summary>
        public string Frames { get; set; }
        public int FramesPerSecond { get; set; } = 5;
    }

    public class StubMicrophone : StubDevice
    {
        /// <summary>WAV file, relative to the data folder.</summary>
        public string Audio { get; set; }
    }

    public class StubMetadata : StubDevice
    {
        /// <summary>Cameras this metadata device belongs to.</summary>
        public List<Guid> RelatedCameraIds { get; set; } = new List<Guid>();
        /// <summary>Metadata XML file, relative to the data folder.</summary>
        public string Data { get; set; }
    }

    public class StubUser
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Password { get; set; }
        /// <summary>"Basic" or "Windows".</summary>
        public string Type { get; set; } = "Basic";
        public List<string> Roles { get; set; } = new List<string>();
        public bool IsAdministrator { get; set; }
    }

    public class StubRole
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public List<string> Users { get; set; } = new List<string>();
    }
}
