/*
 * Contract to query the latest version and the changes since a given version, download an
 * installer to a path with optional progress as a double, list release note changes and check an
 * installer file.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GarlaLio.UpdateNotification
{
    public interface IUpgradeService
    {
        Task<Version> QueryLatestVersionAsync();

        Task<List<ReleaseNoteChange>> QueryWhatIsNewAsync(Version currentVersion);

        Task DownloadInstallerAsync(string fileLocation, Action<double> progressCallback = null);

        List<ReleaseNoteChange> GetReleaseNoteChanges();

        bool CheckIfInstallerIsValid(string fileLocation);
    }
}
