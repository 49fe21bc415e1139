/*
 * Fills the wizard's last page with the import's outcome when the step is activated. It reads the
 * shared wizard data and shows either the number of paired devices, when the import step
 * completed, or a not-done message. It then marks itself valid.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Telvonex.OptimizerCommon.UI.Controls.Wizard;

namespace GarlaLio.Options.SiteDesigner.UI
{
    /// <summary>
    /// Last wizard step: tells what the import did. Always valid, so the wizard can be finished.
    /// </summary>
    internal class SiteDesignImportWizardStep5 : WizardStep
    {
        private readonly SiteDesignImportWizardData sharedData;
        private readonly Label summaryLabel = new Label();

        public SiteDesignImportWizardStep5(SiteDesignImportWizardData data)
        {
            sharedData = data;
            summaryLabel.Dock = DockStyle.Fill;
            summaryLabel.Padding = new Padding(20);
            summaryLabel.Font = new Font("Segoe UI", 10F);
            BackColor = SystemColors.Window;
            Controls.Add(summaryLabel);
            Name = "SiteDesignImportWizardStep5";
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            // A null paired list counts as zero devices, so the message still formats.
            int paired = sharedData.PairedDevices?.Count ?? 0;
            summaryLabel.Text = sharedData.ImportStepComplete
                ? string.Format(Properties.Resources.SiteDesignImportDone, paired)
                : Properties.Resources.SiteDesignImportNotDone;
            IsValid = true;
        }
    }
}
