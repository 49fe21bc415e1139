/*
 * Represents a design item that groups several cameras, kept as two lists (sensor units and analog
 * cameras), and exposes them as one sequence through Cameras.
 */
using System.Collections.Generic;
using System.Linq;

namespace GarlaLio.Options.SiteDesigner.Api
{
    public class SdMultiChannelCamera : SdItem
    {
        private readonly List<SdCamera> _sensorUnits;
        private readonly List<SdCamera> _analogCameras;

        public SdMultiChannelCamera(string id,
            string revision,
            string description,
            string name,
            int quantity,
            string modelName,
            string productVariantName,
            string modelShortName,
            int piaId,
            List<SdCamera> sensorUnits,
            List<SdCamera> analogCameras)
            : base(id, revision, description, name, quantity, modelName, productVariantName, modelShortName, piaId)
        {
            _sensorUnits= sensorUnits;
            _analogCameras = analogCameras;
        }

        /// <summary>
        /// Sensor units come first, then analog cameras, and a null list counts as empty. Concat is
        /// deferred, so the sequence reflects the contents of both lists at the time it is
        /// enumerated.
        /// </summary>
        public IEnumerable<SdCamera> Cameras => (_sensorUnits ?? new List<SdCamera>()).Concat(_analogCameras ?? new List<SdCamera>());
    }
}
