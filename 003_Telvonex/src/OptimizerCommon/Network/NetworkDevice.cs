/*
 * Holds the connection settings for one device: host, credentials, HTTP and HTTPS ports and
 * security flags. DeviceDriver reads them on every request to build the URI, the credential cache
 * and the certificate checks. The setters are private, so the values are fixed after construction.
 */
namespace Telvonex.OptimizerCommon.Network
{
    internal class NetworkDevice
    {
        public NetworkDevice(
            string host,
            string userName,
            string password,
            int httpPort,
            int httpsPort,
            SecurityOptions securityOptions)
        {
            Host = host;
            UserName = userName;
            Password = password;
            HttpPort = httpPort;
            HttpsPort = httpsPort;
            this.SecurityOptions = securityOptions;
        }

        public string Host { get; private set; }

        public string UserName { get; private set; }

        public string Password { get; private set; }

        public int HttpPort { get; private set; }

        public int HttpsPort { get; private set; }

        public SecurityOptions SecurityOptions { get; private set; }
    }
}
