namespace GarlaLio.Forms
{
    partial class TemperatureDisplay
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TemperatureDisplay));
            this.titleLabel = new System.Windows.Forms.Label();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.closeButton = new System.Windows.Forms.Button();
            this.tempratureLabel = new System.Windows.Forms.Label();
            this.coordinateLabel = new System.Windows.Forms.Label();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // titleLabel
            // 
            resources.ApplyResources(this.titleLabel, "titleLabel");
            this.titleLabel.Name = "titleLabel";
            this.toolTip.SetToolTip(this.titleLabel, resources.GetString("titleLabel.ToolTip"));
            this.titleLabel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.TemperatureDisplay_MouseDown);
            this.titleLabel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.TemperatureDisplay_MouseMove);
            this.titleLabel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.TemperatureDisplay_MouseUp);
            // 
            // closeButton
            // 
            resources.ApplyResources(this.closeButton, "closeButton");
            this.closeButton.FlatAppearance.BorderSize = 0;
            this.closeButton.Image = global::GarlaLio.Properties.Resources.Clear_12x12;
            this.closeButton.Name = "closeButton";
            this.closeButton.TabStop = false;
            this.toolTip.SetToolTip(this.closeButton, resources.GetString("closeButton.ToolTip"));
            this.closeButton.UseVisualStyleBackColor = true;
            this.closeButton.Click += new System.EventHandler(this.CloseButton_Click);
            // 
            // tempratureLabel
            // 
            resources.ApplyResources(this.tempratureLabel, "tempratureLabel");
            this.tempratureLabel.Name = "tempratureLabel";
            this.toolTip.SetToolTip(this.tempratureLabel, resources.GetString("tempratureLabel.ToolTip"));
            // 
            // coordinateLabel
            // 
            resources.ApplyResources(this.coordinateLabel, "coordinateLabel");
            this.tableLayoutPanel1.SetColumnSpan(this.coordinateLabel, 2);
            this.coordinateLabel.Name = "coordinateLabel";
            this.toolTip.SetToolTip(this.coordinateLabel, resources.GetString("coordinateLabel.ToolTip"));
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.titleLabel, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.closeButton, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.tempratureLabel, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.coordinateLabel, 0, 2);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.toolTip.SetToolTip(this.tableLayoutPanel1, resources.GetString("tableLayoutPanel1.ToolTip"));
            // 
            // TemperatureDisplay
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "TemperatureDisplay";
            this.ShowInTaskbar = false;
            this.toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
            this.TopMost = true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.TemperatureDisplay_FormClosing);
            this.Load += new System.EventHandler(this.TemperatureDisplay_Load);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.TemperatureDisplay_MouseDown);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.TemperatureDisplay_MouseMove);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.TemperatureDisplay_MouseUp);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label titleLabel;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.Button closeButton;
        private System.Windows.Forms.Label tempratureLabel;
        private System.Windows.Forms.Label coordinateLabel;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
    }
}
