namespace GarlaLio.Forms
{
    partial class FocusControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FocusControl));
            this.nearLabel = new System.Windows.Forms.Label();
            this.farLabel = new System.Windows.Forms.Label();
            this.titleLabel = new System.Windows.Forms.Label();
            this.autoFocusButton = new System.Windows.Forms.Button();
            this.near3Button = new System.Windows.Forms.Button();
            this.near2Button = new System.Windows.Forms.Button();
            this.near1Button = new System.Windows.Forms.Button();
            this.far3Button = new System.Windows.Forms.Button();
            this.far2Button = new System.Windows.Forms.Button();
            this.far1Button = new System.Windows.Forms.Button();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.closeButton = new System.Windows.Forms.Button();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // nearLabel
            // 
            resources.ApplyResources(this.nearLabel, "nearLabel");
            this.nearLabel.Name = "nearLabel";
            this.toolTip.SetToolTip(this.nearLabel, resources.GetString("nearLabel.ToolTip"));
            // 
            // farLabel
            // 
            resources.ApplyResources(this.farLabel, "farLabel");
            this.farLabel.Name = "farLabel";
            this.toolTip.SetToolTip(this.farLabel, resources.GetString("farLabel.ToolTip"));
            // 
            // titleLabel
            // 
            resources.ApplyResources(this.titleLabel, "titleLabel");
            this.tableLayoutPanel1.SetColumnSpan(this.titleLabel, 7);
            this.titleLabel.Name = "titleLabel";
            this.toolTip.SetToolTip(this.titleLabel, resources.GetString("titleLabel.ToolTip"));
            this.titleLabel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.FocusControl_MouseDown);
            this.titleLabel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.FocusControl_MouseMove);
            this.titleLabel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.FocusControl_MouseUp);
            // 
            // autoFocusButton
            // 
            resources.ApplyResources(this.autoFocusButton, "autoFocusButton");
            this.autoFocusButton.Name = "autoFocusButton";
            this.tableLayoutPanel1.SetRowSpan(this.autoFocusButton, 2);
            this.toolTip.SetToolTip(this.autoFocusButton, resources.GetString("autoFocusButton.ToolTip"));
            this.autoFocusButton.UseVisualStyleBackColor = true;
            this.autoFocusButton.Click += new System.EventHandler(this.AutoFocusButton_Click);
            // 
            // near3Button
            // 
            resources.ApplyResources(this.near3Button, "near3Button");
            this.near3Button.Name = "near3Button";
            this.toolTip.SetToolTip(this.near3Button, resources.GetString("near3Button.ToolTip"));
            this.near3Button.UseVisualStyleBackColor = true;
            this.near3Button.Click += new System.EventHandler(this.ManualFocusButton_Click);
            // 
            // near2Button
            // 
            resources.ApplyResources(this.near2Button, "near2Button");
            this.near2Button.Name = "near2Button";
            this.toolTip.SetToolTip(this.near2Button, resources.GetString("near2Button.ToolTip"));
            this.near2Button.UseVisualStyleBackColor = true;
            this.near2Button.Click += new System.EventHandler(this.ManualFocusButton_Click);
            // 
            // near1Button
            // 
            resources.ApplyResources(this.near1Button, "near1Button");
            this.near1Button.Name = "near1Button";
            this.toolTip.SetToolTip(this.near1Button, resources.GetString("near1Button.ToolTip"));
            this.near1Button.UseVisualStyleBackColor = true;
            this.near1Button.Click += new System.EventHandler(this.ManualFocusButton_Click);
            // 
            // far3Button
            // 
            resources.ApplyResources(this.far3Button, "far3Button");
            this.far3Button.Name = "far3Button";
            this.toolTip.SetToolTip(this.far3Button, resources.GetString("far3Button.ToolTip"));
            this.far3Button.UseVisualStyleBackColor = true;
            this.far3Button.Click += new System.EventHandler(this.ManualFocusButton_Click);
            // 
            // far2Button
            // 
            resources.ApplyResources(this.far2Button, "far2Button");
            this.far2Button.Name = "far2Button";
            this.toolTip.SetToolTip(this.far2Button, resources.GetString("far2Button.ToolTip"));
            this.far2Button.UseVisualStyleBackColor = true;
            this.far2Button.Click += new System.EventHandler(this.ManualFocusButton_Click);
            // 
            // far1Button
            // 
            resources.ApplyResources(this.far1Button, "far1Button");
            this.far1Button.Name = "far1Button";
            this.toolTip.SetToolTip(this.far1Button, resources.GetString("far1Button.ToolTip"));
            this.far1Button.UseVisualStyleBackColor = true;
            this.far1Button.Click += new System.EventHandler(this.ManualFocusButton_Click);
            // 
            // closeButton
            // 
            resources.ApplyResources(this.closeButton, "closeButton");
            this.closeButton.FlatAppearance.BorderSize = 0;
            this.closeButton.Image = global::GarlaLio.Properties.Resources.Clear_12x12;
            this.closeButton.Name = "closeButton";
            this.toolTip.SetToolTip(this.closeButton, resources.GetString("closeButton.ToolTip"));
            this.closeButton.UseVisualStyleBackColor = true;
            this.closeButton.Click += new System.EventHandler(this.CloseButton_Click);
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.closeButton, 8, 0);
            this.tableLayoutPanel1.Controls.Add(this.far1Button, 5, 1);
            this.tableLayoutPanel1.Controls.Add(this.far2Button, 6, 1);
            this.tableLayoutPanel1.Controls.Add(this.far3Button, 7, 1);
            this.tableLayoutPanel1.Controls.Add(this.near1Button, 3, 1);
            this.tableLayoutPanel1.Controls.Add(this.near2Button, 2, 1);
            this.tableLayoutPanel1.Controls.Add(this.near3Button, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.autoFocusButton, 4, 1);
            this.tableLayoutPanel1.Controls.Add(this.titleLabel, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.farLabel, 8, 1);
            this.tableLayoutPanel1.Controls.Add(this.nearLabel, 0, 1);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.toolTip.SetToolTip(this.tableLayoutPanel1, resources.GetString("tableLayoutPanel1.ToolTip"));
            // 
            // FocusControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "FocusControl";
            this.ShowInTaskbar = false;
            this.toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.FocusControl_MouseDown);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.FocusControl_MouseMove);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.FocusControl_MouseUp);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
        private System.Windows.Forms.Label nearLabel;
        private System.Windows.Forms.Label farLabel;
        private System.Windows.Forms.Label titleLabel;
        private System.Windows.Forms.Button autoFocusButton;
        private System.Windows.Forms.Button near3Button;
        private System.Windows.Forms.Button near2Button;
        private System.Windows.Forms.Button near1Button;
        private System.Windows.Forms.Button far3Button;
        private System.Windows.Forms.Button far2Button;
        private System.Windows.Forms.Button far1Button;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.Button closeButton;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
    }
}
