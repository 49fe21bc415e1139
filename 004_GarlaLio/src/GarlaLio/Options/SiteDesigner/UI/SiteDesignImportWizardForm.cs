/*
 * Builds the five-step site design import wizard. Every step gets the same
 * SiteDesignImportWizardData instance, so values set on one page are visible to the later ones.
 * Init in the base form adds the steps in list order and activates the first.
 */
using System.Collections.Generic;
using Telvonex.OptimizerCommon.UI.Controls.Wizard;

namespace GarlaLio.Options.SiteDesigner.UI
{
    internal partial class SiteDesignImportWizardForm : WizardFormBase
    {

        /// <summary>
        /// Shared data
        /// </summary>
        private readonly SiteDesignImportWizardData sharedData = new SiteDesignImportWizardData();


        public SiteDesignImportWizardForm()
        {
            InitializeComponent();
            var steps = new List<WizardStep>()
            {
                new SiteDesignImportWizardStep1(sharedData),
                new SiteDesignImportWizardStep2(sharedData),
                new SiteDesignImportWizardStep3(sharedData),
                new SiteDesignImportWizardStep4(sharedData),
                new SiteDesignImportWizardStep5(sharedData)
            };
            Init(steps);
        }
    }
}
