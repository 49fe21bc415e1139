/*
 * Camera item that adds a recording setting to SdItem. Json.NET matches JSON keys to the
 * constructor parameters and passes the nine shared values up to SdItem.
 */
using Newtonsoft.Json;

namespace GarlaLio.Options.SiteDesigner.Api
{
    public class SdCamera : SdItem
    {
        [JsonConstructor]
        public SdCamera(string id, string revision, string description, string name, int quantity,
            string modelName, string productVariantName, string modelShortName, int piaId,
            SdRecording recording) : base(id, revision, description, name, quantity, modelName,
            productVariantName, modelShortName, piaId)
        {
            Recording = recording;
        }

        public SdRecording Recording { get; }
    }
}
