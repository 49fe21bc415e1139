using System.Runtime.Serialization;

namespace Telvonex.Osc.Data
{
    /// <summary>
    /// Parameter type for this feature.
    /// </summary>
    public enum ParameterType
    {
        /// <summary>
        /// Unknown parameter type.
        /// </summary>
        Unknown,

        /// <summary>
        /// Fixed value data type.
        /// </summary>
        [EnumMember(Value = "fixed")]
        Fixed,

        /// <summary>
        /// Int range data type.
        /// </summary>
        [EnumMember(Value = "range")]
        Range,

        /// <summary>
        /// Multiple options data type.
        /// </summary>
        [EnumMember(Value = "multiOptions")]
        MultiOptions,

        /// <summary>
        /// String data type.
        /// </summary>
        [EnumMember(Value = "string")]
        String,

        /// <summary>
        /// Context data type.
        /// </summary>
        [EnumMember(Value = "context")]
        Context,

        /// <summary>
        /// Key only data type.
        /// </summary>
        [EnumMember(Value = "keyOnly")]
        KeyOnly,

        /// <summary>
        /// Toggle state data type.
        /// </summary>
        [EnumMember(Value = "toggleState")]
        ToggleState,

        /// <summary>
        /// Coordinate data type.
        /// </summary>
        [EnumMember(Value = "coordinate")]
        Coordinate,
    }
}
