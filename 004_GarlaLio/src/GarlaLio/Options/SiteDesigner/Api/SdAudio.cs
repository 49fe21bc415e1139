/*
 * Immutable pair of audio flags; Json.NET fills it through the constructor marked JsonConstructor
 * because both properties are get-only.
 */
using Newtonsoft.Json;

namespace GarlaLio.Options.SiteDesigner.Api
{
    public class SdAudio
    {
        [JsonConstructor]
        public SdAudio(bool liveViewEnabled, bool recordingEnabled)
        {
            LiveViewEnabled = liveViewEnabled;
            RecordingEnabled = recordingEnabled;
        }

        public bool LiveViewEnabled { get; }
        public bool RecordingEnabled { get; }
    }
}
