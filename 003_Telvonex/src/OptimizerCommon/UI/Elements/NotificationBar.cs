using System;
using System.Drawing;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Telvonex.OptimizerCommon.UI.Util;

namespace Telvonex.OptimizerCommon.UI.Elements
{
    /// <summary>
    /// A one-line notification with an icon, an info text and a close button. Parts of the text in
    /// square brackets are shown as links without the brackets, e.g. "An update is available.
    /// [Show updates]"; clicking one raises <see cref="OnLinkClicked"/> with
    /// <see cref="ClickedLinkName"/> set to the link's text.
    /// </summary>
    internal class NotificationBar : UserControl, ISupportTheme
    {
        #region Fields
        private readonly PictureBox iconPictureBox;
        private readonly PictureBox progressPictureBox;
        private readonly PictureBox closePictureBox;
        private readonly LinkLabel infoLinkLabel;
        private string info = string.Empty;
        private Image icon;
        private Image progressIcon;
        private bool showProgress;
        #endregion

        #region Constructor
        /// <summary>
        /// Creates a bar whose close button shows <paramref name="closeImage"/>.
        /// </summary>
        public NotificationBar(Image closeImage)
        {
            Height = 32;
            Padding = new Padding(6, 0, 6, 0);
            BackColor = BrandColors.Yellow1;
            ForeColor = BrandColors.Grey8;

            closePictureBox = new PictureBox
            {
                Dock = DockStyle.Right,
                Width = 24,
                Image = closeImage,
                SizeMode = PictureBoxSizeMode.CenterImage,
                Cursor = Cursors.Hand
            };
            closePictureBox.Click += ClosePictureBox_Click;

            progressPictureBox = new PictureBox
            {
                Dock = DockStyle.Right,
                Width = 24,
                SizeMode = PictureBoxSizeMode.CenterImage,
                Visible = false
            };

            iconPictureBox = new PictureBox
            {
                Dock = DockStyle.Left,
                Width = 24,
                SizeMode = PictureBoxSizeMode.CenterImage
            };

            infoLinkLabel = new LinkLabel
            {
                Dock = DockStyle.Fill,
                TextAlign = ContentAlignment.MiddleLeft,
                Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 0),
                LinkBehavior = LinkBehavior.HoverUnderline,
                LinkColor = BrandColors.Blue5,
                ActiveLinkColor = BrandColors.Blue4
            };
            infoLinkLabel.LinkClicked += InfoLinkLabel_LinkClicked;

            Controls.Add(infoLinkLabel);
            Controls.Add(iconPictureBox);
            Controls.Add(progressPictureBox);
            Controls.Add(closePictureBox);
        }
        #endregion

        #region Events
        /// <summary>
        /// Raised when the close button is clicked. The bar does not remove itself.
        /// </summary>
        public event EventHandler OnClose;

        /// <summary>
        /// Raised when a link in the info text is clicked; <see cref="ClickedLinkName"/> tells which.
        /// </summary>
        public event EventHandler OnLinkClicked;
        #endregion

        #region Public Properties
        /// <summary>
        /// The info text as set, brackets included.
        /// </summary>
        public string Info
        {
            get { return info; }
            set
            {
                info = value ?? string.Empty;
                UpdateInfoText();
            }
        }

        /// <summary>
        /// Anything the owner wants to keep with the bar.
        /// </summary>
        public object UserData { get; set; }

        /// <summary>
        /// Icon shown left of the text.
        /// </summary>
        public Image Icon
        {
            get { return icon; }
            set
            {
                icon = value;
                iconPictureBox.Image = value;
            }
        }

        /// <summary>
        /// Image shown while <see cref="ShowProgress"/> is true.
        /// </summary>
        public Image ProgressIcon
        {
            get { return progressIcon; }
            set
            {
                progressIcon = value;
                progressPictureBox.Image = value;
            }
        }

        /// <summary>
        /// Shows the progress image next to the close button.
        /// </summary>
        public bool ShowProgress
        {
            get { return showProgress; }
            set
            {
                showProgress = value;
                progressPictureBox.Visible = value;
            }
        }

        /// <summary>
        /// Text of the link last clicked, without brackets; null before any click.
        /// </summary>
        public string ClickedLinkName { get; private set; }
        #endregion

        #region Public Methods
        /// <inheritdoc/>
        public void ApplyTheme(Theme theme)
        {
            var dark = theme.ThemeHint == ThemeHint.Dark;
            BackColor = dark ? BrandColors.Grey9 : BrandColors.Yellow1;
            ForeColor = dark ? BrandColors.Grey2 : BrandColors.Grey8;
            infoLinkLabel.ForeColor = ForeColor;
            infoLinkLabel.LinkColor = dark ? BrandColors.Blue3 : BrandColors.Blue5;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Removes the brackets from the shown text and turns each bracketed part into a link.
        /// </summary>
        private void UpdateInfoText()
        {
            var text = new StringBuilder();
            var links = new System.Collections.Generic.List<LinkLabel.Link>();
            var position = 0;
            foreach (Match match in Regex.Matches(info, @"\[([^\]]*)\]"))
            {
                text.Append(info, position, match.Index - position);
                var linkName = match.Groups[1].Value;
                links.Add(new LinkLabel.Link(text.Length, linkName.Length, linkName));
                text.Append(linkName);
                position = match.Index + match.Length;
            }
            text.Append(info, position, info.Length - position);

            // The links are set after the text, since a new text resets them.
            infoLinkLabel.Text = text.ToString();
            infoLinkLabel.Links.Clear();
            links.ForEach(link => infoLinkLabel.Links.Add(link));
        }

        private void InfoLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            ClickedLinkName = e.Link.LinkData as string;
            OnLinkClicked?.Invoke(this, EventArgs.Empty);
        }

        private void ClosePictureBox_Click(object sender, EventArgs e)
        {
            OnClose?.Invoke(this, EventArgs.Empty);
        }
        #endregion
    }
}
