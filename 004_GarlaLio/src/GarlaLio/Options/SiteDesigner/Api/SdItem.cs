/*
 * Immutable base record for a designed device, holding identity, naming, quantity and product
 * fields. Json.NET builds it through the marked constructor, and SdCamera and its subclasses pass
 * their shared fields up to it.
 */
using Newtonsoft.Json;

namespace GarlaLio.Options.SiteDesigner.Api
{
    public class SdItem
    {
        [JsonConstructor]
        public SdItem(string id, string revision, string description, string name, int quantity,
            string modelName, string productVariantName, string modelShortName, int piaId)
        {
            Id = id;
            Revision = revision;
            Description = description;
            Name = name;
            Quantity = quantity;
            ModelName = modelName;
            ProductVariantName = productVariantName;
            // The JSON key modelShortName is exposed as ShortName, so the property name differs
            // from the serialized one.
            ShortName = modelShortName;
            PiaId = piaId;
        }

        public string Id { get; }
        public string Revision { get; }
        public string Description { get; }
        public string Name { get; }
        public int Quantity { get; }
        public string ModelName { get; }
        public string ProductVariantName { get; }
        public string ShortName { get; }
        public int PiaId { get; }
    }
}
