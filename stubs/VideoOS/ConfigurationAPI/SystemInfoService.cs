// Stand-in for the host SDK's system information service of the configuration API (namespace
// VideoOS.ConfigurationAPI): the kind of installation, read from the site file (stubs/site.json).
using System;
using System.Linq;
using VideoOS.Platform;

namespace VideoOS.ConfigurationAPI
{
    /// <summary>Facts about the installation the client is logged in to.</summary>
    public static class SystemInfoService
    {
        /// <summary>How the installation's servers are spread over computers.</summary>
        public enum ServerType
        {
            Unknown = 0,
            /// <summary>The management server and all recording servers run on one computer.</summary>
            SingleComputer,
            /// <summary>The servers run on more than one computer.</summary>
            Distributed
        }

        /// <summary>SingleComputer when every server of the site has the management server's host name.</summary>
        public static ServerType GetServerType()
        {
            var site = StubSite.Current;
            var host = site?.ManagementServer?.HostName;
            if (string.IsNullOrEmpty(host)) return ServerType.Unknown;
            return site.AllServers.All(s => string.Equals(s.HostName, host, StringComparison.OrdinalIgnoreCase))
                ? ServerType.SingleComputer
                : ServerType.Distributed;
        }
    }
}
