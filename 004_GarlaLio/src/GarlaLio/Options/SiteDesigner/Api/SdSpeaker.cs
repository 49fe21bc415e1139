/*
 * Speaker item with no members of its own; the marked constructor lets Json.NET build it by
 * passing every field straight to SdItem.
 */
using Newtonsoft.Json;

namespace GarlaLio.Options.SiteDesigner.Api
{
    public class SdSpeaker : SdItem
    {
        [JsonConstructor]
        public SdSpeaker(string id, string revision, string description, string name, int quantity, string modelName, string productVariantName, string modelShortName, int piaId)
            : base(id, revision, description, name, quantity, modelName, productVariantName, modelShortName, piaId)
        {
        }
    }
}
