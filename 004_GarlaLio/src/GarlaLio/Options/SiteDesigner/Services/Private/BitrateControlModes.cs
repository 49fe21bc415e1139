/*
 * Supplies three fixed bitrate control mode strings through static read-only properties; each
 * getter returns its literal.
 */
namespace GarlaLio.Options.SiteDesigner.Services.Private
{
    [System.ComponentModel.Localizable(false)]
    internal class BitrateControlModes
    {
        public static string Average { get { return "AverageBitRate"; } }
        public static string Variable { get { return "VariableBitRate"; } }
        public static string Constant { get { return "ConstantBitRate"; } }
    }
}
