/*
 * Exposes optional features as read-only static switches, each read from a named DWORD under one
 * machine-wide registry key through a shared RegistryService. Getters read the registry on every
 * access, so a changed value applies at the next read. A missing key, a missing value or a read
 * error gives false.
 */
using Telvonex.OptimizerCommon.Util;

namespace Telvonex.OptimizerCommon
{
    /// <summary>
    /// Feature flags are the flags that could be enable/disable certain features of the plugin.
    /// </summary>
    internal class FeatureFlags
    {
        private static IRegistryService registryService = new RegistryService(@"SOFTWARE\Telvonex Communications\TELVONEX Optimizer for Milestone XProtect\Features");
        public static bool PasswordManager
        {
            get { return registryService.ReadBool("PasswordManager", false); }
        }


        public static bool PtzAutotracking
        {
            get { return registryService.ReadBool("PtzAutotracking", false); }
        }


        public static bool SpeakerManager
        {
            get { return registryService.ReadBool("SpeakerManager", false); }
        }

        public static bool LpvSearch
        {
            get { return registryService.ReadBool("LpvSearch", false); }
        }

        public static bool DirectDeviceConnection
        {
            get { return registryService.ReadBool("DirectDeviceConnection", false); }
        }
        
        public static bool TelvonexWebViewPlugin
        {
            // The registry value name here drops the Plugin suffix that the property name carries.
            get { return registryService.ReadBool("TelvonexWebView", false); }
        }
    }
}
