using System.Runtime.Serialization;

namespace Telvonex.OptimizerCommon.Vapix.Applications
{
    /// <summary>
    /// Acap status. Indicates if ACAP is running or not.
    /// </summary>
    public enum Status
    {
        /// <summary>
        /// ACAP is running
        /// </summary>
        [EnumMember(Value = "Running")]
        Running,
        /// <summary>
        /// ACAP is stopped.
        /// </summary>
        [EnumMember(Value = "Stopped")]
        Stopped,
        /// <summary>
        /// ACAP status is not reported. This value is valid for devices with firmwares that don't support the OVC API. ACAP is regarded as running.
        /// </summary>
        [EnumMember(Value = "Idle")]
        Idle
    }
}
