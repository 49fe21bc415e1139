/*
 * A user control that shows either a loader image or a text message. ShowProgress switches between
 * the two, and ShowInfoText always switches to text. ApplyTheme sets the colors and picks the
 * loader image that matches the theme hint.
 */
using System.Drawing;
using System.Windows.Forms;

using Telvonex.DeviceBrowser.Properties;
using Telvonex.OptimizerCommon.UI;

namespace Telvonex.DeviceBrowser.UI.Controls
{
    partial class DeviceTreeViewInfoLabel : UserControl, ISupportTheme
    {
        private Theme theme = new Theme();

        public DeviceTreeViewInfoLabel()
        {
            InitializeComponent();
        }

        public DeviceTreeViewInfoLabel(bool showProgress)
        {
            InitializeComponent();
            ShowProgress = showProgress;
        }

        public DeviceTreeViewInfoLabel(string text)
        {
            InitializeComponent();
            ShowInfoText(text);
        }

        /// <summary>
        /// Setting this to false shows the label with whatever text was set last.
        /// </summary>
        public bool ShowProgress
        {
            get
            {
                return progressPictureBox.Visible;
            }
            set
            {
                progressPictureBox.Visible = value;
                label.Visible = !value;
            }
        }

        public void ApplyTheme(Theme theme)
        {
            this.theme = theme;
            this.BackColor = theme.BackColor;
            label.ForeColor = theme.ForeColor;
            // The dark loader image is used only for ThemeHint.Dark, and the default loader for
            // every other hint.
            progressPictureBox.Image = theme.ThemeHint == ThemeHint.Dark ? Resources.LoaderDarkTheme : Resources.Loader;
        }

        public void ShowInfoText(string text)
        {
            progressPictureBox.Visible = false;
            label.Text = text;
            label.Visible = true;
        }
    }
}
