/*
 * Groups a design's device lists by category and exposes them as one flat sequence. Json.NET fills
 * the constructor from keys named like its parameters. Encoders and main units are merged into a
 * single multi-channel list, and Devices chains every list in a fixed order.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace GarlaLio.Options.SiteDesigner.Api
{
    public class SdItems
    {
        private readonly List<SdCamera> cameras;
        private readonly List<SdDoorStation> doorStations;
        private readonly List<SdItem> physicalAccessControllers;
        private readonly List<SdItem> radars;
        private readonly List<SdSpeaker> speakers;
        private readonly List<SdItem> decoders;
        private readonly List<SdItem> peopleCounters;
        private readonly List<SdMultiChannelCamera> multiChannelCameras;

        [JsonConstructor]
        public SdItems(List<SdCamera> cameras, List<SdMultiChannelCamera> encoders,
            List<SdMultiChannelCamera> mainUnits,
            List<SdSpeaker> speakers, List<SdDoorStation> doorStations, List<SdItem> physicalAccessControllers,
            List<SdItem> radars, List<SdItem> decoders, List<SdItem> peopleCounters)
        {
            this.cameras = cameras;
            this.speakers = speakers;
            this.doorStations = doorStations;
            this.physicalAccessControllers = physicalAccessControllers;
            this.radars = radars;
            this.decoders = decoders;
            this.peopleCounters = peopleCounters;
            // Concat checks its arguments at once, so a null encoders or mainUnits throws
            // ArgumentNullException here. Both keys must therefore be present, and encoders come
            // before main units in the merged list.
            multiChannelCameras = encoders.Concat(mainUnits).ToList();
        }

        /// <summary>
        /// The explicit SdItem type argument upcasts the SdCamera list so the other lists can be
        /// appended. Any null list makes reading this property throw, and items that appear in two
        /// lists appear twice.
        /// </summary>
        public IEnumerable<SdItem> Devices => cameras
            .Concat<SdItem>(multiChannelCameras)
            .Concat(speakers)
            .Concat(doorStations)
            .Concat(physicalAccessControllers)
            .Concat(radars)
            .Concat(decoders)
            .Concat(peopleCounters);
    }
}
