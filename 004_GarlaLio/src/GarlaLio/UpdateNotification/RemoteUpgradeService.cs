namespace GarlaLio.UpdateNotification
{
    using System.ComponentModel;

    /// <summary>
    /// Fetches the latest release from the vendor's public site; the installer is served from a
    /// different host than the text files.
    /// </summary>
    [Localizable(false)]
    internal class RemoteUpgradeService : UpgradeService, IUpgradeService
    {
        /// <summary>
        /// Folder of the release files, ending in '/': the environment variable TELVONEX_UPDATE_URL
        /// when it is set (the installer then comes from there too), so runs can point at another
        /// server.
        /// </summary>
        private static string ReleaseUrl => GetUpdateUrl() ?? "https://www.vendor.example/ftp/pub_soft/cam_srv/optimizer_milestone/latest/";

        protected override string VersionUrl => ReleaseUrl + "ver.txt";

        protected override string ReleaseNotesUrl => ReleaseUrl + "relnote.txt";

        protected override string InstallerUrl => (GetUpdateUrl() ?? "https://cdn.vendor.example/ftp/pub_soft/cam_srv/optimizer_milestone/latest/") + Telvonex.OptimizerCommon.Definitions.OptimizerInstallerFile;

        private static string GetUpdateUrl()
        {
            var url = System.Environment.GetEnvironmentVariable("TELVONEX_UPDATE_URL");
            if (string.IsNullOrWhiteSpace(url))
            {
                return null;
            }
            return url.EndsWith("/") ? url : url + "/";
        }
    }
}
