namespace GarlaLio.Client
{
    using VideoOS.Platform;

    /// <summary>
    /// holds the camera and the type of a request
    /// </summary>
    internal class RequestInfo
    {
        /// <summary>
        /// store the camera we are sending a request to.
        /// </summary>
        public RequestInfo(Item camera, RequestType requestType)
        {
            this.Camera = camera;
            this.RequestType = requestType;
        }

        /// <summary>
        /// The camera we will send the request to
        /// </summary>
        public Item Camera { get; private set; }

        /// <summary>
        /// store what type of request this is
        /// </summary>
        public RequestType RequestType { get; private set; }
    }
}
