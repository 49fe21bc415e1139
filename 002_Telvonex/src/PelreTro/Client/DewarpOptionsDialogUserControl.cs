/*
 * Options page for the dewarp view. The constructor replaces the designer texts with localized
 * resource strings, and the public properties read and write the trackbar, checkboxes and snapshot
 * path textbox directly. Init records the snapshot and compatibility-rendering checkbox states as
 * a baseline, syncs the snapshot path controls with the snapshot checkbox, and enables operator
 * control only for administrators. Close compares against that baseline and shows a restart notice
 * when either setting changed.
 */
using Telvonex.OptimizerCommon.UI.Elements;
using System;
using System.Windows.Forms;

namespace PelreTro.Client
{
	public partial class DewarpOptionsDialogUserControl : VideoOS.Platform.Client.OptionsDialogUserControl
	{
		private bool initialSnapshotAvailableState = false;
		private bool initialRenderer = false;

		public DewarpOptionsDialogUserControl()
		{
			InitializeComponent();

			this.grbAdminOptions.Text = Properties.Resources.AdministratorOptions;
			this.grbJoystickSensitivity.Text = Properties.Resources.JoystickSensitivity;
			this.grbRenderingOptions.Text = Properties.Resources.RenderingOptions;
			this.grbSnapshotsOptions.Text = Properties.Resources.SnapshotOptions;
			this.cbAllowOperatorControl.Text = Properties.Resources.AllowOperatorControl;
			this.cbAlwaysShowOverlay.Text = Properties.Resources.AlwaysShowTextOverlay;
			this.cbEnableSnapshots.Text = Properties.Resources.EnableSnapshots;
			this.cbShowFps.Text = Properties.Resources.ShowFPS;
			this.cbRenderer.Text = Properties.Resources.UseCompatibilityRendering;
			this.lblAlwaysShowTextOverlay.Text = Properties.Resources.AlwaysShowTextOverlayDescription;
			this.lblMin.Text = Properties.Resources.JoystickSliderMin;
			this.lblMax.Text = Properties.Resources.JoystickSliderMax;
			this.lblPath.Text = Properties.Resources.Location;
			this.lblRenderingOptions.Text = Properties.Resources.RenderingOptionsDescription;

            // With the designer range of 0 to 100, a tick every 10 gives 11 marks.
            this.trackBar1.TickFrequency = 10;
        }

		/// <summary>
		/// The range is the trackbar's 0 to 100, and TrackBar rejects values outside it with an
		/// ArgumentOutOfRangeException.
		/// </summary>
		public int JoystickSensitivity
		{
			get => this.trackBar1.Value;
            set => this.trackBar1.Value = value;
        }

		public bool Renderer
		{
			get =>cbRenderer.Checked;
			set =>cbRenderer.Checked=value;
		}

		public bool ShowFPS
		{
			get =>cbShowFps.Checked;
			set =>cbShowFps.Checked=value;
		}

		public bool ShowOverlay
		{
			get =>cbAlwaysShowOverlay.Checked;
			set =>cbAlwaysShowOverlay.Checked=value;
		}

		public bool EnableSnapshot
		{
			get =>cbEnableSnapshots.Checked;
			set =>cbEnableSnapshots.Checked = value;
		}

		public string SnapshotPath
		{
			get =>txtSnapshots.Text;
            set =>txtSnapshots.Text=value;
        }

		public bool AllowOperatorControl
		{
			get =>cbAllowOperatorControl.Checked;
            set =>cbAllowOperatorControl.Checked = value;
        }

		public override void Init()
		{
			// Whatever the checkboxes hold now, including values set through the properties
			// beforehand, becomes the baseline that Close compares against.
			this.initialSnapshotAvailableState = cbEnableSnapshots.Checked;
			this.initialRenderer = cbRenderer.Checked;

			UpdateSnapshotAvailibility();

			if (VideoDewarpDefinition.isAdmin)
				cbAllowOperatorControl.Enabled = true;
			else
				cbAllowOperatorControl.Enabled = false;
		}

		public override void Close()
		{
			// Only these two settings trigger the notice, so toggling snapshots on and back off
			// before closing leaves no difference and shows nothing.
			if ((this.initialSnapshotAvailableState != this.cbEnableSnapshots.Checked) ||
				(this.initialRenderer != this.cbRenderer.Checked))
			{
				InfoDisplay infoDisplay = new InfoDisplay(Properties.Resources.ChangesRequireRestart);
				infoDisplay.ShowDialog();
			}
		}

		private void groupBox3_Enter(object sender, EventArgs e)
		{
		}

		private void cbEnableSnapshots_CheckedChanged(object sender, EventArgs e)
		{
			UpdateSnapshotAvailibility();
		}

		/// <summary>
		/// Keeps the location label and textbox enabled only while snapshots are enabled.
		/// </summary>
		private void UpdateSnapshotAvailibility()
		{
			lblPath.Enabled=cbEnableSnapshots.Checked;
			txtSnapshots.Enabled=cbEnableSnapshots.Checked;
		}

		private void lblPath_Click(object sender, EventArgs e)
		{
		}

		private void button1_Click(object sender, EventArgs e)
		{
			var dialog = new FolderBrowserDialog();
			dialog.ShowNewFolderButton = true;
			// On cancel the textbox keeps its previous path.
			if (dialog.ShowDialog() == DialogResult.OK)
			{
				txtSnapshots.Text = dialog.SelectedPath;
				var folder = dialog.RootFolder;
			}
		}
	}
}
