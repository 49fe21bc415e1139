/*
 * Base control for one wizard page: hidden at construction, shown when IsActive becomes true,
 * hidden when it becomes false. IsValid stores whether the page allows moving on and raises
 * ValidChanged only when the value actually changes; the host form uses that event to enable its
 * Next button. StepIcon and ActiveStepIcon are the images the progress strip colors for this step.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Telvonex.OptimizerCommon.Tracking;
using Telvonex.OptimizerCommon.Util;

namespace Telvonex.OptimizerCommon.UI.Controls.Wizard
{
    internal partial class WizardStep : UserControl
    {
        private bool isValid;
        private bool isActive;
        public event EventHandler ValidChanged;

        [Localizable(false)]
        public Image StepIcon { get; set; } = new OptimizerCommonResource("UI.Controls.Icons").GetImage("CircleFilled_32x32");

        [Localizable(false)]
        public Image ActiveStepIcon { get; set; } = new OptimizerCommonResource("UI.Controls.Icons").GetImage("CircleFilledHighlight_32x32");


        public bool IsValid
        {
            get
            {
                return isValid;
            }
            set
            {
                // Comparing with the old value stops repeated sets of the same value from raising
                // ValidChanged.
                var oldValue = isValid;
                isValid = value;
                if (oldValue != isValid)
                {
                    ValidChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }


        protected internal virtual bool IsActive
        {
            get
            {
                return isActive;
            }
            set
            {
                // Only a real change calls OnActivated or OnDeactivated, so setting the same value
                // twice does nothing.
                if (isActive != value)
                {
                    isActive = value;
                    if (isActive)
                    {
                        OnActivated();
                    }
                    else
                    {
                        OnDeactivated();
                    }
                }
            }
        }


        public WizardStep()
        {
            InitializeComponent();
            // Hidden until activated, so only the active step is visible in the shared container.
            Hide();
        }


        protected virtual void OnActivated()
        {
            try
            {
                // Show and Hide errors are caught and tracked, so a failing step does not break
                // navigation.
                Show();
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }


        protected virtual void OnDeactivated()
        {
            try
            {
                Hide();
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }
    }
}
