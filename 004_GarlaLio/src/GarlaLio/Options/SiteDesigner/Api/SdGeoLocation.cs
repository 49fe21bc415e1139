/*
 * Immutable latitude and longitude pair, read from the JSON keys lat and lng, which match the
 * constructor parameter names.
 */
using Newtonsoft.Json;

namespace GarlaLio.Options.SiteDesigner.Api
{
    public class SdGeoLocation
    {
        [JsonConstructor]
        public SdGeoLocation(double lat, double lng)
        {
            Latitude = lat;
            Longitute = lng;
        }

        public double Latitude { get; }
        public double Longitute { get; }
    }
}
