/*
 * Pairs each VMS device with a device from the imported site design. On activation it requests
 * details for every VMS device in parallel, then on the UI thread builds one pairing row per VMS
 * device. A row gets a preselected candidate when exactly one design device and exactly one VMS
 * device share its model. The grid's validity is mirrored into the step's IsValid and into the
 * shared ImportStepComplete flag that step 4 reads. On leaving a valid step, every row with a
 * chosen design device is written to the shared PairedDevices list.
 */
using Telvonex.ApplicationTracking;
using Telvonex.OptimizerCommon.UI.Controls.Wizard;
using Telvonex.OptimizerCommon.Util;
using GarlaLio.Options.SiteDesigner.UI.DevicePairing;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using Telvonex.OptimizerCommon.Tracking;

namespace GarlaLio.Options.SiteDesigner.UI
{
    internal class SiteDesignImportWizardStep3 : WizardStep
    {
        private readonly SiteDesignImportWizardData sharedData;
        private CancellationTokenSource cts;
        /// <summary>
        /// Revision the pairing list was last built for; it stays null until the first load
        /// completes, so the first activation always loads.
        /// </summary>
        private string selectedSiteDesignRevision;

        public SiteDesignImportWizardStep3(SiteDesignImportWizardData data)
        {
            InitializeComponent();
            sharedData = data;
            devicePairingGrid.ViewModel.IsValidChanged += DevicePairingGrid_IsValidChanged;
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            //prevent recalculation of devices in case step3 is being opened again after pressing back button on step 4
            if (selectedSiteDesignRevision != sharedData.SiteDesign.Settings.Revision)
            {
                // A fresh token for each load; OnDeactivated cancels it, so leaving the step
                // before the details arrive skips building the list.
                cts = new CancellationTokenSource();
                // OnActivated does not await this task and returns while the device details are
                // still loading.
                InitPairingAsync(cts.Token).Track(Tracker.Instance, "Load Devices From VMS");
            }
            else
            {
                // Same revision as last time: the existing rows and the user's selections are
                // kept, and only the content that OnDeactivated disabled is re-enabled.
                devicePairingGrid.MainContent.IsEnabled = true;
            }
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            cts?.Cancel();
            if (IsValid)
            {
                // Rows with no selected design device are dropped; each remaining row becomes a
                // PairedDevice of its VMS device and the chosen design device.
                var pairedDeviceList = devicePairingGrid.ViewModel.DevicesToPair.Where(dp => dp.SelectedSdDevice != null);
                sharedData.PairedDevices = pairedDeviceList.Select(d => new PairedDevice(d.Device, d.SelectedSdDevice.Device)).ToList();
            }

            // Stays disabled while the step is hidden; OnActivated or the load callback enables it
            // again.
            devicePairingGrid.MainContent.IsEnabled = false;
        }

        private async Task InitPairingAsync(CancellationToken token)
        {
            //Task.WhenAll() to await all Task which gets device details, so we can continue with this thread.
            await Task.WhenAll(from i in sharedData.VmsDevices
                               select i.RequestDeviceDetailsAsync());
            // The token is checked only after all detail requests have finished, because the
            // requests themselves are not given the token.
            if (!token.IsCancellationRequested)
            {
                // Grid updates are posted to this control's UI thread.
                this.BeginInvoke(new Action(() =>
                {
                    // The revision is recorded only once a load completes, so a cancelled load is
                    // simply retried on the next activation.
                    selectedSiteDesignRevision = sharedData.SiteDesign.Settings.Revision;
                    PopulateDeviceToPairList();
                    devicePairingGrid.IsEnabled = true;
                    devicePairingGrid.MainContent.IsEnabled = true;
                }));
            }
        }

        [Localizable(false)]
        private void PopulateDeviceToPairList()
        {
            //MP: multiple candidate sites can be selected for one camera.
            //SD: each candidate site can be only matched with one camera.

            List<DeviceToPairViewModel> candidateDevices = new List<DeviceToPairViewModel>();
            // One CandidateDevice per design device, and the same list is passed to every row, so
            // each row offers the same candidates.
            List<CandidateDevice> sdDevices = new List<CandidateDevice>(from d in sharedData.SiteDesign.Settings.Items.Devices
                                                                        select new CandidateDevice(d));

            // Match cameras with candidate devices
            foreach (var vmsDevice in sharedData.VmsDevices)
            {
                var devicePairingItem = new DeviceToPairViewModel(vmsDevice, sdDevices);
                AutoSelectCandidateForDevice(devicePairingItem, sdDevices);
                candidateDevices.Add(devicePairingItem);
            }

            devicePairingGrid.ViewModel.InitDevicesToPairView(candidateDevices);
        }

