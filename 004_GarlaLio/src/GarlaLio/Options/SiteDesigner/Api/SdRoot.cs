/*
 * Top-level object of a deserialized design file: a file version and a file type, both kept as raw
 * strings, plus the settings that hold the design content.
 */
using Newtonsoft.Json;

namespace GarlaLio.Options.SiteDesigner.Api
{
    public class SdRoot
    {
        [JsonConstructor]
        public SdRoot(string fileVersion, string fileType, SdSettings settings)
        {
            FileVersion = fileVersion;
            FileType = fileType;
            Settings = settings;
        }

        public string FileVersion { get; }

        public string FileType { get; }

        public SdSettings Settings { get; }
    }
}
