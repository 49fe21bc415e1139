namespace GarlaLio.UpdateNotification
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Threading;
    using System.Threading.Tasks;
    using Telvonex.ApplicationTracking;
    using Telvonex.LoggerRegistryConfig;
    using Telvonex.OptimizerCommon;
    using Telvonex.OptimizerCommon.UI.Elements;
    using Telvonex.OptimizerCommon.Util;
    using GarlaLio.UpdateNotification.Private;
    using VideoOS.Platform.Messaging;

    /// <summary>
    /// Looks for a newer release shortly after start and then once a day. A newer version is
    /// stored as the latest version (the admin node shows the update icon) and, as the user's
    /// notification preference allows, its release notes are shown once.
    /// </summary>
    [Localizable(false)]
    internal sealed class UpdateChecker : IDisposable
    {
        private const string ScheduleId = "UpdateCheck";
        private const string PreferenceName = "UpdateNotificationPreference";
        private const string NotifiedVersionName = "NotifiedVersion";

        private static readonly TimeSpan FirstCheckDelay = TimeSpan.FromSeconds(30);
        private static readonly TimeSpan CheckInterval = TimeSpan.FromDays(1);

        private static readonly RegistryService registryService = new RegistryService(@"SOFTWARE\Telvonex Communications\TELVONEX Optimizer for Milestone XProtect");

        private readonly ActionScheduler scheduler = new ActionScheduler();
        // The notification and the window are shown on the thread that made the checker (the
        // client's UI thread); the check itself runs on a pool thread.
        private readonly SynchronizationContext uiContext = SynchronizationContext.Current;
        private SmartClientNotification notification;
        private bool disposed;

        public UpdateChecker()
        {
            scheduler.Schedule(ScheduleId, Check, DateTime.Now + FirstCheckDelay);
        }

        /// <summary>
        /// The user's choice of which releases to be told about. Until the user chooses, the
        /// installation's default setting decides: disabled gives None, otherwise All.
        /// </summary>
        public static NotificationPreference Preference
        {
            get
            {
                var value = registryService.ReadString(PreferenceName, string.Empty, true);
                if (Enum.TryParse(value, out NotificationPreference preference))
                {
                    return preference;
                }

                return Settings.DefaultNotificationSetting == NotificationSetting.Disable ? NotificationPreference.None : NotificationPreference.All;
            }
            set => registryService.WriteString(PreferenceName, value.ToString(), true);
        }

        public void Dispose()
        {
            disposed = true;
            scheduler.CancelSchedule(ScheduleId);
            notification?.Dispose();
        }

        /// <summary>
        /// True when the preference asks for this release: All for any newer version, Major only
        /// when the major or minor number changes.
        /// </summary>
        public static bool ShouldNotify(NotificationPreference preference, Version latest, Version current)
        {
            if (current == null || latest <= current)
            {
                return false;
            }

            switch (preference)
            {
                case NotificationPreference.All:
                    return true;
                case NotificationPreference.Major:
                    return latest.Major != current.Major || latest.Minor != current.Minor;
                default:
                    return false;
            }
        }

        private void Check()
        {
            if (disposed)
            {
                return;
            }

            CheckAsync().Track(Tracker.Instance, "Check For Update");
            scheduler.Schedule(ScheduleId, Check, DateTime.Now + CheckInterval);
        }

        internal async Task CheckAsync()
        {
            IUpgradeService upgradeService = await CreateUpgradeServiceAsync();
            if (upgradeService == null)
            {
                return;
            }

            Version latest = await upgradeService.QueryLatestVersionAsync();
            Version current = Settings.CurrentVersion;
            Log.Info("Latest version: {0}, current version: {1}", latest, current);
            if (current == null || latest <= current)
            {
                return;
            }

            Settings.LastestVersion = latest;
            if (!ShouldNotify(Preference, latest, current) || registryService.ReadString(NotifiedVersionName, string.Empty, true) == latest.ToString())
            {
                return;
            }

            var changes = await upgradeService.QueryWhatIsNewAsync(current);
            if (disposed)
            {
                return;
            }

            registryService.WriteString(NotifiedVersionName, latest.ToString(), true);
            Tracker.Instance.TrackEvent("Update Notification Shown", "Version", latest.ToString());
            if (uiContext != null)
            {
                uiContext.Post(_ => ShowNotification(latest, changes), null);
            }
            else
            {
                ShowNotification(latest, changes);
            }
        }

        /// <summary>
        /// The client's notice of the new version, whose button opens the release notes again,
        /// and the window with the release notes.
        /// </summary>
        private void ShowNotification(Version latest, List<ReleaseNoteChange> changes)
        {
            if (disposed)
            {
                return;
            }

            notification?.Dispose();
            notification = new SmartClientNotification(this);
            notification.OnButtonClicked += (sender, e) => new FullReleaseWindow(changes).Show();
            notification.Show(string.Format(Properties.Resources.NotificationUpdate, latest), SmartClientMessageDataType.Information, Properties.Resources.NotificationButtonView);
            new FullReleaseWindow(changes).Show();
        }

        /// <summary>
        /// Test data first, then the management server's published files, then the vendor's site.
        /// Null when the update cannot be fetched from anywhere.
        /// </summary>
        private static async Task<IUpgradeService> CreateUpgradeServiceAsync()
        {
            if (TestUpgradeService.IsTestDataAvailable())
            {
                return new TestUpgradeService(new RemoteUpgradeService());
            }

            if (LocalUpgradeService.IsLocalUpgradeSupported)
            {
                switch (await LocalUpgradeService.IsDownloadAvailableAsync())
                {
                    case UpgradeType.Local:
                        return new LocalUpgradeService(isAdmin: false);
                    case UpgradeType.LocalAdmin:
                        return new LocalUpgradeService(isAdmin: true);
                }
            }

            return new RemoteUpgradeService();
        }
    }
}
