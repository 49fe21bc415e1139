/*
 * Base for the dialog's input controls. On Validating it calls the overridable ValidateInput and
 * cancels the event when that fails, which keeps focus in the control. Subclasses override Result
 * to expose the entered value.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace Telvonex.Osc.UI.Components
{
    public class BaseInputUserControl : UserControl
    {
        private IContainer components;

        public BaseInputUserControl()
        {
            InitializeComponent();
        }

        private void BaseInputUserControl_Validating(object sender, CancelEventArgs e)
        {
            if (!ValidateInput())
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// The base never assigns this, so it stays null unless a subclass overrides it.
        /// </summary>
        public virtual object Result
        {
            get;
            private set;
        }

        protected virtual bool ValidateInput()
        {
            return true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(BaseInputUserControl));
            SuspendLayout();

            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Name = "BaseInputUserControl";
            Validating += BaseInputUserControl_Validating;

            ResumeLayout(false);
        }
    }
}
