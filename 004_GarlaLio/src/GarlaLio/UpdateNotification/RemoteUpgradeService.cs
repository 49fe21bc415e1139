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
        protected override string VersionUrl => "https://www.vendor.example/ftp/pub_soft/cam_srv/optimizer_milestone/latest/ver.txt";

        protected override string ReleaseNotesUrl => "https://www.vendor.example/ftp/pub_soft/cam_srv/optimizer_milestone/latest/relnote.txt";

        protected override string InstallerUrl => "https://cdn.vendor.example/ftp/pub_soft/cam_srv/optimizer_milestone/latest/" + Telvonex.OptimizerCommon.Definitions.OptimizerInstallerFile;
    }
}