        private void AutoSelectCandidateForDevice(DeviceToPairViewModel deviceToPair, List<CandidateDevice> candidateDevices)
        {
            // Both queries are lazy and are re-evaluated by Any, Count and First. Candidates are
            // matched through DevicePairingHelper, while VMS devices are matched by Model.Equals.
            var sameModelCandidates = candidateDevices.Where(cd => DevicePairingHelper.IsSameModel(deviceToPair, cd.Device));
            var sameModelSiteDesignerDevices = sharedData.VmsDevices.Where(dp => dp.Model.Equals(deviceToPair.Model));
            if (sameModelCandidates.Any())
            {
                deviceToPair.HasSameModelCandidates = true;
                // Example: if one design device and two VMS cameras share a model, nothing is
                // selected, because either camera could take it. HasSameModelCandidates is still
                // set to true.
                if (sameModelCandidates.Count() == 1 && sameModelSiteDesignerDevices.Count() == 1)
                {
                    var dev = sameModelCandidates.First();
                    deviceToPair.SelectedSdDevice = dev;
                }
            }
        }

        /// <summary>
        /// Runs each time the grid's validity changes; exceptions are tracked rather than rethrown.
        /// </summary>
        private void DevicePairingGrid_IsValidChanged(object sender, EventArgs e)
        {
            try
            {
                IsValid = devicePairingGrid.ViewModel.IsValid;
                // Step 4 starts applying the design only when this flag is true.
                sharedData.ImportStepComplete = devicePairingGrid.ViewModel.IsValid;
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        #region Component Designer generated code

        private IContainer components;
        private TableLayoutPanel containerPanel;
        private TableLayoutPanel mainLayoutPanel;
        private ElementHost elementHost2;
        private DevicePairing.DevicePairingGrid devicePairingGrid;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
                if (cts != null)
                {
                    cts.Cancel();
                    cts.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Hosts the WPF DevicePairingGrid in an ElementHost that fills a single-cell table. The
        /// table is anchored top and bottom, so it stretches vertically but keeps its width.
        /// </summary>
        private void InitializeComponent()
        {
            containerPanel = new TableLayoutPanel();
            mainLayoutPanel = new TableLayoutPanel();
            elementHost2 = new ElementHost();
            devicePairingGrid = new DevicePairing.DevicePairingGrid();
            containerPanel.SuspendLayout();
            mainLayoutPanel.SuspendLayout();
            SuspendLayout();
            containerPanel.ColumnCount = 1;
            containerPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100.0f));
            containerPanel.Controls.Add(mainLayoutPanel, 0, 0);
            containerPanel.Dock = DockStyle.Fill;
            containerPanel.Location = new System.Drawing.Point(0, 0);
            containerPanel.Margin = new Padding(0);
            containerPanel.Name = "containerPanel";
            containerPanel.RowCount = 1;
            containerPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100.0f));
            containerPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 20.0f));
            containerPanel.Size = new System.Drawing.Size(975, 659);
            containerPanel.TabIndex = 0;
            mainLayoutPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom;
            mainLayoutPanel.ColumnCount = 1;
            mainLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100.0f));
            mainLayoutPanel.Controls.Add(elementHost2, 0, 0);
            mainLayoutPanel.Location = new System.Drawing.Point(86, 3);
            mainLayoutPanel.Name = "mainLayoutPanel";
            mainLayoutPanel.RowCount = 1;
            mainLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100.0f));
            mainLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 20.0f));
            mainLayoutPanel.Size = new System.Drawing.Size(802, 653);
            mainLayoutPanel.TabIndex = 0;
            elementHost2.Dock = DockStyle.Fill;
            elementHost2.Location = new System.Drawing.Point(0, 0);
            elementHost2.Margin = new Padding(0);
            elementHost2.Name = "elementHost2";
            elementHost2.Size = new System.Drawing.Size(802, 653);
            elementHost2.TabIndex = 7;
            elementHost2.Text = "elementHost2";
            elementHost2.Child = devicePairingGrid;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = System.Drawing.SystemColors.Window;
            Controls.Add(containerPanel);
            Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            Name = "SiteDesignImportWizardStep3";
            Size = new System.Drawing.Size(975, 659);
            containerPanel.ResumeLayout(false);
            mainLayoutPanel.ResumeLayout(false);
            ResumeLayout(false);
        }

        #endregion
    }
}
