using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Telvonex.OptimizerCommon.RoleSettings
{
    /// <summary>
    /// A feature that role settings can allow or deny per role.
    /// </summary>
    internal class Feature
    {
        public Feature(string id, string text, bool isPermanent = false)
        {
            Id = id;
            Text = text;
            IsPermanent = isPermanent;
        }

        /// <summary>
        /// Key stored in the role settings.
        /// </summary>
        public string Id { get; }

        /// <summary>
        /// Name shown to the administrator and written to the log.
        /// </summary>
        public string Text { get; }

        /// <summary>
        /// A permanent feature is always enabled; role settings cannot switch it off.
        /// </summary>
        public bool IsPermanent { get; }

        public override string ToString() => Text;
    }

    /// <summary>
    /// The features of the on-screen controls that role settings govern.
    /// </summary>
    [Localizable(false)]
    internal static class Features
    {
        public static readonly Feature OperatorControlsPtzCtrlFeatures = new Feature("OperatorControlsPtzCtrlFeatures", "Operator controls: PTZ control features");
        public static readonly Feature OperatorControlsRemoteFocus = new Feature("OperatorControlsRemoteFocus", "Operator controls: remote focus");
        public static readonly Feature OperatorControlsDynamicFeatures = new Feature("OperatorControlsDynamicFeatures", "Operator controls: camera-defined features");
        public static readonly Feature OperatorControlsTemperatureMeasurement = new Feature("OperatorControlsTemperatureMeasurement", "Operator controls: temperature measurement");

        private static readonly Feature[] all =
        {
            OperatorControlsPtzCtrlFeatures,
            OperatorControlsRemoteFocus,
            OperatorControlsDynamicFeatures,
            OperatorControlsTemperatureMeasurement
        };

        /// <summary>
        /// Features that role settings can switch.
        /// </summary>
        public static IEnumerable<Feature> GetFeatures() => all.Where(f => !f.IsPermanent);

        /// <summary>
        /// Features that are always enabled.
        /// </summary>
        public static IEnumerable<Feature> GetPermanentFeatures() => all.Where(f => f.IsPermanent);
    }
}
