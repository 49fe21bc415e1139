using System;
using System.Windows.Forms;
using VideoOS.Platform;
using VideoOS.Platform.Client;

namespace PelreTro.Client
{
    partial class DewarpViewItemUserControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DewarpViewItemUserControl));
            this.panelMain = new System.Windows.Forms.Panel();
            this.horizonPanel = new System.Windows.Forms.Panel();
            this.pictureBox = new System.Windows.Forms.PictureBox();
            this.labelName = new System.Windows.Forms.Label();
            this.panelTitleBar = new System.Windows.Forms.Panel();
            this.picCameraDisconnected = new System.Windows.Forms.PictureBox();
            this.picYellow = new System.Windows.Forms.PictureBox();
            this.picRec = new System.Windows.Forms.PictureBox();
            this.picMotionDetected = new System.Windows.Forms.PictureBox();
            this.picLive = new System.Windows.Forms.PictureBox();
            this.picGrey = new System.Windows.Forms.PictureBox();
            this.panelMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
            this.panelTitleBar.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picCameraDisconnected)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picYellow)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picRec)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picMotionDetected)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picLive)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picGrey)).BeginInit();
            this.SuspendLayout();
            // 
            // panelMain
            // 
            this.panelMain.Controls.Add(this.horizonPanel);
            this.panelMain.Controls.Add(this.pictureBox);
            resources.ApplyResources(this.panelMain, "panelMain");
            this.panelMain.Name = "panelMain";
            this.panelMain.Click += new System.EventHandler(this.OnClick);
            // 
            // horizonPanel
            // 
            resources.ApplyResources(this.horizonPanel, "horizonPanel");
            this.horizonPanel.BackColor = System.Drawing.Color.Red;
            this.horizonPanel.Name = "horizonPanel";
            // 
            // pictureBox
            // 
            resources.ApplyResources(this.pictureBox, "pictureBox");
            this.pictureBox.Name = "pictureBox";
            this.pictureBox.TabStop = false;
            this.pictureBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ViewItemUserControlKeyDown);
            this.pictureBox.Click += new System.EventHandler(this.OnClick);
            this.pictureBox.MouseClick += new System.Windows.Forms.MouseEventHandler(this.ViewItemUserControlMouseClick);
            this.pictureBox.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.pictureBox_MouseDoubleClick);
            this.pictureBox.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBox_MouseDown);
            this.pictureBox.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pictureBox_MouseMove);
            this.pictureBox.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pictureBox_MouseUp);
            this.pictureBox.MouseWheel += new System.Windows.Forms.MouseEventHandler(this.pictureBox_MouseWheel);
            this.pictureBox.Resize += new System.EventHandler(this.OnResizePictureBox);
            // 
            // labelName
            // 
            resources.ApplyResources(this.labelName, "labelName");
            this.labelName.Name = "labelName";
            this.labelName.Click += new System.EventHandler(this.OnClick);
            this.labelName.DoubleClick += new System.EventHandler(this.labelName_DoubleClick);
            // 
            // panelTitleBar
            // 
            this.panelTitleBar.BackColor = System.Drawing.Color.ForestGreen;
            this.panelTitleBar.Controls.Add(this.picCameraDisconnected);
            this.panelTitleBar.Controls.Add(this.picYellow);
            this.panelTitleBar.Controls.Add(this.picRec);
            this.panelTitleBar.Controls.Add(this.picMotionDetected);
            this.panelTitleBar.Controls.Add(this.picLive);
            this.panelTitleBar.Controls.Add(this.picGrey);
            this.panelTitleBar.Controls.Add(this.labelName);
            resources.ApplyResources(this.panelTitleBar, "panelTitleBar");
            this.panelTitleBar.Name = "panelTitleBar";
            this.panelTitleBar.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.panelTitleBar_MouseDoubleClick);
            // 
            // picCameraDisconnected
            // 
            resources.ApplyResources(this.picCameraDisconnected, "picCameraDisconnected");
            this.picCameraDisconnected.Image = global::PelreTro.Properties.Resources.CameraDisconnected;
            this.picCameraDisconnected.InitialImage = global::PelreTro.Properties.Resources.CameraDisconnected;
            this.picCameraDisconnected.Name = "picCameraDisconnected";
            this.picCameraDisconnected.TabStop = false;
            // 
            // picYellow
            // 
            resources.ApplyResources(this.picYellow, "picYellow");
            this.picYellow.Image = global::PelreTro.Properties.Resources.PlaybackNotification;
            this.picYellow.InitialImage = global::PelreTro.Properties.Resources.PlaybackNotification;
            this.picYellow.Name = "picYellow";
            this.picYellow.TabStop = false;
            // 
            // picRec
            // 
            resources.ApplyResources(this.picRec, "picRec");
            this.picRec.Image = global::PelreTro.Properties.Resources.RecordingNotification;
            this.picRec.InitialImage = global::PelreTro.Properties.Resources.RecordingNotification;
            this.picRec.Name = "picRec";
            this.picRec.TabStop = false;
            // 
            // picMotionDetected
            // 
            resources.ApplyResources(this.picMotionDetected, "picMotionDetected");
            this.picMotionDetected.Image = global::PelreTro.Properties.Resources.MotionDetectedNotification;
            this.picMotionDetected.InitialImage = global::PelreTro.Properties.Resources.MotionDetectedNotification;
            this.picMotionDetected.Name = "picMotionDetected";
            this.picMotionDetected.TabStop = false;
            // 
            // picLive
            // 
            resources.ApplyResources(this.picLive, "picLive");
            this.picLive.Image = global::PelreTro.Properties.Resources.LiveNotification;
            this.picLive.InitialImage = global::PelreTro.Properties.Resources.LiveNotification;
            this.picLive.Name = "picLive";
            this.picLive.TabStop = false;
            // 
            // picGrey
            // 
            resources.ApplyResources(this.picGrey, "picGrey");
            this.picGrey.Image = global::PelreTro.Properties.Resources.IdleNotication;
            this.picGrey.InitialImage = global::PelreTro.Properties.Resources.IdleNotication;
            this.picGrey.Name = "picGrey";
            this.picGrey.TabStop = false;
            // 
            // DewarpViewItemUserControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.panelTitleBar);
            this.Controls.Add(this.panelMain);
            resources.ApplyResources(this, "$this");
            this.Name = "DewarpViewItemUserControl";
            this.Enter += new System.EventHandler(this.DewarpViewItemUserControl_Enter);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ViewItemUserControlKeyDown);
            this.Leave += new System.EventHandler(this.DewarpViewItemUserControl_Leave);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.DewarpViewItemUserControl_MouseDown);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.DewarpViewItemUserControl_MouseMove);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.DewarpViewItemUserControl_MouseUp);
            this.Resize += new System.EventHandler(this.OnResize);
            this.panelMain.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
            this.panelTitleBar.ResumeLayout(false);
            this.panelTitleBar.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picCameraDisconnected)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picYellow)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picRec)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picMotionDetected)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picLive)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picGrey)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Panel panelMain;
        private Label labelName;
        private Panel panelTitleBar;
        private PictureBox pictureBox;
        private PictureBox picLive;
        private PictureBox picMotionDetected;
        private PictureBox picRec;
        private PictureBox picGrey;
        private PictureBox picYellow;
        private PictureBox picCameraDisconnected;
        private Panel horizonPanel;

    }
}
