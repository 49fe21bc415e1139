using System.Runtime.Serialization;

namespace Telvonex.OptimizerCommon.Vapix.Applications
{
    /// <summary>
    /// License status. See documentation for more details.
    /// </summary>
    public enum LicenseStatus
    {
        /// <summary>
        /// License is valid.
        /// </summary>
        [EnumMember(Value = "Valid")]
        Valid,
        /// <summary>
        /// License is invalid, e.g. The license has expired.
        /// </summary>
        [EnumMember(Value = "Invalid")]
        Invalid,
        /// <summary>
        /// License missing, license is required to run the ACAP.
        /// </summary>
        [EnumMember(Value = "Missing")]
        Missing,
        /// <summary>
        /// Custom license.
        /// </summary>
        [EnumMember(Value = "Custom")]
        Custom,
        /// <summary>
        /// License status is not reported. ACAP is either non-licensed or an old legacy ACAP that require 
        /// custom license implementation by developer.
        /// </summary>
        [EnumMember(Value = "None")]
        None
    }
}
