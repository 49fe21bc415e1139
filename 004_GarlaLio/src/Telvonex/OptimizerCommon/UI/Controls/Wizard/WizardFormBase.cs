/*
 * Hosts an ordered list of wizard steps in one panel, shows one at a time, and drives the Back and
 * Next buttons and a progress strip. Init must be called once after construction: it styles the
 * buttons, adds each step, builds the progress icons and activates the first step. Clicks move
 * currentStepIndex by one through SetNewActiveStep, which toggles the steps' IsActive flags and
 * restyles the buttons. Next on the last step closes the form with DialogResult OK. Each step's
 * ValidChanged event keeps Next enabled only while the current step is valid.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Telvonex.OptimizerCommon.Tracking;
using Telvonex.OptimizerCommon.UI.Util;

namespace Telvonex.OptimizerCommon.UI.Controls.Wizard
{

    internal partial class WizardFormBase : Form
    {

        private readonly List<WizardStep> steps = new List<WizardStep>();


        /// <summary>
        /// Stays -1 until the first step is added; from then on it is kept within the range of
        /// steps.
        /// </summary>
        private int currentStepIndex = -1;


        public WizardFormBase()
        {
            InitializeComponent();
        }


        public void Init(List<WizardStep> incomingSteps)
        {
            // A null list leaves the form empty. An empty list reaches SetNewActiveStep(0), whose
            // range check then does nothing.
            if (incomingSteps != null)
            {
                InitUI();
                foreach (var step in incomingSteps)
                {
                    AddStep(step);
                }
                wizardProgress.Init(incomingSteps);
                // currentStepIndex is already 0 here, so the old and new step are the same object;
                // because IsActive is set false before true, the first step ends up activated and
                // shown.
                SetNewActiveStep(0);
            }
        }


        private void InitUI()
        {
            nextBtn.ForeColor = Color.White;
            nextBtn.BackColor = BrandColors.Blue4;
            nextBtn.FlatAppearance.BorderSize = 0;

            backBtn.ForeColor = BrandColors.Grey8;
            backBtn.BackColor = BrandColors.Grey2;
            backBtn.FlatAppearance.BorderColor = BrandColors.Grey2;
        }


        private void AddStep(WizardStep newWizardStep)
        {
            if (newWizardStep != null)
            {
                newWizardStep.ValidChanged += NewWizardStep_ValidChanged;
                newWizardStep.Dock = DockStyle.Fill;
                steps.Add(newWizardStep);
                StepContainer.Controls.Add(newWizardStep);
                if (currentStepIndex == -1)
                {
                    currentStepIndex = 0;
                }
            }
        }


        private void SetNewActiveStep(int newStepIndex)
        {
            if (newStepIndex >= 0 && newStepIndex < steps.Count)
            {
                // Read before currentStepIndex changes, so the previous step can still be found
                // and deactivated.
                var oldStep = steps[currentStepIndex];
                var newStep = steps[newStepIndex];
                
                currentStepIndex = newStepIndex;
                // The old step is hidden before the new one is shown; in the reverse order, a step
                // that is both old and new would end up hidden.
                oldStep.IsActive = false;
                newStep.IsActive = true;

                backBtn.Enabled = currentStepIndex != 0;
                backBtn.BackColor = currentStepIndex != 0 ? BrandColors.Grey3 : BrandColors.Grey2;
                backBtn.FlatAppearance.BorderColor = currentStepIndex != 0 ? BrandColors.Grey3 : BrandColors.Grey1;

                // Next follows the new step's validity now; NewWizardStep_ValidChanged keeps it
                // updated while the step stays current.
                nextBtn.Enabled = newStep.IsValid;
                // On the last step, e.g. index 4 of 5, Next turns yellow and reads Done.
                nextBtn.BackColor = currentStepIndex == steps.Count - 1 ? BrandColors.Yellow4 : BrandColors.Blue4;
                nextBtn.Text = currentStepIndex == steps.Count - 1 ? ResourcesCommon.DoneLabel : ResourcesCommon.NextLabel;

                wizardProgress.SetProgress();
            }
        }


        private void NextBtn_Click(object sender, EventArgs e)
        {
            try
            {
                if (currentStepIndex + 1 < steps.Count)
                {
                    SetNewActiveStep(currentStepIndex + 1);
                }
                else
                {
                    // Setting DialogResult closes a modal form and returns OK to the caller.
                    DialogResult = DialogResult.OK;
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }


        private void BackBtn_Click(object sender, EventArgs e)
        {
            try
            {
                if (currentStepIndex - 1 >= 0)
                {
                    SetNewActiveStep(currentStepIndex - 1);
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }


        private void NewWizardStep_ValidChanged(object sender, EventArgs e)
        {
            // Any added step can raise this event, but only the current step's validity is read.
            nextBtn.Enabled = steps[currentStepIndex].IsValid;
        }
    }
}
