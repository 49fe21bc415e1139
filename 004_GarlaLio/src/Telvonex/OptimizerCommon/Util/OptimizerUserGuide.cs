using System.ComponentModel;
using System.Globalization;

namespace Telvonex.OptimizerCommon.Util
{
    /// <summary>
    /// Where the Optimizer's user guide is read online.
    /// </summary>
    [Localizable(false)]
    internal static class OptimizerUserGuide
    {
        private static readonly IRegistryService registryService = new RegistryService(@"SOFTWARE\Telvonex Communications\TELVONEX Optimizer for Milestone XProtect");

        /// <summary>
        /// The guide address set at installation (registry value "UserGuideUrl"), with the user
        /// interface language added as "lang"; without a setting the guide page published with
        /// the installation on the management server.
        /// </summary>
        public static string GetOnlineGuideUrl()
        {
            string url = registryService.ReadString("UserGuideUrl", string.Empty);
            if (string.IsNullOrEmpty(url))
            {
                var serverUri = VideoOS.Platform.EnvironmentManager.Instance?.MasterSite?.ServerId?.Uri;
                url = (serverUri?.ToString() ?? string.Empty) + "installation/TELVONEX Optimizer/" + Definitions.OptimizerInstallerPage;
            }

            string separator = url.Contains("?") ? "&" : "?";
            return url + separator + "lang=" + CultureInfo.CurrentUICulture.Name;
        }
    }
}
