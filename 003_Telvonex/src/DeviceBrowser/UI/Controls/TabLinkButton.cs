/*
 * A clickable tab built from a label and an underline panel; selecting it shows the underline and
 * bolds the label. ApplyTheme stores the theme, copies its back color and reruns the IsSelected
 * setter so the label takes the theme's fore color. When the control gets a parent, its width is
 * fitted to the bold text plus the horizontal padding, so switching between regular and bold does
 * not clip the text. Clicks on the label or the panel are raised as the control's own MouseClick.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Telvonex.OptimizerCommon.UI.Util;

namespace Telvonex.DeviceBrowser.UI.Controls
{
    /// <summary>
    /// A tab button, but it's really a user contol with a label and an underlinePanel
    /// </summary>
    internal class TabLinkButton : UserControl, Telvonex.OptimizerCommon.UI.ISupportTheme
    {
        public TabLinkButton()
        {
            this.InitializeComponent();
            // Replaces the Gold color set in InitializeComponent.
            this.underlinePanel.BackColor = BrandColors.Yellow4;
        }

        /// <summary>
        /// Default theme used until ApplyTheme supplies one; the IsSelected setter reads its
        /// ForeColor.
        /// </summary>
        private Telvonex.OptimizerCommon.UI.Theme theme = new Telvonex.OptimizerCommon.UI.Theme();               

        private bool isSelected;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label;
        private Panel underlinePanel;

        /// <summary>
        /// Gets or sets the label.
        /// </summary>
        /// <value>The label.</value>
        public string Label
        {
            get { return this.label.Text; }
            set { this.label.Text = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is selected.
        /// </summary>
        /// <value><c>true</c> if this instance is selected; otherwise, <c>false</c>.</value>
        public bool IsSelected
        {
            get { return this.isSelected; }
            set 
            {
                this.isSelected = value;
                if (this.isSelected)
                {
                    this.underlinePanel.Visible = true;
                    this.label.ForeColor = this.theme.ForeColor;
                    // The new Font is built from the current one, so only the style changes and
                    // the family and size set in InitializeComponent are kept.
                    this.label.Font = new Font(this.label.Font, FontStyle.Bold);
                }
                else
                {
                    this.underlinePanel.Visible = false;
                    this.label.ForeColor = this.theme.ForeColor;
                    this.label.Font = new Font(this.label.Font, FontStyle.Regular);
                }
            }
        }

        /// <summary>
        /// Applies the theme.
        /// </summary>
        /// <param name="theme">The theme.</param>
        public void ApplyTheme(Telvonex.OptimizerCommon.UI.Theme theme)
        {
            this.theme = theme;
            this.BackColor = theme.BackColor;
            this.label.BackColor = theme.BackColor;

            this.IsSelected = this.isSelected; //To set the new colors...
        }

        protected override void OnParentChanged(EventArgs e)
        {
            try
            {
                // Measures with the bold style even when the tab is unselected, e.g. text 50 px
                // wide in bold with padding 20 and 20 gives a width of 92.
                Size textSize = this.CreateGraphics().MeasureString(this.label.Text, new Font(this.label.Font, FontStyle.Bold)).ToSize();
                this.Width = textSize.Width + this.Padding.Left + this.Padding.Right + 2; //Bold font might differ in size...

                this.IsSelected = this.isSelected; //Run property to init...
                base.OnParentChanged(e);
            }
            catch (Exception ex)
            {
                // Errors from measuring or resizing are sent to the tracker and swallowed, so
                // base.OnParentChanged is skipped in that case.
                Tracker.Instance.TrackException(ex);
            }
        }

        private void Control_MouseClick(object sender, MouseEventArgs e)
        {
            // Lets handlers attached to the TabLinkButton itself fire when either child control is
            // clicked.
            this.OnMouseClick(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.label = new System.Windows.Forms.Label();
            this.underlinePanel = new Panel();
            this.SuspendLayout();
            // 
            // label
            // 
            this.label.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.label.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            this.label.Location = new Point(20, 1);
            this.label.Margin = new Padding(0);
            this.label.Name = "label";
            this.label.Size = new Size(431, 21);
            this.label.TabIndex = 1;
            this.label.Text = "Name";
            this.label.TextAlign = ContentAlignment.MiddleCenter;
            this.label.MouseClick += new MouseEventHandler(this.Control_MouseClick);
            // 
            // underlinePanel
            // 
            this.underlinePanel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.underlinePanel.BackColor = Color.Gold;
            this.underlinePanel.Location = new Point(22, 26);
            this.underlinePanel.Margin = new Padding(4);
            this.underlinePanel.Name = "underlinePanel";
            this.underlinePanel.Size = new Size(427, 4);
            this.underlinePanel.TabIndex = 2;
            this.underlinePanel.Visible = false;
            this.underlinePanel.MouseClick += new MouseEventHandler(this.Control_MouseClick);
            // 
            // TabLinkButton
            // 
            this.AutoScaleDimensions = new SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.Controls.Add(this.underlinePanel);
            this.Controls.Add(this.label);
            this.Margin = new Padding(4);
            this.Name = "TabLinkButton";
            this.Padding = new Padding(20, 0, 20, 0);
            this.Size = new Size(471, 37);
            this.ResumeLayout(false);
        }
    }
}
