namespace GarlaLio.Options.SiteDesigner.UI
{
    internal partial class SiteDesignImportWizardStep1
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SiteDesignImportWizardStep1));
            this.mainLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.elementHost1 = new System.Windows.Forms.Integration.ElementHost();
            this.importMethodSelection = new GarlaLio.Options.SiteDesigner.UI.Step1.ImportMethodSelection();
            this.mainLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainLayoutPanel
            // 
            resources.ApplyResources(this.mainLayoutPanel, "mainLayoutPanel");
            this.mainLayoutPanel.Controls.Add(this.elementHost1, 0, 0);
            this.mainLayoutPanel.Name = "mainLayoutPanel";
            // 
            // elementHost1
            // 
            resources.ApplyResources(this.elementHost1, "elementHost1");
            this.elementHost1.Name = "elementHost1";
            this.elementHost1.Child = this.importMethodSelection;
            // 
            // SiteDesignImportWizardStep1
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.mainLayoutPanel);
            this.Name = "SiteDesignImportWizardStep1";
            this.mainLayoutPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }


        private System.Windows.Forms.TableLayoutPanel mainLayoutPanel;
        private System.Windows.Forms.Integration.ElementHost elementHost1;
        private GarlaLio.Options.SiteDesigner.UI.Step1.ImportMethodSelection importMethodSelection;
    }
}
