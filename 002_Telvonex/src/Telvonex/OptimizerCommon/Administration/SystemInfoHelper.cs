using System;
using System.Linq;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Administration
{
    class SystemInfoHelper
    {
        #region static methods

        /// <summary>
        /// The product code is cast directly. A code with no matching ServerType member yields an
        /// unnamed enum value, not Unknown.
        /// </summary>
        public static ServerType GetServerType()
        {
            try
            {
                // Gets the typw of XProtect Installation. Kinda works but is a stupid way of doing it.
                return (ServerType)GetProductCode();
            }
            catch (MissingMethodException)
            {
                // Only a missing method maps to Unknown.
                return ServerType.Unknown;
            }
        }

        public static string GetProductVersion()
        {
            var server = GetServer();

            // Empty string when there is no configuration, no server item, or no ProductVersion
            // entry.
            if (server != null && server.Properties.ContainsKey("ProductVersion"))
            {
                return server.Properties["ProductVersion"];
            }

            return String.Empty;
        }

        /// <summary>
        /// Returns an int with the product code from System.License
        /// </summary>
        /// <returns>Int with product code</returns>
        private static int GetProductCode()
        {
            return EnvironmentManager.Instance.SystemLicense.ProductCode;
        }

        private static Item GetServer()
        {
            var config = Configuration.Instance;

            if (config == null)
            {
                return null;
            }

            // Only the first server item is read.
            var item = config.GetItemsByKind(Kind.Server).FirstOrDefault();

            return item;
        }

        #endregion
    }
}
