/*
 * Defines the per-frame overlay payload and two JSON shapes that Newtonsoft's attribute mapping
 * fills from autotracking metadata. The first is a trigger zone with a flat polygon array. The
 * second is a tracked object with a box and a tracking flag.
 */
namespace GarlaLio.PtzAutotracking.Shapes
{
    using System.Collections.Generic;

    using GarlaLio.PtzAutotracking.Overlay;

    using Newtonsoft.Json;

    public class MetadataData
    {
        public MetadataData()
        {
            this.ObjectData = new List<ShapeData>();
        }

        public List<ShapeData> ObjectData { get; set; }

        /// <summary>
        /// True when at least one object in the frame has its tracking flag set.
        /// </summary>
        public bool Tracking { get; set; }

        /// <summary>
        /// Set only when Tracking is true; otherwise it stays 0.
        /// </summary>
        public int TrackedObjectId { get; set; }
    }

    public class TriggerZone
    {
        [JsonProperty(PropertyName = "polygon")]
        public double[] Polygons { get; set; }

        [JsonProperty(PropertyName = "ProfileId")]
        public int ProfileId { get; set; }

        [JsonProperty(PropertyName = "ZoneType")]
        public int ZoneType { get; set; }

        /// <summary>
        /// As this is the only constructor, it is the one Json.NET has to use when ToObject builds
        /// a zone.
        /// </summary>
        public TriggerZone(int id, int zoneType, double[] polygonArray)
        {
            this.ProfileId = id;
            this.ZoneType = zoneType;
            this.Polygons = polygonArray;
        }
    }

    public class TrackingObject
    {
        [JsonProperty(PropertyName = "id")]
        public int Id { get; set; }

        [JsonProperty(PropertyName = "x")]
        public double XLocation { get; set; }

        [JsonProperty(PropertyName = "y")]
        public double YLocation { get; set; }

        [JsonProperty(PropertyName = "width")]
        public double Width { get; set; }

        [JsonProperty(PropertyName = "height")]
        public double Height { get; set; }

        [JsonProperty(PropertyName = "tracking")]
        public bool Tracking { get; set; }
    }
}
