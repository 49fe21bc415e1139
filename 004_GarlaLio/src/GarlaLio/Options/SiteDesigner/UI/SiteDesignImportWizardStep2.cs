/*
 * Loads two things in parallel when the step is shown and no design is held yet: a site design,
 * fetched by access code through a web request or parsed from file content into SdRoot, and the
 * device list from DeviceFinder, run on a worker thread. Each loader posts its own result to its
 * half of the panel as a green check with counts, or a red warning with an error tooltip. After
 * both complete without a fault, Finish makes the step valid only when both sides report devices,
 * and hands the found devices to the shared wizard data. Leaving the step cancels the token and
 * stops the marquee bar.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Telvonex.ApplicationTracking;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Tracking;
using Telvonex.OptimizerCommon.UI.Controls.Wizard;
using Telvonex.OptimizerCommon.UI.Util;
using Telvonex.OptimizerCommon.Util;
using GarlaLio.Options.SiteDesigner.Api;
using GarlaLio.Options.SiteDesigner.Services;
using Newtonsoft.Json;
using GarlaLio.Properties;
using Device = Telvonex.OptimizerCommon.Util.Device;
using MarqueeBar = Telvonex.OptimizerCommon.UI.Controls.MarqueeBar;

namespace GarlaLio.Options.SiteDesigner.UI
{
    internal partial class SiteDesignImportWizardStep2 : WizardStep
    {
        /// <summary>
        /// Wizard data shared with the other steps; a non-null SiteDesign tells OnActivated that
        /// the load already ran, so it is not repeated.
        /// </summary>
        private readonly SiteDesignImportWizardData sharedData;
        private readonly ISiteDesignerWebRequestService siteDesignerWebRequestService;
        /// <summary>
        /// Replaced on each new load in OnActivated; cancelled on deactivation and disposed with
        /// the control.
        /// </summary>
        private CancellationTokenSource cts;
        /// <summary>
        /// Replaced on the worker thread with the discovery result; ShowVmsImportResult and Finish
        /// read it after the await.
        /// </summary>
        private List<Device> devices = new List<Device>();

        public SiteDesignImportWizardStep2(SiteDesignImportWizardData data)
        {
            InitializeComponent();
            sharedData = data;
            siteDesignerWebRequestService = new SiteDesignerWebRequestService();
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            // Returning to the step after a successful design load keeps the earlier results shown
            // and skips the reload.
            if (sharedData.SiteDesign == null)
            {
                // Stays false until Finish sees devices on both sides.
                IsValid = false;
                InitUI();
                devices.Clear();

                cts = new CancellationTokenSource();
                // Not awaited here; the task is handed to Track under the given event name.
                GetSiteDesignSettingsAndMilestoneDataAsync(cts.Token)
                    .Track(Tracker.Instance, "Fetch Site Design Settings And XProtect Configuration");
            }
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            statusBar.Stop(false);
            // Both loaders catch the resulting OperationCanceledException and still post their
            // result to the panel.
            cts.Cancel();
        }

        private void InitUI()
        {
            // Drops tooltips from an earlier run so an old error does not linger on a status icon.
            errorToolTip.RemoveAll();
            nameLbl.Text = string.Empty;
            camerasLbl.Text = string.Empty;
            vmsCamerasLbl.Text = string.Empty;

            designHeaderLbl.ForeColor = BrandColors.Grey8;
            nameLbl.ForeColor = BrandColors.Grey8;
            nameTitleLbl.ForeColor = BrandColors.Grey8;
            camerasLbl.ForeColor = BrandColors.Grey8;
            camerasTitleLbl.ForeColor = BrandColors.Grey8;
            vmsTitleLbl.ForeColor = BrandColors.Grey8;
            vmsCamerasLbl.ForeColor = BrandColors.Grey8;
            vmsCamerasTitleLbl.ForeColor = BrandColors.Grey8;
            statusBar.ForeColor = BrandColors.Blue4;

            designStatusPicBox.Visible = false;
            vmsStatusPicBox.Visible = false;
            statusBar.Start();
        }

        private async Task GetSiteDesignSettingsAndMilestoneDataAsync(CancellationToken ct)
        {
            // Both tasks start before the await, so the design load and the device discovery
            // overlap.
            var designTask = GetAndProcessSiteDesignerSettingsAsync(ct);
            var xProtectTask = GetAndProcessMilestoneDataAsync(ct);

            // The design loader rethrows unexpected errors; WhenAll then faults and Finish is not
            // reached.
            await Task.WhenAll(designTask, xProtectTask);

            Finish();
        }

        private async Task GetAndProcessSiteDesignerSettingsAsync(CancellationToken ct)
        {
            string errorMessage = null;
            try
            {
                // An access code wins over file content when both are set.
                if (!string.IsNullOrEmpty(sharedData.AccessCode))
                {
                    var result = await siteDesignerWebRequestService.RequestProjectDataAsync(sharedData.AccessCode, ct);
                    sharedData.SiteDesign = JsonConvert.DeserializeObject<SdRoot>(result);
                }
                else if (!string.IsNullOrEmpty(sharedData.SiteDesignerFileContent))
                {
                    sharedData.SiteDesign = JsonConvert.DeserializeObject<SdRoot>(sharedData.SiteDesignerFileContent);
                }
                else
                {
                    throw new Exception("No file or access code set");
                }
            }
            catch (System.Net.WebException webEx)
            {
                Log.Error("Error fetching site designer settings file: " + webEx.Message);
                var webResponse = webEx.Response as System.Net.HttpWebResponse;
                // A 404 response selects the not-found message; any other status, or a failure
                // with no HTTP response (null), selects the general cloud message.
                var error = webResponse?.StatusCode == System.Net.HttpStatusCode.NotFound
                    ? Resources.SiteDesignerCouldNotFindSettingsErrorMessage
                    : Resources.SiteDesignerGetSettingsFromCloudErrorMessage;

                errorMessage = error;
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception e)
            {
                Log.Error("Error when fetching and processing Site designer settings file", e);
                // The warning mark is shown with the message (it stayed hidden before), then the
                // exception is rethrown so the tracked task faults.
                ShowDesignImportResult(Resources.SiteDesignerSiteDesignerGenericErrorMessage);
                throw;
            }

            // Reached on success with a null message, and after a web error or a cancellation.
            ShowDesignImportResult(errorMessage);
        }

        private async Task GetAndProcessMilestoneDataAsync(CancellationToken ct)
        {
            string errorMessage = null;
            try
            {
                var deviceFinder = new DeviceFinder(false, false);

                await Task.Run(() =>
                {
                    // Cancellation is checked only after the full enumeration, so a cancelled run
                    // discards its results and devices keeps its previous list.
                    var discoveredDevices = deviceFinder.FindAll("/", false).ToList();
                    ct.ThrowIfCancellationRequested();
                    devices = new List<Device>(discoveredDevices);
                }, ct);
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception e)
            {
                Log.Error("Error when fetching XProtect configuration", e);
                errorMessage = Resources.SiteDesignerSiteDesignerGenericErrorMessage;
            }
            finally
            {
                // In finally so the VMS row always gets a status icon, even after cancellation.
                ShowVmsImportResult(errorMessage);
            }
        }

        private void ShowDesignImportResult(string errorMessage)
        {
            if (sharedData.SiteDesign != null)
            {
                nameLbl.Text = sharedData.SiteDesign.Settings.Name;
                // With no Items the text is null and the label shows empty; with three devices it
                // shows "3".
                camerasLbl.Text = sharedData.SiteDesign.Settings.Items?.Devices.ToList().Count.ToString();

                designStatusPicBox.Image = ImageManipulator.Colorize(Resources.Done_64x64, BrandColors.Green);
            }
            else
            {
                designStatusPicBox.Image = ImageManipulator.Colorize(Resources.Warning_24x24, BrandColors.Red);
                errorToolTip.SetToolTip(designStatusPicBox, errorMessage);
            }

            designStatusPicBox.Visible = true;
        }

        private void ShowVmsImportResult(string errorMessage)
        {
            if (devices.Count > 0)
            {
                vmsCamerasLbl.Text = devices.Count.ToString();
                vmsStatusPicBox.Image = ImageManipulator.Colorize(Resources.Done_64x64, BrandColors.Green);
            }
            else
            {
                // An empty discovery without an error still warns, with a message asking for
                // devices to be added; a real error keeps its own message.
                errorMessage = string.IsNullOrEmpty(errorMessage)
                    ? Resources.SiteDesignerAddTelvonexDevicesToVmsErrorMessage
                    : errorMessage;

                errorToolTip.SetToolTip(vmsStatusPicBox, errorMessage);
                vmsStatusPicBox.Image = ImageManipulator.Colorize(Resources.Warning_24x24, BrandColors.Red);
            }
            vmsStatusPicBox.Visible = true;
        }

        private void Finish()
        {
            // Both sides need at least one device. A null design, or a design without items, makes
            // the lifted comparison false, so the step stays invalid.
            if (devices.Count > 0 && sharedData.SiteDesign?.Settings.Items?.Devices.ToList().Count > 0)
            {
                IsValid = true;
                // The wizard data receives this same list instance.
                sharedData.VmsDevices = devices;
            }
            statusBar.Stop(false);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
                // cts is only created when OnActivated starts a load, so it may still be null
                // here.
                if (cts != null)
                {
                    cts.Cancel();
                    cts.Dispose();
                }
            }
            base.Dispose(disposing);
        }
    }
}
