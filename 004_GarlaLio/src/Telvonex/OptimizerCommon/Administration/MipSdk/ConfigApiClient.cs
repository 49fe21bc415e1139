using System;
using Telvonex.LoggerRegistryConfig;
using VideoOS.ConfigurationAPI;
using VideoOS.Platform.Login;
using VideoOS.Platform.Proxy.ConfigApi;

namespace Telvonex.OptimizerCommon.Administration.MipSdk
{
    /// <summary>
    /// Client of a management server's configuration API, using the login of the running client
    /// (no explicit login). Set ServerAddress and Serverport, call Initialize, then read and write
    /// items; Close drops the connection.
    /// </summary>
    public class ConfigApiClient
    {
        #region Variables

        private IConfigurationService configurationService;

        #endregion

        #region Properties

        /// <summary>
        /// Host name of the management server, also the key of its login settings.
        /// </summary>
        public string ServerAddress { get; set; }

        /// <summary>
        /// Port of the management server; 0 means no explicit port.
        /// </summary>
        public int Serverport { get; set; }

        public bool Connected => configurationService != null;

        #endregion

        #region Methods

        /// <summary>
        /// Connects to the configuration API of ServerAddress:Serverport with the cached login of
        /// that server.
        /// </summary>
        /// <exception cref="UriFormatException">The server address is empty or malformed.</exception>
        public void Initialize()
        {
            if (string.IsNullOrWhiteSpace(ServerAddress))
            {
                throw new UriFormatException("No server address set");
            }

            string url = Serverport == 0 ? ServerAddress : $"{ServerAddress}:{Serverport}";
            configurationService = CreateClientProxy(url, LoginSettingsCache.GetLoginSettings(ServerAddress));
        }

        /// <summary>
        /// Opens the configuration API at url ("host" or "host:port") for the given login.
        /// </summary>
        public IConfigurationService CreateClientProxy(string url, LoginSettings loginSettings)
        {
            if (loginSettings == null)
            {
                Log.Debug("No login settings cached for {0}", url);
            }

            return ConfigurationServiceHost.Open(url);
        }

        public ConfigurationItem GetItem(string path)
        {
            return Service.GetItem(path);
        }

        public ConfigurationItem[] GetChildItems(string path)
        {
            return Service.GetChildItems(path);
        }

        public ValidateResult ValidateItem(ConfigurationItem item)
        {
            return Service.ValidateItem(item);
        }

        public ValidateResult SetItem(ConfigurationItem item)
        {
            return Service.SetItem(item);
        }

        /// <summary>
        /// On an item gives the method's form (InvokeInfo); on a filled form runs the method and
        /// gives its InvokeResult.
        /// </summary>
        public ConfigurationItem InvokeMethod(ConfigurationItem item, string methodId)
        {
            return Service.InvokeMethod(item, methodId);
        }

        public void Close()
        {
            configurationService = null;
        }

        private IConfigurationService Service
        {
            get
            {
                if (configurationService == null)
                {
                    throw new InvalidOperationException("ConfigApiClient is not initialized");
                }

                return configurationService;
            }
        }

        #endregion
    }
}
