/*
 * Renders one device as a clickable row with a type icon, a status icon, the device name and a
 * "more" button in a four-column table. The DeviceStatus, IsUpdate and IsSelected properties and
 * ApplyTheme all lead to UpdateControls, which rebuilds the name suffix, the status icon and the
 * colors from the current fields. A click anywhere on the row or on the more button marks the row
 * selected and raises OnSelected. A right click or the more button then asks OnContextMenuNeeded
 * listeners for a menu. Tooltip text is rebuilt from device details that are requested each time
 * the tooltip pops up.
 */
using Telvonex.OptimizerCommon.UI;
using Telvonex.OptimizerCommon.UI.Util;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Telvonex.DeviceBrowser.Properties;
using System.Drawing;
using Telvonex.LoggerRegistryConfig;
using System.Threading.Tasks;

namespace Telvonex.DeviceBrowser.UI.Controls
{
    internal class DeviceControl : UserControl, ISupportTheme
    {
        /// <summary>
        /// Colors used by UpdateControls; this stays a default Theme until ApplyTheme replaces it.
        /// </summary>
        Theme theme = new Theme();
        /// <summary>
        /// Type-specific icon, chosen once in the constructor and recolored by UpdateControls on
        /// every redraw.
        /// </summary>
        private Image baseIcon;
        private bool isSelected;
        private bool isUpdate;
        private DeviceStatus deviceStatus;

        private System.ComponentModel.IContainer components;
        private DoubleBufferedTableLayoutPanel tableLayoutPanel;
        private System.Windows.Forms.PictureBox pictureBox;
        private System.Windows.Forms.Label nameLabel;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.PictureBox statusIcon;
        private IconButton moreButton;

        public DeviceControl(Device device)
        {
            InitializeComponent();
            // Device must be set before the switch below and before Load runs, because both
            // UpdateControls and UpdateToolTip read it.
            Device = device;

            // Load right base icon
            switch (Device.DeviceType)
            {
                case DeviceType.Radar:
                    baseIcon = Resources.Radar_20x20;
                    break;
                case DeviceType.Speaker:
                    baseIcon = Resources.Speaker_24x24;
                    break;
                case DeviceType.Camera:
                    baseIcon = Resources.Camera_24x24;
                    break;
                case DeviceType.Generic:
                // Generic and any type not listed above share the generic devices icon.
                default:
                    baseIcon = Resources.TelvonexDevices_24x24;
                    break;
            }
        }
        #region Event Handlers
        public event EventHandler OnSelected;

        public event ContextMenuStripNeededEventHandler OnContextMenuNeeded;

        #endregion

        #region Properties
        public Device Device
        {
            get;
            private set;
        }

        public DeviceStatus DeviceStatus
        {
            get
            {
                return deviceStatus;
            }

            set
            {
                // Redraws only on an actual change, so assigning the same status again does
                // nothing.
                if (value != deviceStatus)
                {
                    deviceStatus = value;
                    UpdateControls();
                }
            }
        }

        public bool IsUpdate
        {
            get
            {
                return isUpdate;
            }

            set
            {
                if (value != isUpdate)
                {
                    isUpdate = value;
                    UpdateControls();
                }
            }
        }

        public bool IsSelected
        {
            get
            {
                return isSelected;
            }

            set
            {
                // OnSelected fires only when the value changes from false to true; clearing the
                // selection redraws the row but raises no event.
                if (value != isSelected)
                {
                    isSelected = value;

                    UpdateControls();
                    if (isSelected)
                    {
                        OnSelected?.Invoke(this, EventArgs.Empty);
                    }
                }
            }
        }

        #endregion

        #region Methods
        public void ApplyTheme(Theme theme)
        {
            // Stores the theme and redraws at once, so the highlight colors follow it.
            this.theme = theme;
            UpdateControls();
        }
        #endregion

        #region Protected Methods
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                toolTip.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
        #region Private Methods
        private void UpdateToolTip()
        {
            // The pictureBox tip serves as the last text shown. When the rebuilt text matches it,
            // none of the three tips is touched, so the statusIcon tip is only reconsidered when
            // the device text itself changes.
            string currentToolTip = toolTip.GetToolTip(pictureBox);
            string online = deviceStatus == DeviceStatus.Online ? "(Online)" : string.Empty;
            // Fills the resource format with the name, then the "(Online)" marker or an empty
            // string, then host, serial number and model, in that order.
            string newToolTip = string.Format(Properties.Resources.DeviceToolTip, Device.Name, online, Device.Host, Device.SerialNumber, Device.Model);
            if (newToolTip != currentToolTip)
            {
                toolTip.SetToolTip(pictureBox, newToolTip);
                toolTip.SetToolTip(nameLabel, newToolTip);
                // The statusIcon tip follows the same priority as its image: a pending update wins
                // over online status, and any other status shows the full device text.
                if (isUpdate)
                {
                    toolTip.SetToolTip(statusIcon, "An update is available for this device");
                }
                else if (deviceStatus == DeviceStatus.Online)
                {
                    toolTip.SetToolTip(statusIcon, "Online");
                }
                else
                {
                    toolTip.SetToolTip(statusIcon, newToolTip);
                }
            }
        }

