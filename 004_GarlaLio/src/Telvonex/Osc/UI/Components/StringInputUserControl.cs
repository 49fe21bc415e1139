/*
 * Text input for a string parameter, prefilled with the parameter's default value when it has one.
 * Result is the box's text at the moment it is read.
 */
using System.ComponentModel;
using System.Windows.Forms;
using Telvonex.Osc.Data;

namespace Telvonex.Osc.UI.Components
{
    internal class StringInputUserControl : BaseInputUserControl
    {
        private Parameter parameter;
        private IContainer components;
        private TextBox textBox;

        public StringInputUserControl(Parameter parameter)
        {
            this.parameter = parameter;

            InitializeComponent();

            // A null or empty default leaves the text as InitializeComponent set it.
            if (!string.IsNullOrEmpty(parameter.DefaultValue))
            {
                textBox.Text = parameter.DefaultValue;
            }
        }

        public override object Result
        {
            get
            {
                return textBox.Text;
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
            var resources = new ComponentResourceManager(typeof(StringInputUserControl));
            textBox = new TextBox();
            SuspendLayout();

            textBox.AcceptsReturn = true;
            resources.ApplyResources(textBox, "textBox");
            textBox.Name = "textBox";

            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(textBox);
            Name = "StringInputUserControl";

            ResumeLayout(false);
            PerformLayout();
        }
    }
}
