/*
 * Supplies update locations that live on the management server the client is connected to. Each
 * URL joins the master site's server URI, a folder chosen by the constructor (regular or admin),
 * and a file name. IsDownloadAvailableAsync checks whether the version file can be fetched from
 * either folder and reports which one answered. Registry checks decide whether local upgrading is
 * supported on this machine at all.
 */
namespace GarlaLio.UpdateNotification
{
    using System;
    using System.ComponentModel;
    using System.Threading.Tasks;

    internal class LocalUpgradeService : UpgradeService, IUpgradeService
    {
        [Localizable(false)]
        private const string LocalRelativeUrl = "/installation/TELVONEX Optimizer/(published version)/All Languages/en-US/";

        [Localizable(false)]
        private const string LocalAdminRelativeUrl =
            "/installation/Admin/TELVONEX Optimizer/(published version)/All Languages/en-US/";

        [Localizable(false)]
        private const string RelnoteFile = "relnote.txt";

        [Localizable(false)]
        private const string VersionFile = "ver.txt";

        /// <summary>
        /// The empty initial value is always replaced in the constructor.
        /// </summary>
        private readonly string relativeUrl = string.Empty;

        public LocalUpgradeService(bool isAdmin)
        {
            if (isAdmin)
            {
                this.relativeUrl = LocalAdminRelativeUrl;
                return;
            }

            this.relativeUrl = LocalRelativeUrl;
        }

        /// <summary>
        /// Local upgrade is allowed when the management server service is not registered on this
        /// machine, or when the registry flag forces it anyway.
        /// </summary>
        public static bool IsLocalUpgradeSupported => !IsPublishingServer || ForceAutomaticDownloadOnServer;

        [Localizable(false)]
        public static bool ForceAutomaticDownloadOnServer => new Telvonex.OptimizerCommon.Util.RegistryService(@"SOFTWARE\Telvonex Communications\TELVONEX Optimizer for Milestone XProtect").ReadBool("AllowAutomaticDownloadOnServer", false, false);

        /// <summary>
        /// When the server Uri is null, the null-conditional yields null and string concatenation
        /// treats it as empty, so the result is only the relative path plus the file name.
        /// </summary>
        protected override string VersionUrl => VideoOS.Platform.EnvironmentManager.Instance.MasterSite.ServerId.Uri?.ToString() + this.relativeUrl + VersionFile;

        protected override string ReleaseNotesUrl
            => VideoOS.Platform.EnvironmentManager.Instance.MasterSite.ServerId.Uri?.ToString() + this.relativeUrl
               + RelnoteFile;

        protected override string InstallerUrl => VideoOS.Platform.EnvironmentManager.Instance.MasterSite.ServerId.Uri?.ToString() + this.relativeUrl + Telvonex.OptimizerCommon.Definitions.OptimizerInstallerFile;

        /// <summary>
        /// Registry.GetValue returns null when the key or value is missing, so a non-null ImagePath
        /// means the service is installed.
        /// </summary>
        [Localizable(false)]
        private static bool IsPublishingServer => Microsoft.Win32.Registry.GetValue(Microsoft.Win32.Registry.LocalMachine.Name + @"\SYSTEM\CurrentControlSet\Services\Milestone XProtect Management Server\", "ImagePath", null) != null;

        /// <summary>
        /// Availability depends only on whether downloading the version file succeeds; its content
        /// is ignored and any exception counts as a failure. The regular folder is tried first, so
        /// it wins when both folders exist.
        /// </summary>
        public static async Task<UpgradeType> IsDownloadAvailableAsync()
        {
            try
            {
                await DownloadStringAsync(new LocalUpgradeService(isAdmin: false).VersionUrl);
                return UpgradeType.Local;
            }
            catch (Exception)
            {
            }

            try
            {
                await DownloadStringAsync(new LocalUpgradeService(isAdmin: true).VersionUrl);
                return UpgradeType.LocalAdmin;
            }
            catch (Exception)
            {
            }

            return UpgradeType.NotAvailable;
        }
    }
}