        private void UpdateControls()
        {
            // Update name, holding status
            string name = Device.Name;
            // Status picks both a name suffix and a colorized status icon. For example, CanOnboard
            // turns "Cam1" into "Cam1 [Discovered]" with a yellow icon, while Online leaves the
            // name unchanged and uses the selected fore color when the row is selected. Offline
            // and any unlisted status clear the icon.
            switch (deviceStatus)
            {
                case DeviceStatus.CanOnboard:
                    name += " [Discovered]";
                    statusIcon.Image = ImageManipulator.Colorize(Resources.StatusIcon, BrandColors.Yellow5); // Discovered
                    break;
                case DeviceStatus.Onboarded:
                    name += " [Connected]";
                    statusIcon.Image = ImageManipulator.Colorize(Resources.StatusIcon, BrandColors.Green); // Onboarded
                    break;
                case DeviceStatus.IpDiscovered:
                case DeviceStatus.Online:
                    statusIcon.Image = ImageManipulator.Colorize(Resources.StatusIcon, isSelected ? theme.SelectedForeColor : BrandColors.Green); // Online
                    break;
                case DeviceStatus.Offline:
                    statusIcon.Image = null;
                    break;
                default:
                    statusIcon.Image = null;
                    break;
            }

            // Update update status
            if (isUpdate)
            {
                // A pending update replaces whatever status icon was chosen above, drawn white
                // when selected and blue otherwise.
                statusIcon.Image = isSelected ? ImageManipulator.Colorize(Resources.UpdateIcon, System.Drawing.Color.White): ImageManipulator.Colorize(Resources.UpdateIcon, BrandColors.Blue4);
            }
            nameLabel.Text = name;

            // Update highlight
            BackColor = isSelected ? theme.SelectedBackColor : theme.BackColor;
            nameLabel.ForeColor = isSelected ? theme.SelectedForeColor : theme.ForeColor;
            if (isSelected)
            {
                pictureBox.Image = ImageManipulator.Colorize(baseIcon, theme.SelectedForeColor);
                // Recolors the button's current image rather than reloading it from resources, so
                // each redraw starts from the last colorized version.
                moreButton.Image = ImageManipulator.Colorize(moreButton.Image, theme.SelectedForeColor);
                moreButton.BackColor = theme.SelectedBackColor;
            }
            else
            {
                pictureBox.Image = ImageManipulator.Colorize(baseIcon, theme.ForeColor);
                moreButton.Image = ImageManipulator.Colorize(moreButton.Image, theme.ForeColor);
                moreButton.BackColor = theme.BackColor;
            }
        }

        private void ShowContextMenu()
        {
            // With no listener, or with a listener that leaves ContextMenuStrip null, nothing is
            // shown.
            if (OnContextMenuNeeded != null)
            {
                ContextMenuStripNeededEventArgs e = new ContextMenuStripNeededEventArgs(Device);
                OnContextMenuNeeded(this, e);
                if (e.ContextMenuStrip != null)
                {
                    // The menu opens at the screen position of the cursor, not at a position
                    // relative to this control.
                    e.ContextMenuStrip.Show(Cursor.Position);
                }
            }
        }
        #endregion

        #region Event Handlers
        private void ContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            Focus(); // Make sure we gain focus before doing anything else
        }

