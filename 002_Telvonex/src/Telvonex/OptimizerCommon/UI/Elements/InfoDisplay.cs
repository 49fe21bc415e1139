/*
 * A small fixed-size window showing one message, with an OK button and a copy-to-clipboard button,
 * themed to match the client. ShowAsNotification chooses how the message appears. Inside the Smart
 * Client it raises an error notification keyed by the caller's id and records it in a static map,
 * so RemoveNotification can later hide it by that id. Elsewhere it opens the form as a modal
 * dialog.
 */
using Telvonex.OptimizerCommon.UI.Util;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using VideoOS.Platform;
using VideoOS.Platform.Messaging;

namespace Telvonex.OptimizerCommon.UI.Elements
{
    public class InfoDisplay : Form
    {
        /// <summary>
        /// Static, so a notification raised through any instance can be removed by id; an id stays
        /// here until RemoveNotification is called with it.
        /// </summary>
        private static Dictionary<object, SmartClientNotification> notificationMap = new Dictionary<object, SmartClientNotification>();

        public InfoDisplay(string text)
        {
            InfoText = text;
            // The controls are created here, so theming and recoloring the copy icon must come
            // after this call.
            InitializeComponent();
            ClientControl.Instance.RegisterUIControlForAutoTheming(this);
            // Tints the copy icon with the current theme's text color.
            copyButton.Image = ImageManipulator.Colorize(copyButton.Image, ClientControl.Instance.Theme.TextColor);
            infoLabel.Text = InfoText;
        }
        public string InfoText { get; }

        /// <summary>
        /// Hides the notification recorded for messageId and drops it from the map; unknown ids are
        /// ignored.
        /// </summary>
        public static void RemoveNotification(object messageId)
        {
            if (notificationMap.ContainsKey(messageId))
            {
                notificationMap[messageId].Hide();
                notificationMap.Remove(messageId);
            }
        }

        public void ShowAsNotification(object messageId)
        {
            if (EnvironmentManager.Instance.EnvironmentType == EnvironmentType.SmartClient)
            {
                SmartClientNotification notification = new SmartClientNotification(messageId);
                notification.Show(InfoText, SmartClientMessageDataType.Error, null);
                // A repeated id still shows a new notification, but the map keeps the one recorded
                // first.
                if (!notificationMap.ContainsKey(messageId))
                {
                    notificationMap.Add(messageId, notification);
                }
            }
            else
            {
                ShowDialog();
            }
        }

        private void CopyButton_Click(object sender, EventArgs e)
        {
            // Copies the label text, which is the InfoText passed to the constructor.
            Clipboard.SetText(infoLabel.Text);
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        //Required designer variable.
        private IContainer components = null;
        //NOTE: The following procedure is required by the Windows Form Designer
        //It can be modified using the Windows Form Designer.  
        //Do not modify it using the code editor.
        private System.Windows.Forms.Label infoLabel;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button copyButton;
        private ToolTip toolTip;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InfoDisplay));
            this.infoLabel = new System.Windows.Forms.Label();
            this.okButton = new System.Windows.Forms.Button();
            this.copyButton = new System.Windows.Forms.Button();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // infoLabel
            // 
            this.infoLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.infoLabel.Location = new System.Drawing.Point(12, 9);
            this.infoLabel.Name = "infoLabel";
            this.infoLabel.Size = new System.Drawing.Size(349, 79);
            this.infoLabel.TabIndex = 0;
            this.infoLabel.Text = "Information";
            this.infoLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom)));
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(149, 100);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 1;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // copyButton
            // 
            this.copyButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.copyButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.copyButton.Image = ((System.Drawing.Image)(resources.GetObject("copyButton.Image")));
            this.copyButton.Location = new System.Drawing.Point(12, 98);
            this.copyButton.Name = "copyButton";
            this.copyButton.Size = new System.Drawing.Size(25, 25);
            this.copyButton.TabIndex = 2;
            this.toolTip.SetToolTip(this.copyButton, "Copy message to clipboard");
            this.copyButton.UseVisualStyleBackColor = true;
            this.copyButton.Click += new System.EventHandler(this.CopyButton_Click);
            // 
            // InfoDisplay
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.okButton;
            this.ClientSize = new System.Drawing.Size(373, 135);
            this.Controls.Add(this.copyButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.infoLabel);
            this.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "InfoDisplay";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Northwind Optimizer for Milestone XProtect";
            this.ResumeLayout(false);

        }
    }
}
