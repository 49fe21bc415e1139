/*
 * Drop-down input for a multi-option parameter: it lists the parameter's option values, preselects
 * one and reports the selected option's Value as the result.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Telvonex.Osc.Data;

namespace Telvonex.Osc.UI.Components
{
    internal class MultiOptionInputUserControl : BaseInputUserControl
    {
        private IContainer components;
        private ComboBox comboBox;

        public MultiOptionInputUserControl(Parameter parameter)
        {
            InitializeComponent();

            // With no options the box stays empty and Result is null, which makes
            // ShowParameterDialog return false even after OK.
            if (parameter.MultiOptionValues != null &&
                parameter.MultiOptionValues.Count > 0)
            {
                comboBox.Items.AddRange(parameter.MultiOptionValues.ToArray());

                // The option whose Value equals DefaultValue is selected, otherwise the first. So
                // with option values "low" and "high" and default "mid", "low" is selected.
                if (parameter.MultiOptionValues.Any(v => v.Value == parameter.DefaultValue))
                {
                    comboBox.SelectedItem = parameter.MultiOptionValues.FirstOrDefault(v => v.Value == parameter.DefaultValue);
                }
                else
                {
                    comboBox.SelectedIndex = 0;
                }
            }
        }

        public override object Result
        {
            get
            {
                if (comboBox.SelectedItem != null)
                {
                    // The only items are the MultiOptionValue instances added in the constructor,
                    // so the cast holds.
                    return ((MultiOptionValue)comboBox.SelectedItem).Value;
                }

                return null;
            }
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
            var resources = new ComponentResourceManager(typeof(MultiOptionInputUserControl));
            comboBox = new ComboBox();
            SuspendLayout();

            resources.ApplyResources(comboBox, "comboBox");
            comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBox.FormattingEnabled = true;
            comboBox.Name = "comboBox";

            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(comboBox);
            Name = "MultiOptionInputUserControl";

            ResumeLayout(false);
        }
    }
}
