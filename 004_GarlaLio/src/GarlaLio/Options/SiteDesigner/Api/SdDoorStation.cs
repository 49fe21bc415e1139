/*
 * Door station that adds no data of its own: its constructor forwards every argument to SdCamera,
 * so it gets a distinct type while keeping all camera fields.
 */
using Newtonsoft.Json;

namespace GarlaLio.Options.SiteDesigner.Api
{
    public class SdDoorStation : SdCamera
    {
        [JsonConstructor]
        public SdDoorStation(string id, string revision, string description, string name, int quantity,
            string modelName, string productVariantName, string modelShortName, int piaId,
            SdRecording recording) : base(id, revision, description, name, quantity, modelName,
            productVariantName, modelShortName, piaId, recording)
        {
        }
    }
}
