/*
 * Modal form that asks for one parameter value. It picks an input control from the parameter's
 * type, docks it in a panel and exposes that control's Result. OK and Cancel set the dialog
 * result, and Enter and Escape trigger them.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Telvonex.Osc.Data;

namespace Telvonex.Osc.UI.Components
{
    internal class ParameterDialog : Form
    {
        private BaseInputUserControl inputUserControl;
        private IContainer components;
        private Label enterLabel;
        private Button okButton;
        private Button cancelButton;
        private Panel inputPanel;

        [Localizable(false)]
        public ParameterDialog(UserInputInfo userInputInfo, IThemeProvider themeProvider = null)
        {
            InitializeComponent();

            Text = userInputInfo.Title;
            enterLabel.Text = userInputInfo.Description;
            // Sets the form's top-left so its bottom-right corner sits at the mouse. With the
            // cursor at (800, 600) and a 300x200 form, the location is (500, 400).
            Location = new Point(Cursor.Position.X - Width, Cursor.Position.Y - Height);

            var parameter = userInputInfo.Parameter;
            // The type text is matched against enum descriptions first, then enum names. Any type
            // other than Range, MultiOptions or String, such as ToggleState, throws
            // NotSupportedException.
            var parameterType = EnumHelper.ParseFromDescription<ParameterType>(parameter.Type);
            switch (parameterType)
            {
                case ParameterType.Range:
                {
                    inputUserControl = new RangeInputUserControl(parameter);
                    break;
                }
                case ParameterType.MultiOptions:
                {
                    inputUserControl = new MultiOptionInputUserControl(parameter);
                    break;
                }
                case ParameterType.String:
                {
                    inputUserControl = new StringInputUserControl(parameter);
                    break;
                }
                default:
                    {
                        throw new System.NotSupportedException("No input method available for parameter type: " + parameter.Type);
                    }

            }

            inputUserControl.Dock = DockStyle.Fill;
            inputPanel.Controls.Add(inputUserControl);

            // Runs last, once the input control is already in the panel.
            themeProvider?.Customize(this);
        }

        public object Result
        {
            get
            {
                return inputUserControl.Result;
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
            var resources = new ComponentResourceManager(typeof(ParameterDialog));
            enterLabel = new Label();
            okButton = new Button();
            cancelButton = new Button();
            inputPanel = new Panel();
            SuspendLayout();

            resources.ApplyResources(enterLabel, "enterLabel");
            enterLabel.Name = "enterLabel";

            resources.ApplyResources(okButton, "okButton");
            okButton.DialogResult = DialogResult.OK;
            okButton.Name = "okButton";
            okButton.UseVisualStyleBackColor = true;

            resources.ApplyResources(cancelButton, "cancelButton");
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Name = "cancelButton";
            cancelButton.UseVisualStyleBackColor = true;

            resources.ApplyResources(inputPanel, "inputPanel");
            inputPanel.Name = "inputPanel";

            AcceptButton = okButton;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = cancelButton;
            Controls.Add(inputPanel);
            Controls.Add(cancelButton);
            Controls.Add(okButton);
            Controls.Add(enterLabel);
            DoubleBuffered = true;
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ParameterDialog";
            ShowIcon = false;
            ShowInTaskbar = false;

            ResumeLayout(false);
        }
    }
}