        private void DeviceControl_Load(object sender, EventArgs e)
        {
            // Exceptions during setup are reported to the tracker instead of escaping the Load
            // event.
            try
            {
                // Do control setup
                nameLabel.Text = Device.Name;

                // Customize colors and UI based on Theme settings
                UpdateControls();

                // Load tooltip
                UpdateToolTip();
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        private void DeviceControl_MouseClick(object sender, MouseEventArgs e)
        {
            try
            {
                // Sets the field directly instead of going through IsSelected, so OnSelected is
                // raised on every click, even when the row was already selected.
                isSelected = true;
                UpdateControls();
                OnSelected?.Invoke(this, EventArgs.Empty);
                //handle right click
                if (e.Button == MouseButtons.Right)
                {
                    ShowContextMenu();
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        private void ToolTip_Popup(object sender, PopupEventArgs e)
        {
            // Each tooltip popup starts a details request. The tip shown now uses the data already
            // held and is refreshed once the request completes.
            Device.RequestDeviceDetailsAsync().ContinueWith((a) =>
            {
                if (a.IsFaulted)
                {
                    Log.Error("Failed to retrieve device details", a.Exception?.InnerException);
                }
                // Runs on the UI synchronization context captured at popup time, so UpdateToolTip
                // can touch the controls. The tip is refreshed even after a failure, using
                // whatever details the device already holds.
                UpdateToolTip();
            },TaskScheduler.FromCurrentSynchronizationContext()) ;
        }
        private void MoreButton_Click(object sender, EventArgs e)
        {
            try
            {
                //update selected state
                isSelected = true;
                // Follows the same selection path as a left click, but the menu is always
                // requested.
                UpdateControls();
                OnSelected?.Invoke(this, EventArgs.Empty);
                ShowContextMenu();
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }
        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Builds the row. Columns 0, 1 and 3 size to their content, and column 2, holding the name
        /// label, takes the remaining width. The row panel and every child except the more button
        /// share the MouseClick handler.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.tableLayoutPanel = new DoubleBufferedTableLayoutPanel();
            this.pictureBox = new System.Windows.Forms.PictureBox();
            this.statusIcon = new System.Windows.Forms.PictureBox();
            this.nameLabel = new System.Windows.Forms.Label();
            this.moreButton = new IconButton();
            this.tableLayoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusIcon)).BeginInit();
            this.SuspendLayout();
            // 
            // toolTip
            // 
            this.toolTip.Popup += new System.Windows.Forms.PopupEventHandler(this.ToolTip_Popup);
            // 
            // tableLayoutPanel
            // 
            this.tableLayoutPanel.AutoSize = true;
            this.tableLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel.BackColor = System.Drawing.Color.Transparent;
            this.tableLayoutPanel.ColumnCount = 4;
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel.Controls.Add(this.pictureBox, 0, 0);
            this.tableLayoutPanel.Controls.Add(this.statusIcon, 1, 0);
            this.tableLayoutPanel.Controls.Add(this.nameLabel, 2, 0);
            this.tableLayoutPanel.Controls.Add(this.moreButton, 3, 0);
            this.tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.RowCount = 1;
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 150F));
            this.tableLayoutPanel.Size = new System.Drawing.Size(772, 32);
            this.tableLayoutPanel.TabIndex = 0;
            this.tableLayoutPanel.MouseClick += new System.Windows.Forms.MouseEventHandler(this.DeviceControl_MouseClick);
            // 
            // pictureBox
            // 
            this.pictureBox.Location = new System.Drawing.Point(10, 4);
            this.pictureBox.Margin = new System.Windows.Forms.Padding(10, 4, 0, 4);
            this.pictureBox.Name = "pictureBox";
            this.pictureBox.Size = new System.Drawing.Size(24, 24);
            this.pictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pictureBox.TabIndex = 2;
            this.pictureBox.TabStop = false;
            this.pictureBox.MouseClick += new System.Windows.Forms.MouseEventHandler(this.DeviceControl_MouseClick);
            // 
            // statusIcon
            // 
            this.statusIcon.Image = Resources.UpdateIcon;
            this.statusIcon.Location = new System.Drawing.Point(34, 0);
            this.statusIcon.Margin = new System.Windows.Forms.Padding(0);
            this.statusIcon.Name = "statusIcon";
            this.statusIcon.Size = new System.Drawing.Size(24, 32);
            this.statusIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.statusIcon.TabIndex = 7;
            this.statusIcon.TabStop = false;
            this.statusIcon.MouseClick += new System.Windows.Forms.MouseEventHandler(this.DeviceControl_MouseClick);
            // 
            // nameLabel
            // 
            this.nameLabel.AutoEllipsis = true;
            this.nameLabel.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.nameLabel.ForeColor = System.Drawing.SystemColors.GrayText;
            this.nameLabel.Location = new System.Drawing.Point(58, 8);
            this.nameLabel.Margin = new System.Windows.Forms.Padding(0, 8, 3, 0);
            this.nameLabel.Name = "nameLabel";
            this.nameLabel.Size = new System.Drawing.Size(681, 20);
            this.nameLabel.TabIndex = 4;
            this.nameLabel.Text = "Name";
            this.nameLabel.MouseClick += new System.Windows.Forms.MouseEventHandler(this.DeviceControl_MouseClick);
            // 
            // moreButton
            // 
            this.moreButton.BackColor = System.Drawing.Color.White;
            this.moreButton.Image = Resources.More_16x16;
            this.moreButton.Location = new System.Drawing.Point(748, 0);
            this.moreButton.Margin = new System.Windows.Forms.Padding(0);
            this.moreButton.Name = "moreButton";
            this.moreButton.Size = new System.Drawing.Size(24, 32);
            this.moreButton.TabIndex = 8;
            this.moreButton.Text = "More options";
            this.toolTip.SetToolTip(this.moreButton, "More options");
            this.moreButton.UseVisualStyleBackColor = false;
            this.moreButton.Click += new System.EventHandler(this.MoreButton_Click);
            // 
            // DeviceControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.tableLayoutPanel);
            this.DoubleBuffered = true;
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "DeviceControl";
            this.Size = new System.Drawing.Size(772, 32);
            this.Load += new System.EventHandler(this.DeviceControl_Load);
            this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.DeviceControl_MouseClick);
            this.tableLayoutPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusIcon)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
