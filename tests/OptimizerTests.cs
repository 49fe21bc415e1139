// Tests of the on-screen-controls plug-in's start, options, role and update check (part 004) through
// its own code: the plug-in definition's Init in both environments, the options control as the admin node makes
// it, AdminTasks.exe beside the product, the configuration API stand-in and the update stand-in (stubs/Updates).
// The options control and the release window live on one UI thread with its own message loop; run under `xvfb-run -a`.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using GarlaLio;
using GarlaLio.CamDry;
using GarlaLio.Client;
using GarlaLio.MicrophoneView;
using GarlaLio.Options;
using GarlaLio.UpdateNotification;
using Microsoft.Win32;
using Stubs.Updates;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Administration;
using VideoOS.Platform;
using VideoOS.Platform.Messaging;
using Xunit;

namespace Telvonex.Tests
{
    /// <summary>
    /// Checks what the plug-in definition registers in each environment, the role it creates, the
    /// options page and the update notifications with their release notes parsing. Tests that
    /// change the registry first snapshot the key's values with Values. In finally they put them
    /// back with Restore, which deletes the key when it did not exist before. Being in the "Log"
    /// collection stops these tests from running in parallel with other tests in that collection,
    /// such as ones that touch the logger's registry values.
    /// </summary>
    [Collection("Log")]
    public class OptimizerTests
    {
        /// <summary>
        /// The same path is used under both HKEY_LOCAL_MACHINE (CurrentVersion) and
        /// HKEY_CURRENT_USER (NotifiedVersion and user preferences).
        /// </summary>
        private const string SettingsKey = @"SOFTWARE\Telvonex Communications\TELVONEX Optimizer for Milestone XProtect";

        /// <summary>
        /// The environment type is set before Init because what the definition registers depends on
        /// it, as the first test shows: toolbar plug-ins in the client, an item node in the
        /// administrator.
        /// </summary>
        private static OSCToolbarPluginDefinition Start(EnvironmentType environment)
        {
            EnvironmentManager.Instance.EnvironmentType = environment;
            var definition = new OSCToolbarPluginDefinition();
            definition.Init();
            return definition;
        }

        [Fact]
        public void EachEnvironmentRegistersItsPlugins()
        {
            var client = Start(EnvironmentType.SmartClient);
            var admin = Start(EnvironmentType.Administrator);
            // The environment is shared static state, so it is set back to the client value that
            // the other test classes expect.
            EnvironmentManager.Instance.EnvironmentType = EnvironmentType.SmartClient;
            try
            {
                // The settings panel is WPF: under Mono its type does not load, the others are still added.
                Assert.Equal(new[] { typeof(CamDryPlugin), typeof(OSCToolbarPlugin) }, client.ViewItemToolbarPlugins.Select(p => p.GetType()));
                Assert.IsType<MicrophoneViewItemPlugin>(Assert.Single(client.ViewItemPlugins));
                Assert.Empty(client.ItemNodes);

                var node = Assert.Single(admin.ItemNodes);
                Assert.Equal("TELVONEX Optimizer", node.ItemName);
                Assert.IsType<OptimizerOptionsItemManager>(node.ItemManager);
                Assert.Empty(admin.ViewItemToolbarPlugins);
            }
            finally
            {
                // Both definitions are closed even when an assertion fails.
                client.Close();
                admin.Close();
            }
        }

