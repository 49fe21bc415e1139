/*
 * Supplies the fixed string values of three bitrate control modes as static read-only properties,
 * so callers compare or set mode values without repeating the literals.
 */
namespace GarlaLio.Options.SiteDesigner.Services
{
    using System.ComponentModel;

    [Localizable(false)]
    internal class BitrateControlModes
    {
        public static string Average
        {
            get
            {
                return "AverageBitRate";
            }
        }

        public static string Variable
        {
            get
            {
                return "VariableBitRate";
            }
        }

        public static string Constant
        {
            get
            {
                return "ConstantBitRate";
            }
        }
    }
}
