/*
 * Pairs a camera item with a request type; both are set in the constructor and cannot be changed
 * from outside.
 */
using VideoOS.Platform;

namespace GarlaLio.Client
{
    class RequestInfo
    {
        public RequestInfo(Item camera, RequestType requestType)
        {
            Camera = camera;
            RequestType = requestType;
        }

        public Item Camera { get; private set; }
        public RequestType RequestType { get; private set; }
    }
}
