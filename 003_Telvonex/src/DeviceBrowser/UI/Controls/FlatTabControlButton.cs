/*
 * A flat tab header made of a label, an optional status icon, a top bar that appears when
 * selected, and a right-hand border. The IsSelected setter repaints the whole control from four
 * configurable colors. Each color setter reassigns IsSelected so the current state is redrawn. A
 * click on the control or its label selects it, and OnSelected is raised only when it changes from
 * unselected to selected. The width is recalculated from the text each time the parent changes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Telvonex.OptimizerCommon.UI.Util;

namespace Telvonex.DeviceBrowser.UI.Controls
{
    /// <summary>
    /// A flat button used as a tab header
    /// </summary>
    partial class FlatTabControlButton : UserControl
    {
        private bool isSelected;
        /// <summary>
        /// These defaults are used until the public color properties replace them.
        /// </summary>
        private Color selectedBackColor = BrandColors.Grey3;
        private Color selectedForeColor = BrandColors.Grey9;
        private Color unselectedBackColor = Color.White;
        private Color unselectedForeColor = BrandColors.Grey4;

        public FlatTabControlButton()
        {
            InitializeComponent();
            // Replaces the designer's system colors with brand colors.
            yellowBarPanel.BackColor = BrandColors.Yellow4;
            borderPanel.BackColor = BrandColors.Grey5;
        }

        public event EventHandler OnSelected;

        /// <summary>
        /// The text is copied to the label, which is what actually displays it.
        /// </summary>
        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                base.Text = value;
                label.Text = value;
            }
        }

        /// <summary>
        /// With an image set, the label starts at x 27, and without one at x 25. The ParentChanged
        /// width calculation uses this offset.
        /// </summary>
        public Image Icon
        {
            get
            {
                return iconPictureBox.Image;
            }
            set
            {
                iconPictureBox.Image = value;
                if (iconPictureBox.Image != null)
                {
                    label.Location = new Point(27, label.Location.Y);
                }
                else
                {
                    label.Location = new Point(25, label.Location.Y);
                }
            }
        }

        /// <summary>
        /// Setting this property never raises OnSelected; only PerformSelection does.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                isSelected = value;
                if (isSelected)
                {
                    BackColor = selectedBackColor;
                    ForeColor = selectedForeColor;
                    label.BackColor = selectedBackColor;
                    label.ForeColor = selectedForeColor;
                    yellowBarPanel.Visible = true;
                }
                else
                {
                    BackColor = unselectedBackColor;
                    ForeColor = unselectedForeColor;
                    label.BackColor = unselectedBackColor;
                    label.ForeColor = unselectedForeColor;
                    yellowBarPanel.Visible = false;
                }
            }
        }

        public Color UnselectedBackColor
        {
            get
            {
                return unselectedBackColor;
            }
            set
            {
                unselectedBackColor = value;
                // Reassigning the current state repaints the control with the new color.
                IsSelected = isSelected;
            }
        }

        public Color UnselectedForeColor
        {
            get
            {
                return unselectedForeColor;
            }
            set
            {
                unselectedForeColor = value;
                IsSelected = isSelected;
            }
        }

        public Color SelectedBackColor
        {
            get
            {
                return selectedBackColor;
            }
            set
            {
                selectedBackColor = value;
                IsSelected = isSelected;
            }
        }

        public Color SelectedForeColor
        {
            get
            {
                return selectedForeColor;
            }
            set
            {
                selectedForeColor = value;
                IsSelected = isSelected;
            }
        }

        /// <summary>
        /// Selecting a tab that is already selected does nothing. This class never sets IsSelected
        /// back to false on its own.
        /// </summary>
        private void PerformSelection()
        {
            if (!IsSelected)
            {
                IsSelected = true;
                if (OnSelected != null)
                {
                    OnSelected(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// The width is the text width plus the label offset on each side. For example, 80 pixels
        /// of text with the label at x 25 gives a width of 130. Selection colors are then
        /// reapplied, and any failure goes to Tracker.
        /// </summary>
        private void FlatTabControlButton_ParentChanged(object sender, EventArgs e)
        {
            try
            {
                var textSize = CreateGraphics().MeasureString(Text, label.Font).ToSize();
                Width = textSize.Width + 2 * label.Location.X;
                IsSelected = isSelected;
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex, null, null, null);
            }
        }

        /// <summary>
        /// The label covers most of the control, so its clicks are routed to the same selection
        /// path as clicks on the control itself.
        /// </summary>
        private void Label_Click(object sender, EventArgs e)
        {
            try
            {
                PerformSelection();
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex, null, null, null);
            }
        }

        private void FlatTabControlButton_Click(object sender, EventArgs e)
        {
            try
            {
                PerformSelection();
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex, null, null, null);
            }
        }
    }
}