        [Fact]
        public void RoleIsCreatedOnceWithBothPermissions()
        {
            // A fresh site (and so a fresh configuration tree) without the role.
            StubSite.Current = StubSite.Load(StubSite.DefaultPath());
            // The service reads and changes the roles of the current site's configuration, the
            // tree that the fresh site load above replaced.
            var service = new UserConfigurationService(EnvironmentManager.Instance.MasterSite.ServerId);
            Assert.Null(service.GetRole(OSCToolbarPluginDefinition.OptimzerRoleName));

            Start(EnvironmentType.Administrator).Close();
            var role = service.GetRole(OSCToolbarPluginDefinition.OptimzerRoleName);
            Assert.True(service.HasPermission(role, "Cameras", "AUX_COMMANDS"));
            Assert.True(service.HasPermission(role, "Hardware", "HARDWARECOMMAND"));
            // Only the two permissions are granted; viewing live, for example, is not.
            Assert.False(service.HasPermission(role, "Cameras", "VIEW_LIVE"));

            // A second start leaves the existing role as the administrator changed it.
            service.SetPermission(role, "Hardware", "HARDWARECOMMAND", false);
            // Starting again must find the role by name and leave it alone. The check below
            // therefore expects one role and the hardware permission still off.
            Start(EnvironmentType.Administrator).Close();
            EnvironmentManager.Instance.EnvironmentType = EnvironmentType.SmartClient;
            Assert.Single(StubSite.Current.Roles, r => r.Name == OSCToolbarPluginDefinition.OptimzerRoleName);
            Assert.False(service.HasPermission(service.GetRole(OSCToolbarPluginDefinition.OptimzerRoleName), "Hardware", "HARDWARECOMMAND"));
        }

