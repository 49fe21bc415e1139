/*
 * Applies the paired site design to the VMS. Each activation re-enables the hosted WPF control. If
 * step 3 marked the import complete, it also starts the apply run with a new token and holds the
 * step invalid until the control's view model reports validity. Leaving the step cancels that
 * token and disables the control.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using Telvonex.ApplicationTracking;
using Telvonex.OptimizerCommon.UI.Controls.Wizard;
using Telvonex.OptimizerCommon.Tracking;
using GarlaLio.Options.SiteDesigner.UI.Step4;

namespace GarlaLio.Options.SiteDesigner.UI
{
    internal class SiteDesignImportWizardStep4 : WizardStep
    {
        private readonly SiteDesignImportWizardData sharedData;
        private CancellationTokenSource cts;

        public SiteDesignImportWizardStep4(SiteDesignImportWizardData data)
        {
            InitializeComponent();
            sharedData = data;
            applyDesignOnVms1.ViewModel.IsValidChanged += ApplyDesignOnVms_IsValidChanged;
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            // Have to unlock this control=> probably due to WFH integration problems
            applyDesignOnVms1.MainContent.IsEnabled = true;
            // Forces an immediate repaint of the step after the hosted content is re-enabled.
            Update();

            // When the import is not complete, no run starts and IsValid keeps whatever value it
            // had. Every activation that passes this check starts a new run.
            if (sharedData.ImportStepComplete)
            {
                cts = new CancellationTokenSource();
                // Cleared before the run, so the wizard cannot advance until ApplyDesignOnVms
                // raises IsValidChanged with a valid state.
                IsValid = false;
                applyDesignOnVms1.InitVmsSetupAsync(sharedData, cts.Token).Track(Tracker.Instance, "Start Apply Design Settings On Vms");
            }
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            // Cancelling only prevents the apply work from starting; once it is running, it is not
            // interrupted.
            cts?.Cancel();
            applyDesignOnVms1.MainContent.IsEnabled = false;
        }

        private void ApplyDesignOnVms_IsValidChanged(object sender, EventArgs e)
        {
            // The step's validity follows the hosted view model.
            IsValid = applyDesignOnVms1.ViewModel.IsValid;
        }

        #region Component Designer generated code

        private IContainer components;
        private TableLayoutPanel containerPanel;
        private TableLayoutPanel mainLayoutPanel;
        private ElementHost elementHost1;
        private ApplyDesignOnVms applyDesignOnVms1;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
                if (cts != null)
                {
                    cts.Cancel();
                    cts.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            containerPanel = new TableLayoutPanel();
            mainLayoutPanel = new TableLayoutPanel();
            elementHost1 = new ElementHost();
            applyDesignOnVms1 = new ApplyDesignOnVms();
            containerPanel.SuspendLayout();
            mainLayoutPanel.SuspendLayout();
            SuspendLayout();
            containerPanel.ColumnCount = 1;
            containerPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100.0f));
            containerPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20.0f));
            containerPanel.Controls.Add(mainLayoutPanel, 0, 0);
            containerPanel.Dock = DockStyle.Fill;
            containerPanel.Location = new System.Drawing.Point(0, 0);
            containerPanel.Name = "containerPanel";
            containerPanel.RowCount = 1;
            containerPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100.0f));
            containerPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 20.0f));
            containerPanel.Size = new System.Drawing.Size(975, 659);
            containerPanel.TabIndex = 0;
            mainLayoutPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom;
            mainLayoutPanel.ColumnCount = 1;
            mainLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100.0f));
            mainLayoutPanel.Controls.Add(elementHost1, 0, 0);
            mainLayoutPanel.Location = new System.Drawing.Point(86, 3);
            mainLayoutPanel.Name = "mainLayoutPanel";
            mainLayoutPanel.RowCount = 1;
            mainLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100.0f));
            mainLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 20.0f));
            mainLayoutPanel.Size = new System.Drawing.Size(802, 653);
            mainLayoutPanel.TabIndex = 0;
            elementHost1.Dock = DockStyle.Fill;
            elementHost1.Location = new System.Drawing.Point(0, 0);
            elementHost1.Margin = new Padding(0);
            elementHost1.Name = "elementHost1";
            elementHost1.Size = new System.Drawing.Size(802, 653);
            elementHost1.TabIndex = 1;
            elementHost1.Text = "elementHost1";
            elementHost1.Child = applyDesignOnVms1;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = System.Drawing.SystemColors.Window;
            Controls.Add(containerPanel);
            Font = new System.Drawing.Font("Segoe UI", 8.25F);
            Name = "SiteDesignImportWizardStep4";
            Size = new System.Drawing.Size(975, 659);
            containerPanel.ResumeLayout(false);
            mainLayoutPanel.ResumeLayout(false);
            ResumeLayout(false);
        }
        #endregion
    }
}
