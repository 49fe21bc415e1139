/*
 * Immutable description of how one image sensor is aimed and how wide it sees, bound from JSON
 * through the marked constructor.
 */
using Newtonsoft.Json;

namespace GarlaLio.Options.SiteDesigner.Api
{
    public class SdImageSensor
    {
        [JsonConstructor]
        public SdImageSensor(int index, double targetDistance, double targetHeight, double rotation,
            double horizontalFov,
            double verticalFov)
        {
            // Values are stored exactly as given, with no range checks, so a negative distance or
            // a zero field of view passes through unchanged.
            Index = index;
            TargetDistance = targetDistance;
            TargetHeight = targetHeight;
            Rotation = rotation;
            HorizontalFov = horizontalFov;
            VerticalFov = verticalFov;
        }

        public int Index { get; }
        public double TargetDistance { get; }
        public double TargetHeight { get; }
        public double Rotation { get; }
        public double HorizontalFov { get; }
        public double VerticalFov { get; }
    }
}