        [Fact]
        public void OptionsPageSwitchesDebugLoggingThroughAdminTasksAndKeepsPreference()
        {
            const string key = "TelvonexXProtectPlugins"; // the key that every plug-in's OptimizerLogger reads
            // Snapshots of the logger key and the settings key, taken before anything is changed
            // and restored in finally.
            var saved = Values(Registry.CurrentUser, RegistryLogWriter.RegistryPath + @"\" + key);
            var user = Values(Registry.CurrentUser, SettingsKey);
            var manager = new OptimizerOptionsItemManager();
            try
            {
                // The control is put on a new form and shown, so its handles and child controls
                // exist as in the administrator.
                var control = Ui.Get(() => { var c = manager.GenerateDetailUserControl(); new Form { Controls = { c } }.Show(); return c; });
                var debugLog = Ui.Get(() => Ui.All<CheckBox>(control).Single(c => c.Text == GarlaLio.Properties.Resources.EnableDebugLogging));
                // The error label is taken to be the last label on the page.
                var error = Ui.Get(() => Ui.All<Label>(control).Last());

                // Unchecking first means checking makes a change whatever state the box started
                // in, so the switch really runs.
                Ui.Run(() => debugLog.Checked = false);
                Ui.Run(() => debugLog.Checked = true);
                // An empty error label means the call through AdminTasks.exe reported no failure.
                Assert.Equal("", Ui.Get(() => error.Text));
                // Read in a fresh process's view: the writes came from AdminTasks.exe.
                var settings = Reread(key);
                Assert.True(settings.IsEnable);
                Assert.Equal(LogType.Debug, settings.LogLevel);
                Assert.EndsWith("TelvonexXProtectPlugins.log", settings.LogFile);
                // The plug-ins' logger as the next start makes it writes there.
                var line = "After the switch " + Guid.NewGuid();
                // A new logger reads the settings just written, so the line must land in the log
                // file named there.
                Log.Init(new Telvonex.OptimizerCommon.Util.OptimizerLogger(true));
                Log.Debug(line);
                // The GUID makes the line unique, so finding it proves that this write reached the
                // file.
                Assert.Contains(line, System.IO.File.ReadAllText(settings.LogFile));

                Ui.Run(() => debugLog.Checked = false);
                // Unchecking turns the Enable value off again, read back the same way.
                Assert.False(Reread(key).IsEnable);

                // The notification preference and the feedback window, from the same page.
                Ui.Run(() => Ui.All<ComboBox>(control).Single().SelectedIndex = (int)NotificationPreference.None);
                Assert.Equal(NotificationPreference.None, UpdateChecker.Preference);
                Ui.Run(() => Ui.All<Button>(control).Single(b => b.Text == GarlaLio.Properties.Resources.GiveFeedback).PerformClick());
                Assert.Equal("", Ui.Get(() => error.Text));
                Ui.Run(() => Application.OpenForms.OfType<FeedbackRating>().Single().Close());
            }
            finally
            {
                // Releases the control, restores both keys, then makes a new logger so later tests
                // log with the restored settings.
                Ui.Run(manager.ReleaseUserControl);
                Restore(Registry.CurrentUser, SettingsKey, user);
                Restore(Registry.CurrentUser, RegistryLogWriter.RegistryPath + @"\" + key, saved);
                Log.Init(new Telvonex.OptimizerCommon.Util.OptimizerLogger(true));
            }
        }

        [Fact]
        public void NewerVersionIsNotifiedOnceWithItsReleaseNotesAsThePreferenceAllows()
        {
            var machine = Values(Registry.LocalMachine, SettingsKey);
            var user = Values(Registry.CurrentUser, SettingsKey);
            var notices = new List<SmartClientMessageData>();
            // Notices may arrive on another thread, hence the lock. Every Smart Client message in
            // the test's window is collected.
            var receiver = EnvironmentManager.Instance.RegisterReceiver((m, d, s) => { lock (notices) notices.Add((SmartClientMessageData)m.Data); return null; },
                new MessageIdFilter(MessageId.SmartClient.SmartClientMessageCommand));
            // The checker takes the update server's address from this environment variable.
            Environment.SetEnvironmentVariable("TELVONEX_UPDATE_URL", UpdateServer.Start());
            UpdateServer.ReleaseNotes = "Changes since version 2.0.0.0\r\n- [Feature] Washer button\r\n- [Fix] Preset list scrolls\r\n  to the end [OSC-12]\r\n\r\n"
                                        + "Changes since version 1.9.0.0\r\n- [Feature] Old feature\r\n";
            var checker = Ui.Get(() => new UpdateChecker());
            try
            {
                using (var key = Registry.LocalMachine.CreateSubKey(SettingsKey)) key.SetValue("CurrentVersion", "2.0.0.0");
                using (var key = Registry.CurrentUser.CreateSubKey(SettingsKey)) key.DeleteValue("NotifiedVersion", false);

                // Same version as installed: nothing to notify.
                UpdateServer.Version = "2.0.0.0";
                checker.CheckAsync().Wait();
                // A newer version with preference None: the latest version is still recorded, as
                // the next assert checks, but no notice or window appears.
                UpdateServer.Version = "2.1.0.0";
                UpdateChecker.Preference = NotificationPreference.None;
                checker.CheckAsync().Wait();
                Assert.Equal(new Version(2, 1, 0, 0), Telvonex.OptimizerCommon.Settings.LastestVersion);
                // A short wait because the check is that nothing arrives.
                Thread.Sleep(300);
                Assert.Empty(notices);
                Assert.Empty(ReleaseWindows());

                UpdateChecker.Preference = NotificationPreference.All;
                checker.CheckAsync().Wait();
                Ui.WaitUntil(() => ReleaseWindows().Any());
                Assert.Contains("2.1.0.0", Assert.Single(notices).Message);
                var text = Ui.Get(() => Ui.All<TextBox>(ReleaseWindows().Single()).Single().Text);
                // The tags become headings, [Feature] as NEW FEATURES and [Fix] as FIXES, and the
                // wrapped fix line is joined. Newlines are normalised before comparing.
                Assert.Equal("== NEW FEATURES ==\r\n- Washer button\r\n\r\n== FIXES ==\r\n- Preset list scrolls to the end [OSC-12]\r\n\r\n", text.Replace(Environment.NewLine, "\r\n"));

                checker.CheckAsync().Wait(); // told once per version
                Thread.Sleep(300);
                Assert.Single(notices);
            }
            finally
            {
                // Disposes the checker and every release window it opened, then removes the
                // receiver and restores both keys.
                Ui.Run(() => { checker.Dispose(); foreach (var w in ReleaseWindows().ToList()) w.Dispose(); });
                EnvironmentManager.Instance.UnRegisterReceiver(receiver);
                Restore(Registry.LocalMachine, SettingsKey, machine);
                Restore(Registry.CurrentUser, SettingsKey, user);
            }
        }

        /// <summary>
        /// With preference Major, 2.0.1 over 2.0.0 is not notified, while 2.1.0 over 2.0.5 is.
        /// </summary>
        [Theory]
        [InlineData("Major", "2.0.1", "2.0.0", false)]
        [InlineData("Major", "2.1.0", "2.0.5", true)]
        public void NotificationFollowsPreferenceAndVersionOrder(string preference, string latest, string current, bool expected)
        {
            Assert.Equal(expected, UpdateChecker.ShouldNotify((NotificationPreference)Enum.Parse(typeof(NotificationPreference), preference), Version.Parse(latest), Version.Parse(current)));
        }

        [Fact]
        public void ReleaseNotesKeepSectionsFromTheCurrentVersionOn()
        {
            // The current version is 2.1.0. The leading title is dropped, and the 2.2.0 section is
            // kept. The "next" section has no version to compare and is kept. The 2.1.0 section
            // matches the current version and is kept, while the 2.0.0 section is older and
            // dropped.
            const string notes = "Product release notes\r\n\r\nChanges since version 2.2.0\r\n- [Improvement] Faster start\r\n- Plain change [ABC-1]\r\n\r\n"
                                 + "Changes since version next\r\n- [Fix] Kept: unparsable header\r\n"
                                 + "Changes since version 2.1.0\r\n- [Fix] Fix in 2.1\r\n"
                                 + "Changes since version 2.0.0\r\n- [Feature] Too old\r\n";
            var changes = new ReleaseNotesParser(notes, new Version(2, 1, 0)).ChangeList;

            Assert.Equal(new[] { "Faster start", "Plain change [ABC-1]", "Kept: unparsable header", "Fix in 2.1" }, changes.Select(c => c.Text));
            // An entry without a tag gets type Other, and a trailing reference such as "[ABC-1]"
            // stays in its text.
            Assert.Equal(new[] { ReleaseNoteChangeType.Improvement, ReleaseNoteChangeType.Other, ReleaseNoteChangeType.Fix, ReleaseNoteChangeType.Fix }, changes.Select(c => c.Type).ToArray());
        }

        private static IEnumerable<FullReleaseWindow> ReleaseWindows() => Ui.Get(() => Application.OpenForms.OfType<FullReleaseWindow>().ToList());

        /// <summary>The log settings of a component as its registry key holds them.</summary>
        private static LogSettings Reread(string key)
        {
            // The key is opened anew on every call. When it is missing, the values are empty and
            // the settings read as disabled, level Info and an empty file name.
            using (var k = Registry.CurrentUser.OpenSubKey(RegistryLogWriter.RegistryPath + @"\" + key))
            {
                var values = k == null ? new Dictionary<string, object>() : k.GetValueNames().ToDictionary(n => n, n => k.GetValue(n));
                return new LogSettings
                {
                    IsEnable = Convert.ToString(values.TryGetValue(RegistryLogWriter.EnableValue, out var e) ? e : 0) == "1",
                    LogLevel = Enum.TryParse(Convert.ToString(values.TryGetValue(RegistryLogWriter.LogLevelValue, out var l) ? l : ""), out LogType t) ? t : LogType.Info,
                    LogFile = Convert.ToString(values.TryGetValue(RegistryLogWriter.LogFileValue, out var f) ? f : "")
                };
            }
        }

        private static Dictionary<string, object> Values(RegistryKey hive, string path)
        {
            // Returns null when the key does not exist, which tells Restore to delete the whole
            // key.
            using (var key = hive.OpenSubKey(path))
                return key?.GetValueNames().ToDictionary(n => n, n => key.GetValue(n));
        }

        private static void Restore(RegistryKey hive, string path, Dictionary<string, object> values)
        {
            // DeleteSubKeyTree with false does not throw when the key is already gone.
            if (values == null) { hive.DeleteSubKeyTree(path, false); return; }
            using (var key = hive.CreateSubKey(path))
            {
                // Values added during the test are removed first, then every saved value is
                // written back. SetValue without a kind picks it from the object's type.
                foreach (var name in key.GetValueNames().Where(n => !values.ContainsKey(n))) key.DeleteValue(name);
                foreach (var v in values) key.SetValue(v.Key, v.Value);
            }
        }
    }
}
