namespace Telvonex.Osc.Data
{
    /// <summary>
    /// Error code
    /// </summary>
    public enum ErrorCode
    {
        /// <summary>
        /// Raised when there is no memory available or when memory could not be allocated.
        /// </summary>
        OutOfMemory = 1001,

        /// <summary>
        /// In a "get" request, the query is not understood or the device is unable to process the request
        /// - for instance, the query may request a parameter that has not been specified, a voltage value that cannot be achieved, or it may request a stream with an invalid stream parameter.
        /// </summary>
        CgiRequestError = 1002,

        /// <summary>
        /// In a "set" or "update" request, the query is not understood or the device is unable to process the request - for instance, it may try to set an invalid value or name/value pair.
        /// </summary>
        InvalidCgiRequest = 1003,

        /// <summary>
        /// Raised when there is a metadata database error, e.g. error opening database file.
        /// </summary>
        DatabaseError = 2001,

        /// <summary>
        /// Raised when file with locale is invalid, e.g. file is missing, filename can not be read, not an utf-8 file or element type and/or tag attribute is not following standard.
        /// </summary>
        InvalidLocale = 2002,

        /// <summary>
        /// Raised when HTTP body is not a valid JSON payload, e.g. incorrectly encoded, missing or invalid required key-value pair(s).
        /// </summary>
        InvalidJson = 2003,

        /// <summary>
        /// Raised when the client requests a version of the API that is not supported, e.g. the client tries to use v2.0 of the OSC API, but the server supports no more than version 1.x.
        /// </summary>
        UnsupportedApiVersion = 2004,

        /// <summary>
        /// Raised when the device could not read or apply its own feature configuration.
        /// </summary>
        DeviceConfigurationFailed = 2005,

        /// <summary>
        /// Unspecific internal error, raised when an unidentified or unexpected error occurs.
        /// </summary>
        InternalError = 9999,
    }
}
