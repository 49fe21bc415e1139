namespace Telvonex.OptimizerCommon.UI.Controls.Wizard
{
    internal partial class WizardFormBase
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WizardFormBase));
            this.mainLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.footerLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.backBtn = new System.Windows.Forms.Button();
            this.nextBtn = new System.Windows.Forms.Button();
            this.progressLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.wizardProgress = new WizardProgress();
            this.StepContainer = new System.Windows.Forms.Panel();
            this.mainLayoutPanel.SuspendLayout();
            this.footerLayoutPanel.SuspendLayout();
            this.progressLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainLayoutPanel
            // 
            resources.ApplyResources(this.mainLayoutPanel, "mainLayoutPanel");
            this.mainLayoutPanel.Controls.Add(this.footerLayoutPanel, 0, 2);
            this.mainLayoutPanel.Controls.Add(this.progressLayoutPanel, 0, 0);
            this.mainLayoutPanel.Controls.Add(this.StepContainer, 0, 1);
            this.mainLayoutPanel.Name = "mainLayoutPanel";
            // 
            // footerLayoutPanel
            // 
            resources.ApplyResources(this.footerLayoutPanel, "footerLayoutPanel");
            this.footerLayoutPanel.Controls.Add(this.backBtn, 1, 0);
            this.footerLayoutPanel.Controls.Add(this.nextBtn, 2, 0);
            this.footerLayoutPanel.Name = "footerLayoutPanel";
            // 
            // backBtn
            // 
            resources.ApplyResources(this.backBtn, "backBtn");
            this.backBtn.Name = "backBtn";
            this.backBtn.UseVisualStyleBackColor = true;
            this.backBtn.Click += new System.EventHandler(this.BackBtn_Click);
            // 
            // nextBtn
            // 
            resources.ApplyResources(this.nextBtn, "nextBtn");
            this.nextBtn.Name = "nextBtn";
            this.nextBtn.UseVisualStyleBackColor = true;
            this.nextBtn.Click += new System.EventHandler(this.NextBtn_Click);
            // 
            // progressLayoutPanel
            // 
            resources.ApplyResources(this.progressLayoutPanel, "progressLayoutPanel");
            this.progressLayoutPanel.Controls.Add(this.wizardProgress, 1, 0);
            this.progressLayoutPanel.Name = "progressLayoutPanel";
            // 
            // wizardProgress
            // 
            resources.ApplyResources(this.wizardProgress, "wizardProgress");
            this.wizardProgress.Name = "wizardProgress";
            this.wizardProgress.ShowLabel = false;
            // 
            // StepContainer
            // 
            resources.ApplyResources(this.StepContainer, "StepContainer");
            this.StepContainer.Name = "StepContainer";
            // 
            // WizardFormBase
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.mainLayoutPanel);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WizardFormBase";
            this.mainLayoutPanel.ResumeLayout(false);
            this.mainLayoutPanel.PerformLayout();
            this.footerLayoutPanel.ResumeLayout(false);
            this.footerLayoutPanel.PerformLayout();
            this.progressLayoutPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }


        private System.Windows.Forms.TableLayoutPanel mainLayoutPanel;
        private System.Windows.Forms.TableLayoutPanel footerLayoutPanel;
        private System.Windows.Forms.Button backBtn;
        private System.Windows.Forms.Button nextBtn;
        private WizardProgress wizardProgress;
        private System.Windows.Forms.TableLayoutPanel progressLayoutPanel;
        private System.Windows.Forms.Panel StepContainer;
    }
}
