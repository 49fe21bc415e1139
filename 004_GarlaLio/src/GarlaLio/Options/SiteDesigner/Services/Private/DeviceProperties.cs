/*
 * Holds the property key strings for a device configuration item. Each static property returns its
 * own name through nameof, so every key equals its member name, for example GisPoint yields
 * "GisPoint".
 */
using System.ComponentModel;

namespace GarlaLio.Options.SiteDesigner.Services.Private
{
    [Localizable(false)]
    class DeviceProperties
    {
        public static string GisPoint => nameof(GisPoint);
        public static string RecordingEnabled => nameof(RecordingEnabled);
        public static string Channel => nameof(Channel);
        public static string Name => nameof(Name);
        public static string Description => nameof(Description);
        public static string CoverageDirection => nameof(CoverageDirection);
        public static string CoverageDepth => nameof(CoverageDepth);
        public static string CoverageFieldOfView => nameof(CoverageFieldOfView);
    }
}
