/*
 * Holds the list of updates offered for one device and runs the actions on it. ShowWindow stores
 * the handler and device, then LoadUpdateItems rebuilds updateItems through the handler, and
 * UpdateList turns them into list rows. Selecting a row enables the buttons and fetches release
 * notes, which are kept on the item. Download and Forget change the item's Status or IsForgotten
 * and call UpdateList again. Every handler call uses the handler and device from the last
 * ShowWindow call, so ShowWindow must run before any event.
 */
using Telvonex.DeviceBrowser.AcapStore;
using Telvonex.DeviceBrowser.Util;
using Telvonex.ApplicationTracking;
using Telvonex.LoggerRegistryConfig;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Telvonex.DeviceBrowser.UI.AcapUpdateUI
{
    /// <summary>
    /// Lists the app updates offered for one device. The selected update's release notes are shown
    /// below the list; Download fetches the package, which the update handler checks against the
    /// store's SHA-256 hash, and saves it to the chosen folder (a package that fails the check is
    /// refused and not saved); Forget version hides that version from the update notifications, and
    /// pressing it again brings it back. The form is created once and shown again for each device.
    /// </summary>
    internal class AcapUpdateForm : Form
    {
        #region Private Classes
        /// <summary>
        /// One row: an installed app version and the update offered for it.
        /// </summary>
        private class UpdateItem
        {
            public string Name { get; set; }
            public AcapVersion InstalledVersion { get; set; }
            public AcapDownloadable Update { get; set; }
            public bool IsForgotten { get; set; }
            /// <summary>
            /// Processing disables Download; StatusText appears in the Status column after any
            /// "Forgotten" prefix.
            /// </summary>
            public DownloadStatus Status { get; set; }
            public string StatusText { get; set; }
            /// <summary>
            /// Null until fetched.
            /// </summary>
            public string ReleaseNotes { get; set; }
        }
        #endregion

        #region Fields
        private AcapUpdateHandler acapUpdateHandler;
        private Device device;
        /// <summary>
        /// Rows in display order; each ListViewItem's Tag points back to its entry here, which is
        /// how SelectedItem finds it.
        /// </summary>
        private readonly List<UpdateItem> updateItems = new List<UpdateItem>();

        private Label titleLabel;
        private ListView updateListView;
        private ColumnHeader nameColumnHeader;
        private ColumnHeader installedColumnHeader;
        private ColumnHeader availableColumnHeader;
        private ColumnHeader statusColumnHeader;
        private Label releaseNotesLabel;
        private TextBox releaseNotesTextBox;
        private Label folderLabel;
        private TextBox folderTextBox;
        private Button browseButton;
        private Button downloadButton;
        private Button forgetButton;
        private Button closeButton;
        #endregion

        #region Constructor
        public AcapUpdateForm()
        {
            InitializeComponent();
            // The folder is read from this box when a download starts, so edits only apply to
            // later downloads.
            folderTextBox.Text = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads");
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Shows the updates offered for the apps in <paramref name="installState"/> on
        /// <paramref name="device"/>, forgotten versions included, and returns when the form is closed.
        /// </summary>
        public void ShowWindow(AcapUpdateHandler acapUpdateHandler, Device device, AcapInstallState installState)
        {
            // These are set before LoadUpdateItems because it queries the handler with the device.
            this.acapUpdateHandler = acapUpdateHandler;
            this.device = device;

            titleLabel.Text = "Updates for " + device.Name + (string.IsNullOrEmpty(device.Model) ? string.Empty : " (" + device.Model + ")");
            LoadUpdateItems(installState);
            UpdateList();
            Tracker.Instance.TrackEvent("ACAP Update Form Shown", "DeviceId", DataLoggingHelper.GetDeviceId(device));

            // When the form is already open, the call only refreshes the list; otherwise
            // ShowDialog blocks until Close or Escape, since closeButton is the CancelButton.
            if (!Visible)
            {
                ShowDialog();
            }
        }
        #endregion

        #region Private Methods
        private void LoadUpdateItems(AcapInstallState installState)
        {
            updateItems.Clear();
            // A null state or an uninitialized handler leaves the list empty, so UpdateList shows
            // the no-updates text.
            if (installState == null || !acapUpdateHandler.IsInitialized)
            {
                return;
            }

            foreach (var installedVersion in installState.AcapVersionList)
            {
                var update = acapUpdateHandler.GetAcapUpdate(installedVersion, device);
                // With the last argument false, forgotten versions still count as available, so
                // they get a row too.
                if (update == null || !acapUpdateHandler.IsUpdateAvailable(installedVersion, device, false))
                {
                    continue;
                }

                // An update hidden only when forgotten versions are hidden is a forgotten one.
                updateItems.Add(new UpdateItem
                {
                    Name = acapUpdateHandler.GetAcapName(installedVersion.Id),
                    InstalledVersion = installedVersion,
                    Update = update,
                    IsForgotten = !acapUpdateHandler.IsUpdateAvailable(installedVersion, device, true),
                    Status = DownloadStatus.Ready,
                    StatusText = string.Empty
                });
            }
        }

        private void UpdateList()
        {
            // Clear drops the selection, so it is read first; the row for the same UpdateItem is
            // selected again after the rebuild.
            var selectedItem = SelectedItem;
            updateListView.BeginUpdate();
            updateListView.Items.Clear();
            foreach (var item in updateItems)
            {
                var listItem = new ListViewItem(new[]
                {
                    item.Name,
                    item.InstalledVersion.Version,
                    item.Update.AcapVersion.Version,
                    GetStatusText(item)
                })
                {
                    Tag = item,
                    ForeColor = item.IsForgotten ? SystemColors.GrayText : SystemColors.WindowText
                };
                updateListView.Items.Add(listItem);
                if (item == selectedItem)
                {
                    listItem.Selected = true;
                }
            }
            updateListView.EndUpdate();

            // Selecting the first row when no earlier selection survived raises
            // SelectedIndexChanged, which loads that row's notes.
            if (updateItems.Count == 0)
            {
                releaseNotesTextBox.Text = "No updates are available for this device.";
            }
            else if (updateListView.SelectedItems.Count == 0)
            {
                updateListView.Items[0].Selected = true;
            }
            // Status or IsForgotten may have changed, so the button state and the Forget text are
            // refreshed.
            UpdateButtons();
        }

        private static string GetStatusText(UpdateItem item)
        {
            var text = item.StatusText;
            if (item.IsForgotten)
            {
                // A forgotten item with StatusText "Downloading..." shows "Forgotten,
                // Downloading..."; with empty StatusText it shows "Forgotten".
                text = string.IsNullOrEmpty(text) ? "Forgotten" : "Forgotten, " + text;
            }
            return text;
        }

        private UpdateItem SelectedItem => updateListView.SelectedItems.Count > 0 ? updateListView.SelectedItems[0].Tag as UpdateItem : null;

        private void UpdateButtons()
        {
            var item = SelectedItem;
            // Download is disabled while Processing, so one item is not fetched twice at once;
            // after Done or Error it can be pressed again.
            downloadButton.Enabled = item != null && item.Status != DownloadStatus.Processing;
            forgetButton.Enabled = item != null;
            forgetButton.Text = item != null && item.IsForgotten ? "Remember version" : "Forget version";
        }

        private async Task ShowReleaseNotesAsync(UpdateItem item)
        {
            // Null means not fetched yet; a null result is stored as empty so the fetch runs once
            // per item. Items are rebuilt on each ShowWindow, so notes are fetched again when the
            // form is shown again.
            if (item.ReleaseNotes == null)
            {
                releaseNotesTextBox.Text = "Loading release notes...";
                item.ReleaseNotes = await acapUpdateHandler.DownloadAcapRelNotesAsync(item.Update) ?? string.Empty;
            }

            // The selection may have moved on while the notes were fetched.
            if (item == SelectedItem)
            {
                // "\r\n" is first reduced to "\n" so the second Replace does not double it:
                // "a\r\nb\nc" becomes "a\nb\nc", then every "\n" becomes Environment.NewLine,
                // which the multiline TextBox needs for line breaks.
                releaseNotesTextBox.Text = string.IsNullOrWhiteSpace(item.ReleaseNotes)
                    ? "No release notes are available for this version."
                    : item.ReleaseNotes.Replace("\r\n", "\n").Replace("\n", Environment.NewLine);
            }
        }

        private async Task DownloadAsync(UpdateItem item)
        {
            // Read before the await, so the download keeps this folder even if the box is edited
            // meanwhile.
            var folder = folderTextBox.Text;
            item.Status = DownloadStatus.Processing;
            item.StatusText = "Downloading...";
            // This runs before the first await, so Download is disabled before the click handler
            // returns.
            UpdateList();

            try
            {
                // The handler compares the package's SHA-256 hash with the store's and throws on a
                // mismatch, so a package that reaches this point is the one the store published.
                var binary = await acapUpdateHandler.DownloadAcapBinaryAsync(item.Update);
                // A null result is thrown so it ends in the catch below and is shown like any
                // other failure.
                if (binary == null)
                {
                    throw new Exception("The package could not be downloaded");
                }

                // CreateDirectory does nothing for an existing folder; WriteAllBytes replaces a
                // file of the same name.
                Directory.CreateDirectory(folder);
                var filePath = Path.Combine(folder, GetFileName(item));
                File.WriteAllBytes(filePath, binary);

                item.Status = DownloadStatus.Done;
                item.StatusText = "Saved to " + filePath;
                Log.Info("ACAP {0} {1} saved to {2}", item.Name, item.Update.AcapVersion.Version, filePath);
                Tracker.Instance.TrackEvent("ACAP Update Downloaded", "DeviceId", DataLoggingHelper.GetDeviceId(device));
            }
            catch (Exception ex)
            {
                item.Status = DownloadStatus.Error;
                // Hash mismatches, network errors and file errors all end here, with the exception
                // message shown in the Status column.
                item.StatusText = "Refused: " + ex.Message;
                Log.Error("ACAP " + item.Name + " " + item.Update.AcapVersion.Version + " download failed", ex);
                Tracker.Instance.TrackError("ACAP Update Download Failed", ex);
            }

            // The form may have been disposed while the download was awaited; its controls are
            // then not touched.
            if (!IsDisposed)
            {
                UpdateList();
            }
        }

        /// <summary>
        /// Name and version with characters not allowed in file names replaced by '_'.
        /// </summary>
        private static string GetFileName(UpdateItem item)
        {
            // Name "Foo" with version "1.2" gives "Foo_1.2.bin"; an empty name uses "acap" plus
            // the Id. Invalid characters are then replaced, so "A:B" with "1.0" becomes
            // "A_B_1.0.bin".
            var name = (string.IsNullOrEmpty(item.Name) ? "acap" + item.Update.AcapVersion.Id : item.Name) + "_" + item.Update.AcapVersion.Version + ".bin";
            return Path.GetInvalidFileNameChars().Aggregate(name, (current, c) => current.Replace(c, '_'));
        }

        private void UpdateListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Exceptions are sent to the tracker instead of leaving the event handler.
            try
            {
                UpdateButtons();
                var item = SelectedItem;
                if (item != null)
                {
                    // The task is not awaited here; it is passed to Track with a label.
                    ShowReleaseNotesAsync(item).Track(Tracker.Instance, "Show ACAP Release Notes");
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        private void DownloadButton_Click(object sender, EventArgs e)
        {
            var item = SelectedItem;
            if (item != null)
            {
                // Not awaited; the task is passed to Track, and DownloadAsync handles its own
                // failures in its catch.
                DownloadAsync(item).Track(Tracker.Instance, "Download ACAP Update");
            }
        }

        private void ForgetButton_Click(object sender, EventArgs e)
        {
            try
            {
                var item = SelectedItem;
                if (item == null)
                {
                    return;
                }

                if (item.IsForgotten)
                {
                    // The handler is updated before the local flag, so if it throws the flag and
                    // list stay as they were.
                    acapUpdateHandler.RemoveForgottenVersion(item.Update);
                }
                else
                {
                    acapUpdateHandler.AddForgottenVersion(item.Update);
                    Tracker.Instance.TrackEvent("ACAP Update Version Forgotten", "DeviceId", DataLoggingHelper.GetDeviceId(device));
                }
                item.IsForgotten = !item.IsForgotten;
                UpdateList();
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        private void BrowseButton_Click(object sender, EventArgs e)
        {
            // The dialog opens at the folder now in the box and changes the box only on OK.
            using (var dialog = new FolderBrowserDialog { SelectedPath = folderTextBox.Text })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    folderTextBox.Text = dialog.SelectedPath;
                }
            }
        }

        /// <summary>
        /// The list and notes stretch with the form and the buttons stay at the bottom right; the
        /// form cannot shrink below 500 by 400.
        /// </summary>
        private void InitializeComponent()
        {
            this.titleLabel = new Label();
            this.updateListView = new ListView();
            this.nameColumnHeader = new ColumnHeader();
            this.installedColumnHeader = new ColumnHeader();
            this.availableColumnHeader = new ColumnHeader();
            this.statusColumnHeader = new ColumnHeader();
            this.releaseNotesLabel = new Label();
            this.releaseNotesTextBox = new TextBox();
            this.folderLabel = new Label();
            this.folderTextBox = new TextBox();
            this.browseButton = new Button();
            this.downloadButton = new Button();
            this.forgetButton = new Button();
            this.closeButton = new Button();
            this.SuspendLayout();
            // 
            // titleLabel
            // 
            this.titleLabel.AutoSize = true;
            this.titleLabel.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.titleLabel.Location = new Point(12, 9);
            this.titleLabel.Name = "titleLabel";
            this.titleLabel.Text = "Updates";
            // 
            // updateListView
            // 
            this.updateListView.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.updateListView.Columns.AddRange(new ColumnHeader[] {
            this.nameColumnHeader,
            this.installedColumnHeader,
            this.availableColumnHeader,
            this.statusColumnHeader});
            this.updateListView.FullRowSelect = true;
            this.updateListView.HideSelection = false;
            this.updateListView.Location = new Point(15, 40);
            this.updateListView.MultiSelect = false;
            this.updateListView.Name = "updateListView";
            this.updateListView.Size = new Size(593, 140);
            this.updateListView.TabIndex = 0;
            this.updateListView.View = View.Details;
            this.updateListView.SelectedIndexChanged += new EventHandler(this.UpdateListView_SelectedIndexChanged);
            this.nameColumnHeader.Text = "Application";
            this.nameColumnHeader.Width = 180;
            this.installedColumnHeader.Text = "Installed";
            this.installedColumnHeader.Width = 80;
            this.availableColumnHeader.Text = "Available";
            this.availableColumnHeader.Width = 80;
            this.statusColumnHeader.Text = "Status";
            this.statusColumnHeader.Width = 240;
            // 
            // releaseNotesLabel
            // 
            this.releaseNotesLabel.AutoSize = true;
            this.releaseNotesLabel.Location = new Point(12, 190);
            this.releaseNotesLabel.Name = "releaseNotesLabel";
            this.releaseNotesLabel.Text = "Release notes";
            // 
            // releaseNotesTextBox
            // 
            this.releaseNotesTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.releaseNotesTextBox.Location = new Point(15, 208);
            this.releaseNotesTextBox.Multiline = true;
            this.releaseNotesTextBox.Name = "releaseNotesTextBox";
            this.releaseNotesTextBox.ReadOnly = true;
            this.releaseNotesTextBox.ScrollBars = ScrollBars.Vertical;
            this.releaseNotesTextBox.Size = new Size(593, 150);
            this.releaseNotesTextBox.TabIndex = 1;
            // 
            // folderLabel
            // 
            this.folderLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.folderLabel.AutoSize = true;
            this.folderLabel.Location = new Point(12, 371);
            this.folderLabel.Name = "folderLabel";
            this.folderLabel.Text = "Save to";
            // 
            // folderTextBox
            // 
            this.folderTextBox.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.folderTextBox.Location = new Point(70, 368);
            this.folderTextBox.Name = "folderTextBox";
            this.folderTextBox.Size = new Size(450, 20);
            this.folderTextBox.TabIndex = 2;
            // 
            // browseButton
            // 
            this.browseButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.browseButton.Location = new Point(528, 366);
            this.browseButton.Name = "browseButton";
            this.browseButton.Size = new Size(80, 24);
            this.browseButton.TabIndex = 3;
            this.browseButton.Text = "Browse...";
            this.browseButton.Click += new EventHandler(this.BrowseButton_Click);
            // 
            // downloadButton
            // 
            this.downloadButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.downloadButton.Image = Properties.Resources.UpdateIcon;
            this.downloadButton.ImageAlign = ContentAlignment.MiddleLeft;
            this.downloadButton.Location = new Point(292, 404);
            this.downloadButton.Name = "downloadButton";
            this.downloadButton.Size = new Size(100, 28);
            this.downloadButton.TabIndex = 4;
            this.downloadButton.Text = "Download";
            this.downloadButton.Click += new EventHandler(this.DownloadButton_Click);
            // 
            // forgetButton
            // 
            this.forgetButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.forgetButton.Location = new Point(400, 404);
            this.forgetButton.Name = "forgetButton";
            this.forgetButton.Size = new Size(120, 28);
            this.forgetButton.TabIndex = 5;
            this.forgetButton.Text = "Forget version";
            this.forgetButton.Click += new EventHandler(this.ForgetButton_Click);
            // 
            // closeButton
            // 
            this.closeButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.closeButton.DialogResult = DialogResult.Cancel;
            this.closeButton.Location = new Point(528, 404);
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new Size(80, 28);
            this.closeButton.TabIndex = 6;
            this.closeButton.Text = "Close";
            // 
            // AcapUpdateForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.closeButton;
            this.ClientSize = new Size(620, 444);
            this.Controls.Add(this.titleLabel);
            this.Controls.Add(this.updateListView);
            this.Controls.Add(this.releaseNotesLabel);
            this.Controls.Add(this.releaseNotesTextBox);
            this.Controls.Add(this.folderLabel);
            this.Controls.Add(this.folderTextBox);
            this.Controls.Add(this.browseButton);
            this.Controls.Add(this.downloadButton);
            this.Controls.Add(this.forgetButton);
            this.Controls.Add(this.closeButton);
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.MinimumSize = new Size(500, 400);
            this.Name = "AcapUpdateForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "App updates";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
