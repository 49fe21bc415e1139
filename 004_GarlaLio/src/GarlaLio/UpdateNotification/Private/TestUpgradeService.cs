/*
 * Serves upgrade checks from files in a local test-release folder under local application data,
 * falling back to the wrapped RemoteUpgradeService where a file is missing. IsTestDataAvailable
 * reports whether that folder exists. QueryWhatIsNewAsync fills the cached release-note list that
 * GetReleaseNoteChanges returns. Until it has run, the getter returns null.
 */
namespace GarlaLio.UpdateNotification.Private
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Threading.Tasks;

    [Localizable(false)]
    internal class TestUpgradeService : IUpgradeService
    {
        private static string testDataDirectory = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "Telvonex Communications",
            "TELVONEX Optimizer for Milestone XProtect",
            "TestRelease");

        private static string binaryFile = Path.Combine(testDataDirectory, Telvonex.OptimizerCommon.Definitions.OptimizerInstallerFile);
        private static string releaseNotesFile = Path.Combine(testDataDirectory, "relnote.txt");
        private static string versionFile = Path.Combine(testDataDirectory, "ver.txt");

        private RemoteUpgradeService upgradeService;
        private List<ReleaseNoteChange> releaseNoteChanges;

        public TestUpgradeService(RemoteUpgradeService upgradeService)
        {
            this.upgradeService = upgradeService;
        }

        public static bool IsTestDataAvailable()
        {
            return Directory.Exists(testDataDirectory);
        }

        /// <summary>
        /// A missing local installer defers to the remote download. File.Copy without overwrite
        /// throws IOException if fileLocation already exists.
        /// </summary>
        public Task DownloadInstallerAsync(string fileLocation, Action<double> progressCallback = null)
        {
            if (!File.Exists(binaryFile))
            {
                return this.upgradeService.DownloadInstallerAsync(fileLocation, progressCallback);
            }

            File.Copy(binaryFile, fileLocation);
            return Task.CompletedTask;
        }

        public List<ReleaseNoteChange> GetReleaseNoteChanges()
        {
            return this.releaseNoteChanges;
        }

        /// <summary>
        /// This method has no fallback. A missing or malformed version file raises its exception
        /// from this call itself, not as a faulted task, because Version.Parse runs before
        /// Task.FromResult.
        /// </summary>
        public Task<Version> QueryLatestVersionAsync()
        {
            return Task.FromResult(Version.Parse(File.ReadAllText(versionFile)));
        }

        public Task<List<ReleaseNoteChange>> QueryWhatIsNewAsync(Version currentVersion)
        {
            this.releaseNoteChanges = new List<ReleaseNoteChange>();
            if (!File.Exists(releaseNotesFile))
            {
                // Reading Result blocks until the remote query finishes, so the cache is filled
                // before the task is returned.
                var result = this.upgradeService.QueryWhatIsNewAsync(currentVersion);
                this.releaseNoteChanges = result.Result;
                return result;
            }

            ReleaseNotesParser releaseNotesParser = new ReleaseNotesParser(File.ReadAllText(releaseNotesFile), currentVersion);
            this.releaseNoteChanges = releaseNotesParser.ChangeList;
            return Task.FromResult(releaseNotesParser.ChangeList);
        }

        public bool CheckIfInstallerIsValid(string fileLocation)
        {
            return this.upgradeService.CheckIfInstallerIsValid(fileLocation);
        }
    }
}
