/*
 * Immutable recording settings for a design item, filled by Json.NET through the marked
 * constructor: settings for three recording modes, plus storage, audio and zip stream settings.
 */
using Newtonsoft.Json;

namespace GarlaLio.Options.SiteDesigner.Api
{
    public class SdRecording
    {
        [JsonConstructor]
        public SdRecording(SdRecordingModeSettings continuous,
            SdRecordingModeSettings motion,
            SdRecordingModeSettings live,
            SdStorage storage,
            SdAudio audio,
            SdZipStream zipstream)
        {
            Continuous = continuous;
            Motion = motion;
            Live = live;
            Storage = storage;
            Audio = audio;
            ZipStream = zipstream;
        }

        public SdRecordingModeSettings Continuous { get; }

        public SdRecordingModeSettings Motion { get; }

        public SdRecordingModeSettings Live { get; }

        public SdStorage Storage { get; }

        public SdAudio Audio { get; }

        public SdZipStream ZipStream { get; }

        /// <summary>
        /// True when at least one of the three mode settings is present; Storage, Audio and
        /// ZipStream do not count.
        /// </summary>
        public bool HasVideoStreamSettings => Motion != null || Continuous != null || Live != null;
    }
}
