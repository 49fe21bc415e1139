using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Telvonex.OptimizerCommon.UI.Elements;

namespace Telvonex.DeviceBrowser.UI.Controls
{
    partial class FlatTabControlButton
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.label = new System.Windows.Forms.Label();
            this.yellowBarPanel = new System.Windows.Forms.Panel();
            this.iconPictureBox = new System.Windows.Forms.PictureBox();
            this.borderPanel = new Telvonex.OptimizerCommon.UI.Elements.BorderPanel();
            ((System.ComponentModel.ISupportInitialize)(this.iconPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // label
            // 
            this.label.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label.Location = new System.Drawing.Point(25, 5);
            this.label.Name = "label";
            this.label.Size = new System.Drawing.Size(242, 50);
            this.label.TabIndex = 0;
            this.label.Text = "Name";
            this.label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.label.Click += new System.EventHandler(this.Label_Click);
            // 
            // yellowBarPanel
            // 
            this.yellowBarPanel.BackColor = System.Drawing.SystemColors.Info;
            this.yellowBarPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.yellowBarPanel.Location = new System.Drawing.Point(0, 0);
            this.yellowBarPanel.Name = "yellowBarPanel";
            this.yellowBarPanel.Size = new System.Drawing.Size(269, 3);
            this.yellowBarPanel.TabIndex = 1;
            this.yellowBarPanel.Visible = false;
            // 
            // iconPictureBox
            // 
            this.iconPictureBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.iconPictureBox.Image = global::Telvonex.DeviceBrowser.Properties.Resources.StatusIcon;
            this.iconPictureBox.Location = new System.Drawing.Point(6, 23);
            this.iconPictureBox.Margin = new System.Windows.Forms.Padding(0);
            this.iconPictureBox.Name = "iconPictureBox";
            this.iconPictureBox.Size = new System.Drawing.Size(16, 16);
            this.iconPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.iconPictureBox.TabIndex = 8;
            this.iconPictureBox.TabStop = false;
            // 
            // borderPanel
            // 
            this.borderPanel.BackColor = System.Drawing.SystemColors.ControlDark;
            this.borderPanel.Dock = System.Windows.Forms.DockStyle.Right;
            this.borderPanel.Location = new System.Drawing.Point(268, 3);
            this.borderPanel.Name = "borderPanel";
            this.borderPanel.Size = new System.Drawing.Size(1, 56);
            this.borderPanel.TabIndex = 2;
            // 
            // FlatTabControlButton
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 21F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.iconPictureBox);
            this.Controls.Add(this.borderPanel);
            this.Controls.Add(this.yellowBarPanel);
            this.Controls.Add(this.label);
            this.DoubleBuffered = true;
            this.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "FlatTabControlButton";
            this.Size = new System.Drawing.Size(269, 59);
            this.Click += new System.EventHandler(this.FlatTabControlButton_Click);
            this.ParentChanged += new System.EventHandler(this.FlatTabControlButton_ParentChanged);
            ((System.ComponentModel.ISupportInitialize)(this.iconPictureBox)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label label;
        private System.Windows.Forms.Panel yellowBarPanel;
        private System.Windows.Forms.PictureBox iconPictureBox;
        private Telvonex.OptimizerCommon.UI.Elements.BorderPanel borderPanel;
    }
}
