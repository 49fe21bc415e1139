/*
 * First wizard page. It hosts a WPF ImportMethodSelection control and copies the validity of that
 * control's view model into the step's IsValid. The control receives the shared wizard data before
 * the handler is attached, and its content takes input only while this step is active.
 */
using System;
using System.Windows.Forms;
using Telvonex.OptimizerCommon.UI.Controls.Wizard;
using Telvonex.OptimizerCommon.Tracking;
using System.Windows.Forms.Integration;
using GarlaLio.Options.SiteDesigner.UI.Step1;

namespace GarlaLio.Options.SiteDesigner.UI
{
    internal partial class SiteDesignImportWizardStep1 : WizardStep
    {

        #region Fields


        /// <summary>
        /// Shared data
        /// </summary>
        private readonly SiteDesignImportWizardData sharedData;


        #endregion


        #region Constructor


        public SiteDesignImportWizardStep1(SiteDesignImportWizardData data)
        {
            InitializeComponent();
            sharedData = data;
            
            //Register this event to set the step valid property
            importMethodSelection.Init(sharedData);
            // Each change of the view model's IsValid is copied to the step, and the step's
            // ValidChanged event then lets the wizard enable or disable Next.
            importMethodSelection.ViewModel.IsValidChanged += ImportMethodSelection_IsValidChanged;
        }


        #endregion




        protected override void OnActivated()
        {
            base.OnActivated();
            // base.OnActivated shows the step first; the WPF content is then enabled so it accepts
            // input only while this page is current.
            importMethodSelection.MainContent.IsEnabled = true;
        }


        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            // Disabled again when the wizard moves away, so hidden content cannot take input.
            importMethodSelection.MainContent.IsEnabled = false;
        }


        private void ImportMethodSelection_IsValidChanged(object sender, EventArgs e)
        {
            try
            {
                // Exceptions while reading the view model are tracked rather than thrown, so
                // validity updates cannot break the wizard.
                IsValid = importMethodSelection.ViewModel.IsValid;
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }
    }
}
