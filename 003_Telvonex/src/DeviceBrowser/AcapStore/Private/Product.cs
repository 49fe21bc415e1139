using Newtonsoft.Json;

namespace Telvonex.DeviceBrowser.AcapStore.Private
{
    /// <summary>
    /// Acap product.
    /// </summary>
    internal class Product
    {
        /// <summary>
        /// Id.
        /// </summary>
        [JsonProperty("piaId")]
        public int Id { get; set; }
        /// <summary>
        /// Model name.
        /// </summary>
        [JsonProperty("name")]
        public string ModelName { get; set; }
    }
}
