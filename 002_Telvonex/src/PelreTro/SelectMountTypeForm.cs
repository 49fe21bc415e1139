/*
 * Borderless dialog that lets the user pick a camera mount type from three localized choices and
 * returns it through MountType. The constructor registers the form for automatic theming and
 * builds the controls. It then sets the label text, theme colors and combo items, which must
 * follow InitializeComponent because the controls are created there. OK closes the form with
 * DialogResult.OK only when an item is selected, and it records the choice with the tracker.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PelreTro;
using Telvonex.OptimizerCommon.Tracking;
using VideoOS.Platform;

namespace PelreTro
{
    public class SelectMountTypeForm : Form
    {
        private IContainer components;
        private ComboBox MountTypeComboBox;
        private Label lblSelectCameraMount;
        private Button OKButton;
        private Panel panel;

        public SelectMountTypeForm()
        {
            ClientControl.Instance.RegisterUIControlForAutoTheming(this);
            InitializeComponent();
            lblSelectCameraMount.Text = Properties.Resources.SelectCameraMount;
            BackColor = ClientControl.Instance.Theme.BorderColor;
            panel.BackColor = ClientControl.Instance.Theme.BackgroundColor;
            lblSelectCameraMount.ForeColor = ClientControl.Instance.Theme.TextColor;
            OKButton.ForeColor = ClientControl.Instance.Theme.TextColor;
            OKButton.BackColor = ClientControl.Instance.Theme.GradientStartColor;
            MountTypeComboBox.BackColor = ClientControl.Instance.Theme.GradientStartColor;
            MountTypeComboBox.ForeColor = ClientControl.Instance.Theme.TextColor;
            // The items are localized strings, so MountType holds display text in the current UI
            // language, and SetValue must pass one of these same strings to select it.
            MountTypeComboBox.Items.Insert(0, Properties.Resources.MountType_Ceiling);
            MountTypeComboBox.Items.Insert(1, Properties.Resources.MountType_Wall);
            MountTypeComboBox.Items.Insert(2, Properties.Resources.MountType_Desk);
            OKButton.Click += btnOk_Click;
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // SelectedItem is null when nothing was chosen, so the form stays open until a value
            // is picked; callers should preselect a value with SetValue.
            if (MountTypeComboBox.SelectedItem == null)
            {
                // The button's designer DialogResult of OK would otherwise close the form, so it
                // is reset to None to keep the dialog open.
                DialogResult = DialogResult.None;
                return;
            }
            MountType = MountTypeComboBox.SelectedItem.ToString();
            // Tracks the displayed, localized text rather than a fixed key.
            Tracker.Instance.TrackEvent("Mount Selected", "Mount", MountType);
            DialogResult = DialogResult.OK;
            Close();
        }

        public void SetValue(string mountType)
        {
            MountTypeComboBox.SelectedItem = mountType;
        }
        
        public string MountType { get; set; }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// This method is required for Windows Forms Designer support.
        /// Do not change the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.MountTypeComboBox = new System.Windows.Forms.ComboBox();
            this.lblSelectCameraMount = new System.Windows.Forms.Label();
            this.OKButton = new System.Windows.Forms.Button();
            this.panel = new System.Windows.Forms.Panel();
            this.panel.SuspendLayout();
            this.SuspendLayout();
            // 
            // MountTypeComboBox
            // 
            this.MountTypeComboBox.BackColor = System.Drawing.SystemColors.ControlDark;
            this.MountTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.MountTypeComboBox.FormattingEnabled = true;
            this.MountTypeComboBox.Location = new System.Drawing.Point(64, 45);
            this.MountTypeComboBox.Name = "MountTypeComboBox";
            this.MountTypeComboBox.Size = new System.Drawing.Size(90, 21);
            this.MountTypeComboBox.TabIndex = 0;
            // 
            // lblSelectCameraMount
            // 
            this.lblSelectCameraMount.AutoSize = true;
            this.lblSelectCameraMount.Location = new System.Drawing.Point(28, 19);
            this.lblSelectCameraMount.Name = "lblSelectCameraMount";
            this.lblSelectCameraMount.Size = new System.Drawing.Size(173, 13);
            this.lblSelectCameraMount.TabIndex = 1;
            this.lblSelectCameraMount.Text = "Select how the camera is mounted.";
            // 
            // OKButton
            // 
            this.OKButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.OKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OKButton.Location = new System.Drawing.Point(143, 84);
            this.OKButton.Name = "OKButton";
            this.OKButton.Size = new System.Drawing.Size(75, 23);
            this.OKButton.TabIndex = 2;
            this.OKButton.Text = "OK";
            this.OKButton.UseVisualStyleBackColor = true;
            // 
            // panel
            // 
            this.panel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel.Controls.Add(this.lblSelectCameraMount);
            this.panel.Controls.Add(this.OKButton);
            this.panel.Controls.Add(this.MountTypeComboBox);
            this.panel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel.Location = new System.Drawing.Point(1, 1);
            this.panel.Name = "panel";
            this.panel.Size = new System.Drawing.Size(231, 120);
            this.panel.TabIndex = 3;
            // 
            // SelectMountTypeForm
            // 
            this.AcceptButton = this.OKButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.BackColor = System.Drawing.Color.White;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.ClientSize = new System.Drawing.Size(233, 122);
            this.ControlBox = false;
            this.Controls.Add(this.panel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelectMountTypeForm";
            this.Padding = new System.Windows.Forms.Padding(1);
            this.ShowIcon = false;
            this.Text = "Mount Position";
            this.panel.ResumeLayout(false);
            this.panel.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
