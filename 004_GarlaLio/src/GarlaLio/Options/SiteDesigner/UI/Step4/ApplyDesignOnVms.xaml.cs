/*
 * Runs the apply phase of the import. InitVmsSetupAsync copies the design devices, pairings, maps
 * and schedules from the wizard data into a lazily created view model. It then runs five
 * configuration services in a fixed order on a thread-pool thread. Before each stage and at the
 * end, a progress header text is posted to the WPF dispatcher, and after the last stage the view
 * model's UnlockStep5 is called.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using GarlaLio.Options.SiteDesigner.Services;
using GarlaLio.Properties;
using GarlaLio.Options.SiteDesigner.UI;

namespace GarlaLio.Options.SiteDesigner.UI.Step4
{
   internal partial class ApplyDesignOnVms : UserControl
    {
        private ApplyDesignOnVmsViewModel model;
        private ISiteDesignerDeviceInfoConfigService sdDeviceInfoConfigService;
        private ISiteDesignerStreamConfigService sdStreamConfigService;
        private ISiteDesignerStorageConfigService sdStorageConfigService;
        private ISiteDesignerScheduleConfigService sdScheduleConfigService;
        private ISiteDesignerRecordingRulesConfigService sdRecordingRulesConfigService;

        public ApplyDesignOnVms()
        {
            InitializeComponent();
            // Reading ViewModel here creates the model, so bindings and later callers share one
            // instance.
            DataContext = ViewModel;
        }

        public ApplyDesignOnVmsViewModel ViewModel
        {
            get
            {
                if (model == null)
                {
                    model = new ApplyDesignOnVmsViewModel();
                }

                return model;
            }
        }

        public async Task InitVmsSetupAsync(SiteDesignImportWizardData data, CancellationToken ct)
        {
            // New service instances are created on each call, so each activation of step 4 uses
            // fresh services.
            sdDeviceInfoConfigService = new SiteDesignerDeviceInfoConfigService();
            sdStreamConfigService = new SiteDesignerStreamConfigService();
            sdStorageConfigService = new SiteDesignerStorageConfigService();
            sdScheduleConfigService = new SiteDesignerScheduleConfigService();
            sdRecordingRulesConfigService = new SiteDesignerRecordingRulesConfigService();

            ViewModel.DesignDevices = data.SiteDesign.Settings.Items.Devices;
            ViewModel.PairedDevices = data.PairedDevices;
            ViewModel.Maps = data.SiteDesign.Settings.Maps;
            ViewModel.Schedules = data.SiteDesign.Settings.Schedules;
            ViewModel.IsLoading = true;
            // The token passed to Task.Run only stops the work from starting. If it is cancelled
            // first, the await throws, IsLoading stays true, and the remaining lines are skipped.
            await Task.Run(() =>
            {
                RunDeviceConfiguration();
            }, ct);

            ViewModel.IsLoading = false;

            // Reached only after all five stages have returned without throwing.
            UpdateProgressHeader(GarlaLio.Properties.Resources.SiteDesignerProgressDesignApplied);
            ViewModel.UnlockStep5();
        }
        /// <summary>
        /// Runs off the UI thread and reads the model field set by InitVmsSetupAsync. The stages
        /// run in order: storages, time profiles, device info, stream settings, recording rules. An
        /// exception in one stage skips the stages after it.
        /// </summary>
        private void RunDeviceConfiguration()
        {
            UpdateProgressHeader(GarlaLio.Properties.Resources.SiteDesignerProgressCreatingStorages);
            //set recording storages
            sdStorageConfigService.StartStorageSetup(model.PairedDevices);

            UpdateProgressHeader(GarlaLio.Properties.Resources.SiteDesignerProgressCreatingTimeProfiles);
            //set Named Time Profiles and RP sceduler
            sdScheduleConfigService.SetupTimeProfiles(model.DesignDevices, model.Schedules);

            UpdateProgressHeader(GarlaLio.Properties.Resources.SiteDesignerProgressSettingNames);
            //set device info
            sdDeviceInfoConfigService.SetupDeviceInfo(model.PairedDevices, model.Maps);

            UpdateProgressHeader(GarlaLio.Properties.Resources.SiteDesignerProgressStreamSettings);
            //set device stream settings
            sdStreamConfigService.SetupStreamSettings(model.PairedDevices);

            UpdateProgressHeader(GarlaLio.Properties.Resources.SiteDesignerProgressDefiningRecordingRules);
            //set recording rules
            sdRecordingRulesConfigService.SetupRecordingRules(model.PairedDevices, model.Schedules);
        }

        private void UpdateProgressHeader(string text)
        {
            // BeginInvoke queues the update and returns at once, so the worker thread is not
            // blocked and a header can lag behind its stage. If there is no current Application,
            // nothing is posted.
            System.Windows.Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
            {
                ViewModel.ProgressHeaderLabelText = text;
            }));
        }
    }
}
