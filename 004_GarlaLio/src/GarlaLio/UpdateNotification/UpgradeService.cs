namespace GarlaLio.UpdateNotification
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Net;
    using System.Threading.Tasks;
    using Telvonex.LoggerRegistryConfig;

    /// <summary>
    /// Common part of the upgrade services: reads the version file and the release notes and
    /// downloads the installer from the addresses the subclass gives.
    /// </summary>
    internal abstract class UpgradeService
    {
        private List<ReleaseNoteChange> releaseNoteChanges = new List<ReleaseNoteChange>();

        protected abstract string VersionUrl { get; }

        protected abstract string ReleaseNotesUrl { get; }

        protected abstract string InstallerUrl { get; }

        /// <summary>
        /// The version file holds the version as its only text, e.g. "3.2.1.0".
        /// </summary>
        public async Task<Version> QueryLatestVersionAsync()
        {
            var text = await DownloadStringAsync(VersionUrl);
            return Version.Parse(text.Trim());
        }

        /// <summary>
        /// The changes made since currentVersion; also kept for GetReleaseNoteChanges.
        /// </summary>
        public async Task<List<ReleaseNoteChange>> QueryWhatIsNewAsync(Version currentVersion)
        {
            releaseNoteChanges = new List<ReleaseNoteChange>();
            var releaseNotes = await DownloadStringAsync(ReleaseNotesUrl);
            releaseNoteChanges = new ReleaseNotesParser(releaseNotes, currentVersion).ChangeList;
            return releaseNoteChanges;
        }

        public List<ReleaseNoteChange> GetReleaseNoteChanges()
        {
            return releaseNoteChanges;
        }

        /// <summary>
        /// Downloads the installer to fileLocation; progressCallback gets the share done, 0 to 100.
        /// </summary>
        public async Task DownloadInstallerAsync(string fileLocation, Action<double> progressCallback = null)
        {
            using (var webClient = new WebClient())
            {
                if (progressCallback != null)
                {
                    webClient.DownloadProgressChanged += (sender, e) => progressCallback(e.ProgressPercentage);
                }

                Log.Info("Downloading installer from {0}", InstallerUrl);
                await webClient.DownloadFileTaskAsync(new Uri(InstallerUrl), fileLocation);
            }
        }

        /// <summary>
        /// The installer must exist and carry a trusted signature of the vendor.
        /// </summary>
        public bool CheckIfInstallerIsValid(string fileLocation)
        {
            if (!File.Exists(fileLocation))
            {
                return false;
            }

            IFileValidationService validationService = new TelvonexFileValidationService();
            if (!validationService.IsValid(fileLocation, out string error))
            {
                Log.Warn("Installer {0} is not valid: {1}", fileLocation, error);
                return false;
            }

            return true;
        }

        [Localizable(false)]
        protected static async Task<string> DownloadStringAsync(string url)
        {
            using (var webClient = new WebClient())
            {
                webClient.Headers.Add("User-Agent", "Optimizer");
                return await webClient.DownloadStringTaskAsync(new Uri(url));
            }
        }
    }
}
