using System.Runtime.Serialization;

namespace Telvonex.Osc.Data
{
    /// <summary>
    /// Mapping of Telvonex feature usage.
    /// </summary>
    public enum FeatureStatus
    {
        /// <summary>
        /// Supported and enabled.
        /// </summary>
        [EnumMember(Value = "enabled")]
        Enabled,

        /// <summary>
        /// Supported but disabled.
        /// </summary>
        [EnumMember(Value = "disabled")]
        Disabled,
    }
}
