/*
 * Zip stream settings from the design data, kept exactly as given: GOP sizes and strength as
 * integers, GOP and frame-rate modes as raw strings, with no range or consistency checks.
 */
using Newtonsoft.Json;

namespace GarlaLio.Options.SiteDesigner.Api
{
    public class SdZipStream
    {
        [JsonConstructor]
        public SdZipStream(int gopDefault, int gopMax, string gopMode, string fpsMode, int zipStrength)
        {
            GopDefault = gopDefault;
            GopMax = gopMax;
            GopMode = gopMode;
            FpsMode = fpsMode;
            ZipStrength = zipStrength;
        }

        public int GopDefault { get; }

        public int GopMax { get; }

        public string GopMode { get; }

        public string FpsMode { get; }

        public int ZipStrength { get; }
    }
}
