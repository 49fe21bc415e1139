namespace Telvonex.OptimizerCommon.UI.Controls.Wizard
{
    internal partial class WizardProgress
    {
        private System.ComponentModel.IContainer components = null;


        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WizardProgress));
            this.MainLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.SuspendLayout();
            // 
            // MainLayoutPanel
            // 
            resources.ApplyResources(this.MainLayoutPanel, "MainLayoutPanel");
            this.MainLayoutPanel.Name = "MainLayoutPanel";
            // 
            // WizardProgress
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.MainLayoutPanel);
            this.Name = "WizardProgress";
            this.ResumeLayout(false);
            this.PerformLayout();
        }


        private System.Windows.Forms.TableLayoutPanel MainLayoutPanel;
    }
}
