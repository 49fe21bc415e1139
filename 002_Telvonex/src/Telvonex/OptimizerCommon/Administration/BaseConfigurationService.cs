using System;
using System.Linq;
using Telvonex.LoggerRegistryConfig;
using VideoOS.ConfigurationAPI;
using VideoOS.Platform;
using VideoOS.Platform.Login;
using VideoOS.Platform.Proxy.ConfigApi;
using VideoOS.Platform.Util;

namespace Telvonex.OptimizerCommon.Administration
{
    /// <summary>
    /// Lazily creates one configuration API proxy for the master site. Wraps method-info fetches,
    /// invocations and parameter setting.
    /// </summary>
    class BaseConfigurationService
    {
        #region Variables

        private IConfigurationService configurationService;
        private MipSdk.ConfigApiClient configApiClient;

        #endregion

        #region Constructor

        public BaseConfigurationService()
        {
            configApiClient = new MipSdk.ConfigApiClient();
        }

        /// <summary>
        /// A service for the given site's management server (null: the master site).
        /// </summary>
        protected BaseConfigurationService(ServerId serverId) : this()
        {
            ServiceSiteId = serverId;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The site this service talks to; null for the master site.
        /// </summary>
        protected ServerId ServiceSiteId { get; }

        /// <summary>
        /// Gets the current ConfigurationService for the master site
        /// </summary>
        /// <returns>ConfigurationService object</returns>
        protected IConfigurationService ConfigurationService
        {
            get
            {
                // The proxy is cached for the life of this instance. A master-site change after
                // first access is not picked up.
                if (configurationService == null)
                {
                    var serverId = ServiceSiteId ?? EnvironmentManager.Instance.MasterSite?.ServerId;
                    if (serverId == null)
                        throw new Exception("No master site found"); 
                    
                    string address = serverId.ServerHostname;
                    int port = serverId.Serverport;
                    // Port 0 means no explicit port. For example, host "mgmt" with port 8080 gives
                    // "mgmt:8080", and with port 0 gives "mgmt".
                    string url = port == 0 ? address : $"{address}:{port}";

                    // Login settings are looked up by bare host name, without the port.
                    var loginSettings = LoginSettingsCache.GetLoginSettings(address);
                    configurationService = this.configApiClient.CreateClientProxy(url, loginSettings);

                    // The field stays null here, so the next access tries again.
                    if (configurationService == null)
                        throw new Exception("ConfigurationService is null");
                }

                return configurationService;
            }
        }

        #endregion

        #region methods

        /// <summary>
        /// Set a property with a value in a ConfigurationItem that should be a method or MethodInfo
        /// </summary>
        /// <param name="methodInfo"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        protected void SetParameter(ConfigurationItem methodInfo, string key, string value)
        {
            // Try to get the property by key
            var property = methodInfo.Properties.FirstOrDefault((p) => p.Key == key);

            if (property == null)
                throw new Exception($"Property {key} not found in method \"{methodInfo.DisplayName}\"");

            // Set the value depending on the type of value in the property
            switch (property.ValueType)
            {
                // Only String and Enum properties can be set. Any other type throws
                // NotImplementedException.
                case "String":
                    property.Value = value;
                    break;

                case "Enum":
                    // Enum values arrive as display names and are stored as their keys.
                    property.Value = GetEnumKeyFromName(property, value);
                    break;

                default:
                    throw new NotImplementedException($"Value type {property.ValueType} for property {property.DisplayName} not supported");
            }
        }

        /// <summary>
        /// Translate a value set in the ValueType(Enum).Value property from the name (used by non-English administrators)
        /// to the key (used internally).
        /// This is needed since the methods the API sends us is in the administrators language.
        /// </summary>
        /// <param name="property">Property to match from</param>
        /// <param name="name">Name of the enum value</param>
        /// <returns>Key for the enum value</returns>
        protected string GetEnumKeyFromName(Property property, string name)
        {
            // Exact, case-sensitive match on the name. The first match wins and its Value (the
            // key) is returned.
            var valueType = property.ValueTypeInfos.FirstOrDefault((vt) => vt.Name == name);
            if (valueType == null)
                throw new Exception($"Enum value {name} not found in property {property.DisplayName}");

            return valueType.Value;
        }

        /// <summary>
        /// Invoke a method on the configuration API
        /// </summary>
        /// <param name="item">ConfigurationItem to invoke method on</param>
        /// <param name="methodId">Method ID (see MethodIds.cs)</param>
        /// <param name="getInfo">If this is one of the "get info" methods, we should not check the result state</param>
        /// <returns>ConfigurationItem result of the method invocation</returns>
        protected ConfigurationItem InvokeMethod(ConfigurationItem item, string methodId, bool getInfo = false)
        {
            // Get the method info (this doesnt actually invoke the method) (see MethodIds.cs for ID's)
            var methodInfo = ConfigurationService.GetMethodInfo(methodId);

            if (methodInfo == null)
                throw new Exception("MethodInfo is null");

            // Invoke the method (may lead to changes depending on the method)
            var result = ConfigurationService.InvokeMethod(item, methodInfo.MethodId);

            // If this is supposed to be one of the "info" methods, we should not check the "result state"
            if (!getInfo)
            {
                // Info calls skip these checks, so their result may be returned as null.
                if (result == null)
                    throw new Exception("Result is null");


                // Check for a failed state
                var state = result.Properties.FirstOrDefault((p) => p.Key == "State");
                // A result without a State property counts as success. Any other state value
                // throws with that value in the message.
                if (state != null && state.Value != "Success")
                    throw new Exception($"Operation failed: {state.Value}");
            }

            return result;
        }

        /// <summary>
        /// Invoke a method on the configuration API of a site: the first step (getInfo) gives the
        /// method's form, the next steps pass the filled form and check the result state.
        /// </summary>
        /// <param name="siteId">Site to invoke on: this service's site</param>
        /// <param name="timeout">Longest wait for the answer; none when null</param>
        protected ConfigurationItem InvokeMethod(ServerId siteId, ConfigurationItem item, string methodId, bool getInfo = true, TimeSpan? timeout = null)
        {
            if (siteId != ServiceSiteId)
                throw new ArgumentException("The site is not the site of this service", nameof(siteId));

            if (timeout == null)
                return InvokeMethod(item, methodId, getInfo);

            var task = System.Threading.Tasks.Task.Run(() => InvokeMethod(item, methodId, getInfo));
            if (!((IAsyncResult)task).AsyncWaitHandle.WaitOne(timeout.Value))
                throw new TimeoutException($"Method {methodId} did not answer within {timeout.Value}");

            return task.GetAwaiter().GetResult();
        }

        /// <summary>
        /// The value of the item's property with that key, or null when the item has no such property.
        /// </summary>
        protected string GetStringValueFromKey(ConfigurationItem item, string key)
        {
            return item.Properties.FirstOrDefault((p) => p.Key == key)?.Value;
        }

        #endregion
    }
}
