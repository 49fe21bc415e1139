using GarlaLio.UpdateNotification;
using VideoOS.Platform;

namespace GarlaLio.Options
{
    partial class FeedbackRating
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Panel feedbackPanel;
        private System.Windows.Forms.Button sendFeedbackButton;
        private System.Windows.Forms.Panel panelTopBar;
        private System.Windows.Forms.Label labelTitle;
        private System.Windows.Forms.Button buttonClose;
        private System.Windows.Forms.Panel panelBrightBorder;
        private System.Windows.Forms.Panel panelRating;
        private System.Windows.Forms.PictureBox pictureStar1;
        private System.Windows.Forms.PictureBox pictureStar5;
        private System.Windows.Forms.PictureBox pictureStar2;
        private System.Windows.Forms.PictureBox pictureStar4;
        private System.Windows.Forms.PictureBox pictureStar3;
        private System.Windows.Forms.Panel panelFillPanel;
        private System.Windows.Forms.RichTextBox feedbackTextBox;
        private System.Windows.Forms.Label labelThankYou;
        private System.Windows.Forms.Label labelClosing;
        private System.Windows.Forms.Button buttonToggle1;
        private System.Windows.Forms.Button buttonToggle2;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                components?.Dispose();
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
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(FeedbackRating));
            this.feedbackPanel = new System.Windows.Forms.Panel();
            this.buttonToggle2 = new System.Windows.Forms.Button();
            this.buttonToggle1 = new System.Windows.Forms.Button();
            this.sendFeedbackButton = new System.Windows.Forms.Button();
            this.panelRating = new System.Windows.Forms.Panel();
            this.pictureStar1 = new System.Windows.Forms.PictureBox();
            this.pictureStar5 = new System.Windows.Forms.PictureBox();
            this.pictureStar2 = new System.Windows.Forms.PictureBox();
            this.pictureStar4 = new System.Windows.Forms.PictureBox();
            this.pictureStar3 = new System.Windows.Forms.PictureBox();
            this.panelBrightBorder = new System.Windows.Forms.Panel();
            this.panelFillPanel = new System.Windows.Forms.Panel();
            this.feedbackTextBox = new System.Windows.Forms.RichTextBox();
            this.labelThankYou = new System.Windows.Forms.Label();
            this.labelClosing = new System.Windows.Forms.Label();
            this.panelTopBar = new System.Windows.Forms.Panel();
            this.labelTitle = new System.Windows.Forms.Label();
            this.buttonClose = new System.Windows.Forms.Button();
            this.feedbackPanel.SuspendLayout();
            this.panelRating.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureStar1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureStar5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureStar2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureStar4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureStar3)).BeginInit();
            this.panelBrightBorder.SuspendLayout();
            this.panelFillPanel.SuspendLayout();
            this.panelTopBar.SuspendLayout();
            this.SuspendLayout();
            // 
            // feedbackPanel
            // 
            resources.ApplyResources(this.feedbackPanel, "feedbackPanel");
            this.feedbackPanel.Controls.Add(this.buttonToggle2);
            this.feedbackPanel.Controls.Add(this.buttonToggle1);
            this.feedbackPanel.Controls.Add(this.sendFeedbackButton);
            this.feedbackPanel.Controls.Add(this.panelRating);
            this.feedbackPanel.Controls.Add(this.panelBrightBorder);
            this.feedbackPanel.Name = "feedbackPanel";
            this.feedbackPanel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.FeedbackRating_MouseDown);
            this.feedbackPanel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.FeedbackRating_MouseMove);
            this.feedbackPanel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.FeedbackRating_MouseUp);
            // 
            // buttonToggle2
            // 
            resources.ApplyResources(this.buttonToggle2, "buttonToggle2");
            this.buttonToggle2.BackColor = System.Drawing.Color.Transparent;
            this.buttonToggle2.FlatAppearance.BorderSize = 0;
            this.buttonToggle2.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.buttonToggle2.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.buttonToggle2.Name = "buttonToggle2";
            this.buttonToggle2.UseVisualStyleBackColor = false;
            this.buttonToggle2.Click += new System.EventHandler(this.ButtonToggle_Click);
            // 
            // buttonToggle1
            // 
            resources.ApplyResources(this.buttonToggle1, "buttonToggle1");
            this.buttonToggle1.BackColor = System.Drawing.Color.Transparent;
            this.buttonToggle1.FlatAppearance.BorderSize = 0;
            this.buttonToggle1.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.buttonToggle1.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.buttonToggle1.Name = "buttonToggle1";
            this.buttonToggle1.UseVisualStyleBackColor = false;
            this.buttonToggle1.Click += new System.EventHandler(this.ButtonToggle_Click);
            // 
            // sendFeedbackButton
            // 
            resources.ApplyResources(this.sendFeedbackButton, "sendFeedbackButton");
            this.sendFeedbackButton.Name = "sendFeedbackButton";
            this.sendFeedbackButton.UseVisualStyleBackColor = true;
            this.sendFeedbackButton.Click += new System.EventHandler(this.SendFeedbackButton_Click);
            // 
            // panelRating
            // 
            resources.ApplyResources(this.panelRating, "panelRating");
            this.panelRating.BackColor = System.Drawing.SystemColors.Control;
            this.panelRating.Controls.Add(this.pictureStar1);
            this.panelRating.Controls.Add(this.pictureStar5);
            this.panelRating.Controls.Add(this.pictureStar2);
            this.panelRating.Controls.Add(this.pictureStar4);
            this.panelRating.Controls.Add(this.pictureStar3);
            this.panelRating.Name = "panelRating";
            // 
            // pictureStar1
            // 
            resources.ApplyResources(this.pictureStar1, "pictureStar1");
            this.pictureStar1.BackColor = System.Drawing.Color.Transparent;
            this.pictureStar1.Image = global::GarlaLio.Properties.Resources.StarBorderWhite;
            this.pictureStar1.Name = "pictureStar1";
            this.pictureStar1.TabStop = false;
            this.pictureStar1.Tag = "1";
            // 
            // pictureStar5
            // 
            resources.ApplyResources(this.pictureStar5, "pictureStar5");
            this.pictureStar5.BackColor = System.Drawing.Color.Transparent;
            this.pictureStar5.Image = global::GarlaLio.Properties.Resources.StarBorderWhite;
            this.pictureStar5.Name = "pictureStar5";
            this.pictureStar5.TabStop = false;
            this.pictureStar5.Tag = "5";
            // 
            // pictureStar2
            // 
            resources.ApplyResources(this.pictureStar2, "pictureStar2");
            this.pictureStar2.BackColor = System.Drawing.Color.Transparent;
            this.pictureStar2.Image = global::GarlaLio.Properties.Resources.StarBorderWhite;
            this.pictureStar2.Name = "pictureStar2";
            this.pictureStar2.TabStop = false;
            this.pictureStar2.Tag = "2";
            // 
            // pictureStar4
            // 
            resources.ApplyResources(this.pictureStar4, "pictureStar4");
            this.pictureStar4.BackColor = System.Drawing.Color.Transparent;
            this.pictureStar4.Image = global::GarlaLio.Properties.Resources.StarBorderWhite;
            this.pictureStar4.Name = "pictureStar4";
            this.pictureStar4.TabStop = false;
            this.pictureStar4.Tag = "4";
            // 
            // pictureStar3
            // 
            resources.ApplyResources(this.pictureStar3, "pictureStar3");
            this.pictureStar3.BackColor = System.Drawing.Color.Transparent;
            this.pictureStar3.Image = global::GarlaLio.Properties.Resources.StarBorderWhite;
            this.pictureStar3.Name = "pictureStar3";
            this.pictureStar3.TabStop = false;
            this.pictureStar3.Tag = "3";
            // 
            // panelBrightBorder
            // 
            resources.ApplyResources(this.panelBrightBorder, "panelBrightBorder");
            this.panelBrightBorder.Controls.Add(this.panelFillPanel);
            this.panelBrightBorder.Name = "panelBrightBorder";
            // 
            // panelFillPanel
            // 
            resources.ApplyResources(this.panelFillPanel, "panelFillPanel");
            this.panelFillPanel.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.panelFillPanel.Controls.Add(this.feedbackTextBox);
            this.panelFillPanel.Controls.Add(this.labelThankYou);
            this.panelFillPanel.Controls.Add(this.labelClosing);
            this.panelFillPanel.Name = "panelFillPanel";
            // 
            // feedbackTextBox
            // 
            resources.ApplyResources(this.feedbackTextBox, "feedbackTextBox");
            this.feedbackTextBox.BackColor = System.Drawing.Color.DimGray;
            this.feedbackTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.feedbackTextBox.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.feedbackTextBox.Name = "feedbackTextBox";
            // 
            // labelThankYou
            // 
            resources.ApplyResources(this.labelThankYou, "labelThankYou");
            this.labelThankYou.BackColor = System.Drawing.Color.Transparent;
            this.labelThankYou.ForeColor = System.Drawing.SystemColors.AppWorkspace;
            this.labelThankYou.Name = "labelThankYou";
            // 
            // labelClosing
            // 
            resources.ApplyResources(this.labelClosing, "labelClosing");
            this.labelClosing.BackColor = System.Drawing.Color.Transparent;
            this.labelClosing.ForeColor = System.Drawing.SystemColors.AppWorkspace;
            this.labelClosing.Name = "labelClosing";
            // 
            // panelTopBar
            // 
            resources.ApplyResources(this.panelTopBar, "panelTopBar");
            this.panelTopBar.BackColor = System.Drawing.Color.White;
            this.panelTopBar.Controls.Add(this.labelTitle);
            this.panelTopBar.Controls.Add(this.buttonClose);
            this.panelTopBar.Name = "panelTopBar";
            this.panelTopBar.MouseDown += new System.Windows.Forms.MouseEventHandler(this.FeedbackRating_MouseDown);
            this.panelTopBar.MouseMove += new System.Windows.Forms.MouseEventHandler(this.FeedbackRating_MouseMove);
            this.panelTopBar.MouseUp += new System.Windows.Forms.MouseEventHandler(this.FeedbackRating_MouseUp);
            // 
            // labelTitle
            // 
            resources.ApplyResources(this.labelTitle, "labelTitle");
            this.labelTitle.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.labelTitle.Name = "labelTitle";
            // 
            // buttonClose
            // 
            resources.ApplyResources(this.buttonClose, "buttonClose");
            this.buttonClose.FlatAppearance.BorderSize = 0;
            this.buttonClose.Image = global::GarlaLio.Properties.Resources.Clear_12x12;
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.UseVisualStyleBackColor = true;
            this.buttonClose.Click += new System.EventHandler(this.ButtonClose_Click);
            // 
            // FeedbackRating
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelTopBar);
            this.Controls.Add(this.feedbackPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "FeedbackRating";
            this.ShowInTaskbar = false;
            this.feedbackPanel.ResumeLayout(false);
            this.panelRating.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureStar1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureStar5)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureStar2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureStar4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureStar3)).EndInit();
            this.panelBrightBorder.ResumeLayout(false);
            this.panelFillPanel.ResumeLayout(false);
            this.panelFillPanel.PerformLayout();
            this.panelTopBar.ResumeLayout(false);
            this.panelTopBar.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
