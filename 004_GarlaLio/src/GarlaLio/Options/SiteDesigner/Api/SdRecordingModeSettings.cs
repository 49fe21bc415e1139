/*
 * Immutable settings for one recording mode, built by Json.NET, with value equality. Equals
 * compares every property, and GetHashCode feeds the same fields into the hash so that equal
 * instances hash alike.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace GarlaLio.Options.SiteDesigner.Api
{
    public class SdRecordingModeSettings
    {
        [JsonConstructor]
        public SdRecordingModeSettings(double fps,
            SdResolution resolution,
            int compression,
            string scheduleId,
            string videoEncoding,
            bool averageBitrate)
        {
            Fps = fps;
            Resolution = resolution;
            Compression = compression;
            ScheduleId = scheduleId;
            VideoEncoding = videoEncoding;
            AverageBitrate = averageBitrate;
        }

        public double Fps { get; }

        public SdResolution Resolution { get; }

        public int Compression { get; }

        public string ScheduleId { get; }

        public string VideoEncoding { get; }

        public bool AverageBitrate { get; }

        public override bool Equals(object obj)
        {
            // Resolution is compared by its two numbers because SdResolution does not override
            // Equals, so two separately deserialized resolutions of the same size would otherwise
            // count as different. The strings are compared by value with ordinal ==.
            return obj is SdRecordingModeSettings settings &&
                   Fps == settings.Fps &&
                   Resolution.Horizontal == settings.Resolution.Horizontal && Resolution.Vertical == settings.Resolution.Vertical && 
                   Compression == settings.Compression &&
                   ScheduleId == settings.ScheduleId &&
                   VideoEncoding == settings.VideoEncoding &&
                   AverageBitrate == settings.AverageBitrate;
        }

        /// <summary>
        /// Hashes Resolution by its two values, matching how Equals compares it.
        /// </summary>
        public override int GetHashCode()
        {
            // Each step multiplies the running hash by a fixed factor and adds one field's hash,
            // so the order of the fields affects the result. Any property added to Equals must
            // also be added here, or equal objects could hash differently.
            var hashCode = 1071133583;
            hashCode = hashCode * -1521134295 + Fps.GetHashCode();
            // Resolution?. yields null when Resolution is null, and the default comparer hashes
            // null as zero.
            hashCode = hashCode * -1521134295 + EqualityComparer<object>.Default.GetHashCode(Resolution?.Horizontal);
            hashCode = hashCode * -1521134295 + EqualityComparer<object>.Default.GetHashCode(Resolution?.Vertical);
            hashCode = hashCode * -1521134295 + Compression.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(ScheduleId);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(VideoEncoding);
            hashCode = hashCode * -1521134295 + AverageBitrate.GetHashCode();
            return hashCode;
        }
    }
}
