/*
 * Numeric input for a range parameter. The label shows the name and bounds, and the spinner is set
 * from the parameter's min, max, default and step strings. Result returns the integer captured by
 * the last validation.
 */
using System.ComponentModel;
using System.Windows.Forms;
using Telvonex.Osc.Data;

namespace Telvonex.Osc.UI.Components
{
    internal class RangeInputUserControl : BaseInputUserControl
    {
        private Parameter parameter;
        private int resultValue;
        private IContainer components;
        private NumericUpDown numUpDown;
        private Label unitLabel;

        public RangeInputUserControl(Parameter parameter)
        {
            this.parameter = parameter;

            InitializeComponent();

            unitLabel.Text = parameter.NiceName;

            if (parameter.Min != null && parameter.Max != null)
            {
                // For NiceName "Volume" with Min "0" and Max "100", the label reads "Volume
                // (0-100)".
                unitLabel.Text += string.Format(" ({0}-{1})", parameter.Min, parameter.Max);
            }

            // Missing bounds widen to the full int range; bounds that are present must be integer
            // text or int.Parse throws.
            numUpDown.Minimum = parameter.Min != null ? int.Parse(parameter.Min) : int.MinValue;
            numUpDown.Maximum = parameter.Max != null ? int.Parse(parameter.Max) : int.MaxValue;
            numUpDown.Value = parameter.DefaultValue != null ? int.Parse(parameter.DefaultValue) : 0;
            numUpDown.Increment = parameter.Step != null ? int.Parse(parameter.Step) : 1;
            // With a step other than 1 the text cannot be typed, so a step of 5 from 0 moves only
            // through 5, 10 and so on via the arrows.
            numUpDown.ReadOnly = numUpDown.Increment != 1;
        }

        public override object Result
        {
            get
            {
                return resultValue;
            }
        }

        protected override bool ValidateInput()
        {
            // resultValue is written only here, so until Validating runs Result is 0. A failed
            // parse also leaves 0 and cancels validation.
            return int.TryParse(numUpDown.Text, out resultValue);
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
            var resources = new ComponentResourceManager(typeof(RangeInputUserControl));
            numUpDown = new NumericUpDown();
            unitLabel = new Label();
            ((ISupportInitialize)numUpDown).BeginInit();
            SuspendLayout();

            resources.ApplyResources(numUpDown, "numUpDown");
            numUpDown.Name = "numUpDown";
            numUpDown.ReadOnly = true;

            resources.ApplyResources(unitLabel, "unitLabel");
            unitLabel.Name = "unitLabel";

            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(unitLabel);
            Controls.Add(numUpDown);
            Name = "RangeInputUserControl";

            ((ISupportInitialize)numUpDown).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
