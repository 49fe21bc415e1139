/*
 * Wraps a preinstalled FeatureGroup, taking Name and NiceName from it. The name-based Id comes
 * from the base class, and construction sets type PreInstalled.
 */
using Telvonex.Osc.Data;

namespace GarlaLio.Manager.Data
{
    internal class PreinstalledOscFeature : BaseOscFeature
    {
        public PreinstalledOscFeature(FeatureGroup featureGroup)
        {
            FeatureGroup = featureGroup;
            Type = OscFeatureType.PreInstalled;
            // Any group status other than Enabled maps to Disabled, so Undetermined is never set
            // here.
            Status = FeatureGroup.Status == Telvonex.Osc.Data.FeatureStatus.Enabled ? OscFeatureStatus.Enabled : OscFeatureStatus.Disabled;
        }

        public FeatureGroup FeatureGroup { get; }

        public override string Name
        {
            get { return FeatureGroup.Name; }
        }

        public override string NiceName
        {
            get { return FeatureGroup.NiceName; }
        }
    }
}
