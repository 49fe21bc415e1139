namespace Telvonex.Osc.Data
{
    /// <summary>
    /// Media feed feature group loading status.
    /// </summary>
    public enum LoadingStatus
    {
        /// <summary>
        /// Could not be determined.
        /// </summary>
        Unknown,

        /// <summary>
        /// Loading.
        /// </summary>
        Loading,

        /// <summary>
        /// Ok.
        /// </summary>
        Ok,

        /// <summary>
        /// Updating.
        /// </summary>
        Updating,

        /// <summary>
        /// Error.
        /// </summary>
        Error,
    }
}
