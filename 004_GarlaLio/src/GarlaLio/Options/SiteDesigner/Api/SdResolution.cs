/*
 * Immutable width and height pair from the design data, with a compact text form.
 */
using Newtonsoft.Json;
using System.ComponentModel;

namespace GarlaLio.Options.SiteDesigner.Api
{
    [Localizable(false)]
    public class SdResolution
    {
        [JsonConstructor]
        public SdResolution(int horizontal,
            int vertical)
        {
            Horizontal = horizontal;
            Vertical = vertical;
        }

        public int Horizontal { get; }

        public int Vertical { get; }

        public override string ToString()
        {
            // Horizontal 1920 and Vertical 1080 give "1920x1080".
            return string.Format($"{Horizontal}x{Vertical}");
        }
    }
}
