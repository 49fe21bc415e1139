namespace GarlaLio.Options.SiteDesigner.UI
{
    internal partial class SiteDesignImportWizardForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SiteDesignImportWizardForm));
            this.SuspendLayout();
            // 
            // SiteDesignImportWizardForm
            // 
            resources.ApplyResources(this, "$this");
            this.Name = "SiteDesignImportWizardForm";
            this.ResumeLayout(false);
        }
    }
}
