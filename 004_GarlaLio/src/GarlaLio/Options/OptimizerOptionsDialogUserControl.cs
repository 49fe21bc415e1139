/*
 * Shows the plug-in's settings as one top-down, scrolling column of controls. The constructor
 * first builds the controls and wires their handlers, then copies the stored values from Settings,
 * LogManagement and UpdateChecker into them. The loading flag is set while those values are
 * copied, so the change handlers do not write them straight back. Every user action goes through
 * Run, which catches a failure, shows its message in the red label and tracks the exception. Close
 * disposes the whole control.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon;
using Telvonex.OptimizerCommon.Util;
using GarlaLio.CompatibilityTest;
using GarlaLio.Options.SiteDesigner.UI;
using GarlaLio.UpdateNotification;
using VideoOS.Platform;

namespace GarlaLio.Options
{
    /// <summary>
    /// The Optimizer's settings, shown both in the client's settings panel and under the admin
    /// node: usage data, debug logging, update notifications, feedback, the compatibility report
    /// and the site design import.
    /// </summary>
    public class OptimizerOptionsDialogUserControl : VideoOS.Platform.Client.OptionsDialogUserControl
    {
        /// <summary>
        /// The debug-log checkbox works on this list as a whole. It shows as checked when any one
        /// entry is enabled, and a change is written to every entry.
        /// </summary>
        [Localizable(false)]
        private static readonly List<LogConfiguration> LogConfigurations = new List<LogConfiguration>
        {
            // The key and name that every plug-in's OptimizerLogger reads.
            new LogConfiguration("TelvonexXProtectPlugins", "TELVONEX XProtect Plugins", "TelvonexXProtectPlugins.log", true)
        };

        private readonly FlowLayoutPanel mainPanel = new FlowLayoutPanel();
        private readonly Label versionLabel = new Label();
        private readonly CheckBox usageDataCheckBox = new CheckBox();
        private readonly CheckBox deviceDataCheckBox = new CheckBox();
        private readonly CheckBox debugLogCheckBox = new CheckBox();
        private readonly Button openLogFolderButton = new Button();
        private readonly ComboBox notificationComboBox = new ComboBox();
        private readonly Label notificationDescriptionLabel = new Label();
        private readonly Button feedbackButton = new Button();
        private readonly Button compatibilityButton = new Button();
        private readonly Button siteDesignImportButton = new Button();
        private readonly Label errorLabel = new Label();
        /// <summary>
        /// True only while LoadSettings fills the controls. Setting Checked or SelectedItem in code
        /// raises CheckedChanged or SelectedIndexChanged, and the handlers return early while this
        /// is set.
        /// </summary>
        private bool loading;

        public OptimizerOptionsDialogUserControl()
        {
            // The order matters: the controls and their handlers must exist before LoadSettings
            // assigns values. Because the handlers are already attached at that point, only the
            // loading flag keeps those assignments from being saved.
            InitializeComponent();
            LoadSettings();
        }

        public override void Close()
        {
            // Closing disposes the control, so the instance must not be shown again afterwards.
            Dispose();
        }

        /// <summary>
        /// Builds the column. The order of the AddRange array is the top-to-bottom order on screen.
        /// The site design import button is shown only when its feature flag is on and the client
        /// runs in the administrator environment. The notification combo box is filled with every
        /// preference item before LoadSettings selects one.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            mainPanel.Dock = DockStyle.Fill;
            mainPanel.FlowDirection = FlowDirection.TopDown;
            mainPanel.WrapContents = false;
            mainPanel.AutoScroll = true;

            versionLabel.AutoSize = true;
            Setup(usageDataCheckBox, Properties.Resources.UsageDataCollection, UsageDataCheckBox_CheckedChanged);
            Setup(deviceDataCheckBox, Properties.Resources.DeviceDataCollection, DeviceDataCheckBox_CheckedChanged);
            Setup(debugLogCheckBox, Properties.Resources.EnableDebugLogging, DebugLogCheckBox_CheckedChanged);
            Setup(openLogFolderButton, Properties.Resources.OpenLogFolder, OpenLogFolderButton_Click);

            notificationComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            notificationComboBox.Width = 250;
            notificationComboBox.Items.AddRange(NotificationPreferenceItem.GetAllItems().Cast<object>().ToArray());
            notificationComboBox.SelectedIndexChanged += NotificationComboBox_SelectedIndexChanged;
            notificationDescriptionLabel.AutoSize = true;
            notificationDescriptionLabel.MaximumSize = new Size(400, 0);

            Setup(feedbackButton, Properties.Resources.GiveFeedback, FeedbackButton_Click);
            Setup(compatibilityButton, Properties.Resources.ShowCompatibilityReport, CompatibilityButton_Click);
            Setup(siteDesignImportButton, Properties.Resources.ImportSiteDesign, SiteDesignImportButton_Click);
            siteDesignImportButton.Visible = FeatureFlags.SiteDesignerImport && EnvironmentManager.Instance.EnvironmentType == EnvironmentType.Administrator;

            errorLabel.AutoSize = true;
            errorLabel.ForeColor = Color.Red;
            errorLabel.MaximumSize = new Size(400, 0);

            mainPanel.Controls.AddRange(new Control[]
            {
                versionLabel, usageDataCheckBox, deviceDataCheckBox, debugLogCheckBox, openLogFolderButton,
                new Label { Text = Properties.Resources.NotificationPreferenceTitle, AutoSize = true, Margin = new Padding(3, 12, 3, 3) },
                notificationComboBox, notificationDescriptionLabel,
                feedbackButton, compatibilityButton, siteDesignImportButton, errorLabel
            });
            Controls.Add(mainPanel);
            Name = "OptimizerOptionsDialogUserControl";
            Size = new Size(450, 400);
            ResumeLayout(false);
        }

        /// <summary>
        /// Gives a checkbox its text and auto-size and wires its CheckedChanged handler. The Button
        /// overload below does the same but wires Click.
        /// </summary>
        private static void Setup(CheckBox checkBox, string text, EventHandler handler)
        {
            checkBox.Text = text;
            checkBox.AutoSize = true;
            checkBox.CheckedChanged += handler;
        }

        private static void Setup(Button button, string text, EventHandler handler)
        {
            button.Text = text;
            button.AutoSize = true;
            button.Click += handler;
        }

        private void LoadSettings()
        {
            // Set first so that the assignments below don't reach the handlers' save calls.
            loading = true;
            try
            {
                // When no current version is known, the label shows "-" in its place.
                versionLabel.Text = string.Format(Properties.Resources.OptimizerVersion, Settings.CurrentVersion?.ToString() ?? "-");
                usageDataCheckBox.Checked = Settings.UsageDataCollectionEnabled;
                deviceDataCheckBox.Checked = Settings.DeviceDataCollectionEnabled;
                // Reading each configuration's log settings also initialises that component's log,
                // which is why logging is set up again in the finally block.
                debugLogCheckBox.Checked = LogConfigurations.Any(c => LogManagement.LoadLogSettings(c).IsEnable);
                var preference = UpdateChecker.Preference;
                // Selects the item whose Value equals the stored preference. If no item matches,
                // FirstOrDefault gives null and the box is left with no selection.
                notificationComboBox.SelectedItem = notificationComboBox.Items.Cast<NotificationPreferenceItem>().FirstOrDefault(i => i.Value == preference);
            }
            catch (Exception e)
            {
                // A load failure is only tracked. It is not shown in the error label, and the
                // controls not yet assigned keep their defaults.
                Tracker.Instance.TrackException(e, "Failed to load Optimizer options");
            }
            finally
            {
                // Cleared in finally so that the handlers save changes even after a failed load.
                loading = false;
                // Logging is set up again for this plugin, since LoadLogSettings initialises the
                // log of each component read.
                Log.Init(new OptimizerLogger(false));
            }
        }

        /// <summary>Runs a change the user asked for; a failure is shown under the options and tracked.</summary>
        private void Run(Action change)
        {
            try
            {
                change();
            }
            catch (Exception e)
            {
                // Run never clears the label itself, so an earlier message stays until the
                // debug-log change clears it.
                errorLabel.Text = e.Message;
                Tracker.Instance.TrackException(e);
            }
        }

        private void UsageDataCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Ignore the change while LoadSettings is assigning the stored value.
            if (loading) return;
            Run(() => Settings.UsageDataCollectionEnabled = usageDataCheckBox.Checked);
        }

        private void DeviceDataCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (loading) return;
            Run(() => Settings.DeviceDataCollectionEnabled = deviceDataCheckBox.Checked);
        }

        private void DebugLogCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (loading) return;
            Run(() =>
            {
                // Cleared before writing, so a successful change leaves no old message behind.
                errorLabel.Text = string.Empty;
                // Writes the checked state to every configuration in LogConfigurations.
                LogManagement.UpdateLogSettings(LogConfigurations, debugLogCheckBox.Checked);
            });
        }

        private void OpenLogFolderButton_Click(object sender, EventArgs e)
        {
            Run(() =>
            {
                DirectoryInfo directory = LogManagement.ComponentsLogDirectory;
                // Process.Start with a directory path opens that folder through the shell.
                Process.Start(directory.FullName);
            });
        }

        private void NotificationComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The description is updated even while loading, so it matches the loaded preference.
            // Only the save below is skipped then.
            if (!(notificationComboBox.SelectedItem is NotificationPreferenceItem item)) return;
            notificationDescriptionLabel.Text = item.ToDescription();
            if (loading) return;
            Run(() => UpdateChecker.Preference = item.Value);
        }

        private void FeedbackButton_Click(object sender, EventArgs e)
        {
            Run(() =>
            {
                var form = new FeedbackRating();
                // Places the form just below the button. For example, with the control at screen
                // (100, 50), the button at (3, 200) and a height of 23, the form opens at (103,
                // 273).
                var screenPoint = PointToScreen(feedbackButton.Location);
                form.Location = new Point(screenPoint.X, screenPoint.Y + feedbackButton.Height);
                // Shown modeless and owned by this control's window.
                form.Show(this);
            });
        }

        /// <summary>
        /// Writes the report as an HTML file in the temporary folder and opens it.
        /// </summary>
        private void CompatibilityButton_Click(object sender, EventArgs e)
        {
            Run(() =>
            {
                var data = new CompatibilityService().GetCompatibilityData();
                // Light unless the client theme is Dark. When ClientControl.Instance is null, the
                // comparison is also true, so the light theme is used.
                bool lightTheme = ClientControl.Instance?.Theme.ThemeType != VideoOS.Platform.Client.ThemeType.Dark;
                string html = new CompatibilityReportService().CreateReport(data, lightTheme);
                // A fixed name in the temporary folder, so each report overwrites the previous
                // one.
                string file = Path.Combine(Path.GetTempPath(), "OptimizerCompatibilityReport.html");
                File.WriteAllText(file, html);
                Process.Start(file);
            });
        }

        private void SiteDesignImportButton_Click(object sender, EventArgs e)
        {
            Run(() =>
            {
                // The wizard is disposed once its modal dialog closes.
                using (var wizard = new SiteDesignImportWizardForm())
                {
                    wizard.ShowDialog(this);
                }
            });
        }
    }
}
