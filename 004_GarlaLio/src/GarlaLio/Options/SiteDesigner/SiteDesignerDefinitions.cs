using System.ComponentModel;

namespace GarlaLio.Options.SiteDesigner
{
    /// <summary>
    /// Commonly used definitions
    /// </summary>
    internal class SiteDesignerDefinitions
    {
        /// <summary>
        /// String format for storage retention label
        /// e.g: "Keep recordings for 10 days"
        /// </summary>
        [Localizable(false)]
        public const string StorageNameFormatString = "Keep recordings for {0} days";
    }
}
