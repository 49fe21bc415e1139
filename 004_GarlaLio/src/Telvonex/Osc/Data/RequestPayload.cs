using System.Runtime.Serialization;

namespace Telvonex.Osc.Data
{
    /// <summary>
    /// JSON type payloads.
    /// </summary>
    public enum RequestPayload
    {
        /// <summary>
        /// BINARY
        /// </summary>
        [EnumMember(Value = "BINARY")]
        BINARY,

        /// <summary>
        /// JSON
        /// </summary>
        [EnumMember(Value = "JSON")]
        JSON,

        /// <summary>
        /// SOAP
        /// </summary>
        [EnumMember(Value = "SOAP")]
        SOAP,

        /// <summary>
        /// XML
        /// </summary>
        [EnumMember(Value = "XML")]
        XML,
    }

    /// <summary>
    /// HTTP request types.
    /// </summary>
    public enum RequestType
    {
        /// <summary>
        /// GET
        /// </summary>
        [EnumMember(Value = "GET")]
        GET,

        /// <summary>
        /// POST
        /// </summary>
        [EnumMember(Value = "POST")]
        POST,
    }
}
