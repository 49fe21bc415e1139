using System.Runtime.Serialization;

namespace Telvonex.OptimizerCommon.Vapix.PackageManagement
{
    /// <summary>
    /// State of ACAP: active, inactive or failed.
    /// </summary>
    internal enum State
    {
        /// <summary>
        /// Started
        /// </summary>
        [EnumMember(Value = "active")]
        Active,
        /// <summary>
        /// The EnumMember value "inactive" must match the device's lowercase JSON string exactly.
        /// </summary>
        [EnumMember(Value = "inactive")]
        Inactive,
        /// <summary>
        /// A failed ACAP, matched from the lowercase string "failed".
        /// </summary>
        [EnumMember(Value = "failed")]
        Failed
    }
}
