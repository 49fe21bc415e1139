/*
 * Wraps a user-installed Feature and reads Name and NiceName live from it. Construction always
 * marks it as type User and Enabled. Its hash string is the name, so its Id equals that of any
 * feature with the same name.
 */
using Telvonex.Osc.Data;

namespace GarlaLio.Manager.Data
{
    internal class PostinstalledOscFeature : BaseOscFeature
    {
        public PostinstalledOscFeature(Feature feature)
        {
            Feature = feature;
            Type = OscFeatureType.User;
            Status = OscFeatureStatus.Enabled;
        }

        public Feature Feature { get; }

        public override string Name
        {
            get { return Feature.Name; }
        }

        public override string NiceName
        {
            get { return Feature.NiceName; }
        }

        protected override string GetHashString()
        {
            return Name;
        }
    }
}
