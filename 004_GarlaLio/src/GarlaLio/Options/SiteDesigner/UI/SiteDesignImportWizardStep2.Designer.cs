using Telvonex.OptimizerCommon.UI.Controls;
using Telvonex.OptimizerCommon.UI.Controls.Wizard;
using GarlaLio.Properties;

namespace GarlaLio.Options.SiteDesigner.UI
{
    partial class SiteDesignImportWizardStep2
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.TableLayoutPanel SiteDesignPanel;
        private System.Windows.Forms.Label designHeaderLbl;
        private System.Windows.Forms.TableLayoutPanel mainLayoutPanel;
        private System.Windows.Forms.TableLayoutPanel milestonePanel;
        private System.Windows.Forms.Label vmsTitleLbl;
        private System.Windows.Forms.TableLayoutPanel containerPanel;
        private System.Windows.Forms.Label stepLbl;
        private System.Windows.Forms.TableLayoutPanel designInfoTableLayoutPanel;
        private System.Windows.Forms.Label camerasTitleLbl;
        private System.Windows.Forms.Label nameLbl;
        private System.Windows.Forms.Label nameTitleLbl;
        private System.Windows.Forms.Label camerasLbl;
        private System.Windows.Forms.PictureBox designStatusPicBox;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private MarqueeBar statusBar;
        private System.Windows.Forms.PictureBox vmsStatusPicBox;
        private System.Windows.Forms.TableLayoutPanel vmsInfoTableLayoutPanel;
        private System.Windows.Forms.Label vmsCamerasTitleLbl;
        private System.Windows.Forms.Label vmsCamerasLbl;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.ToolTip errorToolTip;

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.SiteDesignPanel = new System.Windows.Forms.TableLayoutPanel();
            this.designInfoTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.camerasTitleLbl = new System.Windows.Forms.Label();
            this.nameLbl = new System.Windows.Forms.Label();
            this.camerasLbl = new System.Windows.Forms.Label();
            this.nameTitleLbl = new System.Windows.Forms.Label();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.designHeaderLbl = new System.Windows.Forms.Label();
            this.designStatusPicBox = new System.Windows.Forms.PictureBox();
            this.mainLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.stepLbl = new System.Windows.Forms.Label();
            this.milestonePanel = new System.Windows.Forms.TableLayoutPanel();
            this.vmsInfoTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.vmsCamerasTitleLbl = new System.Windows.Forms.Label();
            this.vmsCamerasLbl = new System.Windows.Forms.Label();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.vmsTitleLbl = new System.Windows.Forms.Label();
            this.vmsStatusPicBox = new System.Windows.Forms.PictureBox();
            this.statusBar = new Telvonex.OptimizerCommon.UI.Controls.MarqueeBar();
            this.containerPanel = new System.Windows.Forms.TableLayoutPanel();
            this.errorToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.SiteDesignPanel.SuspendLayout();
            this.designInfoTableLayoutPanel.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.designStatusPicBox)).BeginInit();
            this.mainLayoutPanel.SuspendLayout();
            this.milestonePanel.SuspendLayout();
            this.vmsInfoTableLayoutPanel.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.vmsStatusPicBox)).BeginInit();
            this.containerPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // SiteDesignPanel
            // 
            this.SiteDesignPanel.AutoSize = true;
            this.SiteDesignPanel.ColumnCount = 1;
            this.SiteDesignPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.SiteDesignPanel.Controls.Add(this.designInfoTableLayoutPanel, 0, 1);
            this.SiteDesignPanel.Controls.Add(this.tableLayoutPanel3, 0, 0);
            this.SiteDesignPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.SiteDesignPanel.Location = new System.Drawing.Point(3, 63);
            this.SiteDesignPanel.Name = "SiteDesignPanel";
            this.SiteDesignPanel.RowCount = 2;
            this.SiteDesignPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.SiteDesignPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.SiteDesignPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.SiteDesignPanel.Size = new System.Drawing.Size(289, 64);
            this.SiteDesignPanel.TabIndex = 0;
            // 
            // designInfoTableLayoutPanel
            // 
            this.designInfoTableLayoutPanel.AutoSize = true;
            this.designInfoTableLayoutPanel.ColumnCount = 2;
            this.designInfoTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.designInfoTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.designInfoTableLayoutPanel.Controls.Add(this.camerasTitleLbl, 0, 1);
            this.designInfoTableLayoutPanel.Controls.Add(this.nameLbl, 1, 0);
            this.designInfoTableLayoutPanel.Controls.Add(this.camerasLbl, 1, 1);
            this.designInfoTableLayoutPanel.Controls.Add(this.nameTitleLbl, 0, 0);
            this.designInfoTableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.designInfoTableLayoutPanel.Location = new System.Drawing.Point(3, 27);
            this.designInfoTableLayoutPanel.Name = "designInfoTableLayoutPanel";
            this.designInfoTableLayoutPanel.RowCount = 3;
            this.designInfoTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.designInfoTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.designInfoTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.designInfoTableLayoutPanel.Size = new System.Drawing.Size(283, 34);
            this.designInfoTableLayoutPanel.TabIndex = 4;
            // 
            // camerasTitleLbl
            // 
            this.camerasTitleLbl.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.camerasTitleLbl.AutoSize = true;
            this.camerasTitleLbl.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.camerasTitleLbl.Location = new System.Drawing.Point(3, 17);
            this.camerasTitleLbl.Margin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.camerasTitleLbl.Name = "camerasTitleLbl";
            this.camerasTitleLbl.Size = new System.Drawing.Size(55, 17);
            this.camerasTitleLbl.TabIndex = 3;
            this.camerasTitleLbl.Text = "Devices:";
            // 
            // nameLbl
            // 
            this.nameLbl.AutoEllipsis = true;
            this.nameLbl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.nameLbl.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.nameLbl.Location = new System.Drawing.Point(58, 0);
            this.nameLbl.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
            this.nameLbl.Name = "nameLbl";
            this.nameLbl.Size = new System.Drawing.Size(222, 17);
            this.nameLbl.TabIndex = 1;
            this.nameLbl.Text = "...";
            this.nameLbl.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // camerasLbl
            // 
            this.camerasLbl.AutoSize = true;
            this.camerasLbl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.camerasLbl.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.camerasLbl.Location = new System.Drawing.Point(58, 17);
            this.camerasLbl.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
            this.camerasLbl.Name = "camerasLbl";
            this.camerasLbl.Size = new System.Drawing.Size(222, 17);
            this.camerasLbl.TabIndex = 2;
            this.camerasLbl.Text = "...";
            this.camerasLbl.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // nameTitleLbl
            // 
            this.nameTitleLbl.AutoSize = true;
            this.nameTitleLbl.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.nameTitleLbl.Location = new System.Drawing.Point(3, 0);
            this.nameTitleLbl.Margin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.nameTitleLbl.Name = "nameTitleLbl";
            this.nameTitleLbl.Size = new System.Drawing.Size(46, 17);
            this.nameTitleLbl.TabIndex = 0;
            this.nameTitleLbl.Text = "Name:";
            // 
            // tableLayoutPanel3
            // 
            this.tableLayoutPanel3.AutoSize = true;
            this.tableLayoutPanel3.ColumnCount = 2;
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel3.Controls.Add(this.designHeaderLbl, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this.designStatusPicBox, 1, 0);
            this.tableLayoutPanel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel3.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel3.Margin = new System.Windows.Forms.Padding(0, 0, 0, 3);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            this.tableLayoutPanel3.RowCount = 1;
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel3.Size = new System.Drawing.Size(289, 21);
            this.tableLayoutPanel3.TabIndex = 3;
            // 
            // designHeaderLbl
            // 
            this.designHeaderLbl.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.designHeaderLbl.AutoSize = true;
            this.designHeaderLbl.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.designHeaderLbl.Location = new System.Drawing.Point(3, 0);
            this.designHeaderLbl.Name = "designHeaderLbl";
            this.designHeaderLbl.Size = new System.Drawing.Size(110, 21);
            this.designHeaderLbl.TabIndex = 0;
            this.designHeaderLbl.Text = "Design project";
            // 
            // designStatusPicBox
            // 
            this.designStatusPicBox.Dock = System.Windows.Forms.DockStyle.Right;
            this.designStatusPicBox.Image = global::GarlaLio.Properties.Resources.Done_64x64;
            this.designStatusPicBox.Location = new System.Drawing.Point(259, 0);
            this.designStatusPicBox.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
            this.designStatusPicBox.Name = "designStatusPicBox";
            this.designStatusPicBox.Size = new System.Drawing.Size(27, 21);
            this.designStatusPicBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.designStatusPicBox.TabIndex = 5;
            this.designStatusPicBox.TabStop = false;
            // 
            // mainLayoutPanel
            // 
            this.mainLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)));
            this.mainLayoutPanel.ColumnCount = 1;
            this.mainLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.mainLayoutPanel.Controls.Add(this.stepLbl, 0, 0);
            this.mainLayoutPanel.Controls.Add(this.milestonePanel, 0, 3);
            this.mainLayoutPanel.Controls.Add(this.SiteDesignPanel, 0, 1);
            this.mainLayoutPanel.Location = new System.Drawing.Point(39, 3);
            this.mainLayoutPanel.Name = "mainLayoutPanel";
            this.mainLayoutPanel.RowCount = 5;
            this.mainLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.mainLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.mainLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.mainLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.mainLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.mainLayoutPanel.Size = new System.Drawing.Size(295, 260);
            this.mainLayoutPanel.TabIndex = 1;
            // 
            // stepLbl
            // 
            this.stepLbl.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.stepLbl.AutoSize = true;
            this.stepLbl.Font = new System.Drawing.Font("Segoe UI", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.stepLbl.Location = new System.Drawing.Point(65, 10);
            this.stepLbl.Margin = new System.Windows.Forms.Padding(3, 10, 3, 20);
            this.stepLbl.Name = "stepLbl";
            this.stepLbl.Size = new System.Drawing.Size(164, 30);
            this.stepLbl.TabIndex = 2;
            this.stepLbl.Text = "Project overview";
            // 
            // milestonePanel
            // 
            this.milestonePanel.AutoSize = true;
            this.milestonePanel.ColumnCount = 1;
            this.milestonePanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.milestonePanel.Controls.Add(this.vmsInfoTableLayoutPanel, 0, 1);
            this.milestonePanel.Controls.Add(this.tableLayoutPanel1, 0, 0);
            this.milestonePanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.milestonePanel.Location = new System.Drawing.Point(3, 163);
            this.milestonePanel.Name = "milestonePanel";
            this.milestonePanel.RowCount = 2;
            this.milestonePanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.milestonePanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.milestonePanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.milestonePanel.Size = new System.Drawing.Size(289, 48);
            this.milestonePanel.TabIndex = 1;
            // 
            // vmsInfoTableLayoutPanel
            // 
            this.vmsInfoTableLayoutPanel.AutoSize = true;
            this.vmsInfoTableLayoutPanel.ColumnCount = 2;
            this.vmsInfoTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.vmsInfoTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.vmsInfoTableLayoutPanel.Controls.Add(this.vmsCamerasTitleLbl, 0, 0);
            this.vmsInfoTableLayoutPanel.Controls.Add(this.vmsCamerasLbl, 1, 0);
            this.vmsInfoTableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.vmsInfoTableLayoutPanel.Location = new System.Drawing.Point(3, 28);
            this.vmsInfoTableLayoutPanel.Margin = new System.Windows.Forms.Padding(3, 1, 3, 3);
            this.vmsInfoTableLayoutPanel.Name = "vmsInfoTableLayoutPanel";
            this.vmsInfoTableLayoutPanel.RowCount = 2;
            this.vmsInfoTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.vmsInfoTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.vmsInfoTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.vmsInfoTableLayoutPanel.Size = new System.Drawing.Size(283, 17);
            this.vmsInfoTableLayoutPanel.TabIndex = 7;
            // 
            // vmsCamerasTitleLbl
            // 
            this.vmsCamerasTitleLbl.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.vmsCamerasTitleLbl.AutoSize = true;
            this.vmsCamerasTitleLbl.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.vmsCamerasTitleLbl.Location = new System.Drawing.Point(3, 0);
            this.vmsCamerasTitleLbl.Margin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.vmsCamerasTitleLbl.Name = "vmsCamerasTitleLbl";
            this.vmsCamerasTitleLbl.Size = new System.Drawing.Size(121, 17);
            this.vmsCamerasTitleLbl.TabIndex = 3;
            this.vmsCamerasTitleLbl.Text = "Found Telvonex devices:";
            // 
            // vmsCamerasLbl
            // 
            this.vmsCamerasLbl.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.vmsCamerasLbl.AutoSize = true;
            this.vmsCamerasLbl.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.vmsCamerasLbl.Location = new System.Drawing.Point(124, 0);
            this.vmsCamerasLbl.Margin = new System.Windows.Forms.Padding(0);
            this.vmsCamerasLbl.Name = "vmsCamerasLbl";
            this.vmsCamerasLbl.Size = new System.Drawing.Size(17, 17);
            this.vmsCamerasLbl.TabIndex = 2;
            this.vmsCamerasLbl.Text = "...";
            this.vmsCamerasLbl.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.Controls.Add(this.vmsTitleLbl, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.vmsStatusPicBox, 1, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(3, 3);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(283, 21);
            this.tableLayoutPanel1.TabIndex = 6;
            // 
            // vmsTitleLbl
            // 
            this.vmsTitleLbl.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.vmsTitleLbl.AutoSize = true;
            this.vmsTitleLbl.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.vmsTitleLbl.Location = new System.Drawing.Point(3, 0);
            this.vmsTitleLbl.Name = "vmsTitleLbl";
            this.vmsTitleLbl.Size = new System.Drawing.Size(96, 21);
            this.vmsTitleLbl.TabIndex = 3;
            this.vmsTitleLbl.Text = "VMS system";
            // 
            // vmsStatusPicBox
            // 
            this.vmsStatusPicBox.Dock = System.Windows.Forms.DockStyle.Right;
            this.vmsStatusPicBox.Image = global::GarlaLio.Properties.Resources.Done_64x64;
            this.vmsStatusPicBox.Location = new System.Drawing.Point(256, 0);
            this.vmsStatusPicBox.Margin = new System.Windows.Forms.Padding(0);
            this.vmsStatusPicBox.Name = "vmsStatusPicBox";
            this.vmsStatusPicBox.Size = new System.Drawing.Size(27, 21);
            this.vmsStatusPicBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.vmsStatusPicBox.TabIndex = 6;
            this.vmsStatusPicBox.TabStop = false;
            // 
            // statusBar
            // 
            this.statusBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.statusBar.Location = new System.Drawing.Point(3, 296);
            this.statusBar.Margin = new System.Windows.Forms.Padding(3, 30, 3, 0);
            this.statusBar.Name = "statusBar";
            this.statusBar.Size = new System.Drawing.Size(367, 2);
            this.statusBar.TabIndex = 5;
            this.statusBar.Text = "marqueeBar2";
            // 
            // containerPanel
            // 
            this.containerPanel.ColumnCount = 1;
            this.containerPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.containerPanel.Controls.Add(this.mainLayoutPanel, 0, 0);
            this.containerPanel.Controls.Add(this.statusBar, 0, 1);
            this.containerPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.containerPanel.Location = new System.Drawing.Point(0, 0);
            this.containerPanel.Margin = new System.Windows.Forms.Padding(0);
            this.containerPanel.Name = "containerPanel";
            this.containerPanel.RowCount = 2;
            this.containerPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.containerPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.containerPanel.Size = new System.Drawing.Size(373, 298);
            this.containerPanel.TabIndex = 2;
            // 
            // errorToolTip
            // 
            this.errorToolTip.AutomaticDelay = 0;
            this.errorToolTip.BackColor = System.Drawing.SystemColors.Window;
            this.errorToolTip.ToolTipTitle = "Error";
            // 
            // SiteDesignImportWizardStep2
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.containerPanel);
            this.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "SiteDesignImportWizardStep2";
            this.Size = new System.Drawing.Size(373, 298);
            this.SiteDesignPanel.ResumeLayout(false);
            this.SiteDesignPanel.PerformLayout();
            this.designInfoTableLayoutPanel.ResumeLayout(false);
            this.designInfoTableLayoutPanel.PerformLayout();
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.designStatusPicBox)).EndInit();
            this.mainLayoutPanel.ResumeLayout(false);
            this.mainLayoutPanel.PerformLayout();
            this.milestonePanel.ResumeLayout(false);
            this.milestonePanel.PerformLayout();
            this.vmsInfoTableLayoutPanel.ResumeLayout(false);
            this.vmsInfoTableLayoutPanel.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.vmsStatusPicBox)).EndInit();
            this.containerPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
