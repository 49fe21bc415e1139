/*
 * Immutable installation point with a height, ids, a geographic location and its image sensors,
 * created by Json.NET through the marked constructor.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace GarlaLio.Options.SiteDesigner.Api
{
    public class SdInstallationPoint
    {
        [JsonConstructor]
        public SdInstallationPoint(double height, string id, string itemId, SdGeoLocation location,
            List<SdImageSensor> imageSensors)
        {
            Height = height;
            Id = id;
            ItemId = itemId;
            Location = location;
            // The list reference is stored, not copied, so it can still be changed through the
            // get-only property. It is null if the JSON omits the key.
            ImageSensors = imageSensors;
        }

        public double Height { get; }
        public string Id { get; }
        public string ItemId { get; }
        public SdGeoLocation Location { get; }
        public List<SdImageSensor> ImageSensors { get; }
    }
}
