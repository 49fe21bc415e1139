using System.Runtime.Serialization;

namespace Telvonex.Osc.Data
{
    /// <summary>
    /// Different JSON varible types
    /// </summary>
    public enum JsonVariableFormat
    {
        /// <summary>
        /// Unknown
        /// </summary>
        Unknown,

        /// <summary>
        /// String
        /// </summary>
        [EnumMember(Value = "string")]
        String,

        /// <summary>
        /// Integer
        /// </summary>
        [EnumMember(Value = "integer")]
        Integer,

        /// <summary>
        /// Fraction
        /// </summary>
        [EnumMember(Value = "fraction")]
        Fraction,

        /// <summary>
        /// Exponent
        /// </summary>
        [EnumMember(Value = "exponent")]
        Exponent,

        /// <summary>
        /// Boolean
        /// </summary>
        [EnumMember(Value = "boolean")]
        Boolean,

        /// <summary>
        /// Null
        /// </summary>
        [EnumMember(Value = "null")]
        Null,

        /// <summary>
        /// Array
        /// </summary>
        [EnumMember(Value = "array")]
        Array,

        /// <summary>
        /// Object
        /// </summary>
        [EnumMember(Value = "object")]
        Object,

        /// <summary>
        /// Object kept as a string
        /// </summary>
        [EnumMember(Value = "objectString")]
        ObjectString,
    }
}
