/*
 * Renders one category of release notes as a themed panel: a title icon and heading, then a
 * vertical list of bullet-and-text rows. The constructor picks colors and a tinted bullet image
 * from the client theme, and every later label and bullet copies them. Callers set the heading
 * with SetItemTitle, get a pre-positioned label from GetLabel, then hand that same label to
 * AddLabelToList, which places a bullet beside it and moves the shared itemLocation down for the
 * next row. Because the label takes its position when it is created and the bullet advances the
 * position afterwards, GetLabel must come before AddLabelToList for each row.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Telvonex.OptimizerCommon.UI.Util;
using VideoOS.Platform;

namespace GarlaLio.UpdateNotification
{
    public class WhatsNewBulletTemplate : UserControl
    {
        /// <summary>
        /// Top-left of the next row's bullet; starts at (90, 55) and only ever moves down.
        /// </summary>
        private Point itemLocation;
        /// <summary>
        /// Assigned only for Light or Dark themes; for any other theme type it keeps its default
        /// value.
        /// </summary>
        private Color textColor;
        /// <summary>
        /// Counts bullets made by CreateBullet, so a label from GetLabel counts only after it goes
        /// through AddLabelToList.
        /// </summary>
        private int numberOfBullets;

        /// <summary>
        /// Spacing of 15 px between labels
        /// </summary>
        private int itemSpacing = 15; 
        /// <summary>
        /// Tinted copy of the bullet resource, owned by this control and disposed in Dispose; every
        /// bullet PictureBox shows this same bitmap.
        /// </summary>
        private Bitmap bulletImage;
        private System.ComponentModel.IContainer components;
        private PictureBox pictureIcon;
        private Label labelTitle;
        private ImageList imageList1;

        public WhatsNewBulletTemplate()
        {
            InitializeComponent();
            // Runs before any row exists, because CreateLabel and CreateBullet copy textColor and
            // bulletImage as they stand at that moment.
            ColorPanels();

            itemLocation = new Point(90, 55);
        }

        /// <summary>
        /// Sets item title and changes the color based on theme
        /// </summary>
        /// <param name="title"></param>
        [Localizable(false)]
        public void SetItemTitle(ReleaseNoteChangeType title)
        {
            var isClientLightTheme = ClientControl.Instance.Theme.ThemeType == VideoOS.Platform.Client.ThemeType.Light;

            switch (title)
            {
                case ReleaseNoteChangeType.Fix:
                    labelTitle.Text = "Fixes";
                    // Light client theme gets the base icon; every other theme gets the _Light
                    // variant.
                    this.pictureIcon.Image = isClientLightTheme
                        ? Properties.Resources.WhatsNew_BugsIcon
                        : Properties.Resources.WhatsNew_BugsIcon_Light;
                    break;
                case ReleaseNoteChangeType.Feature:
                    labelTitle.Text = "Features";
                    this.pictureIcon.Image = isClientLightTheme
                        ? Properties.Resources.WhatsNew_FeaturesIcon
                        : Properties.Resources.WhatsNew_FeaturesIcon_Light;
                    break;
                case ReleaseNoteChangeType.Improvement:
                    labelTitle.Text = "Improvements";
                    this.pictureIcon.Image = Properties.Resources.WhatsNew_ImprovementIcon;
                    this.pictureIcon.Image = isClientLightTheme
                        ? Properties.Resources.WhatsNew_ImprovementIcon
                        : Properties.Resources.WhatsNew_ImprovementIcon_Light;
                    break;
                // Any other change type is headed "Other" and reuses the feature icon.
                default:
                    labelTitle.Text = "Other";
                    this.pictureIcon.Image = isClientLightTheme
                        ? Properties.Resources.WhatsNew_FeaturesIcon
                        : Properties.Resources.WhatsNew_FeaturesIcon_Light;
                    break;
            }

            labelTitle.ForeColor = textColor;
        }

        /// <summary>
        /// Returns true if no labels on contorl
        /// </summary>
        /// <returns></returns>
        public bool IsEmpty()
        {
            if(numberOfBullets > 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Creates and returns a label with correct formating
        /// </summary>
        /// <param name="labelText"></param>
        /// <returns></returns>
        public Label GetLabel(string labelText)
        {
            return CreateLabel(labelText);
        }

        /// <summary>
        /// Adds the Label along with a bullet to the list of labels on the control
        /// </summary>
        public void AddLabelToList(Label newLabel)
        {
            // With the first label at y 55 and a PreferredHeight of 20, the next row starts at 55
            // + 20 + 15 = 90.
            this.Controls.Add(CreateBullet(newLabel.PreferredHeight));
            this.Controls.Add(newLabel);
        }

        /// <summary>
        /// Removes titel Pictures and lables from the control for reuse
        /// </summary>
        public void Remove()
        {
            // Only the heading icon and title are taken out; bullets and row labels stay on the
            // control and numberOfBullets is unchanged.
            if(pictureIcon != null)
            {
                this.Controls.Remove(pictureIcon);
            }

            if(labelTitle != null)
            {
                this.Controls.Remove(labelTitle);
            }
        }

        /// <summary>
        /// Colors the panels based on theme
        /// </summary>
        private void ColorPanels()
        {
            // The theme is read again here; a theme that is neither Light nor Dark leaves
            // BackColor, textColor and bulletImage unset.
            if (VideoOS.Platform.ClientControl.Instance.Theme.ThemeType == VideoOS.Platform.Client.ThemeType.Light)
            {
                BackColor = BrandColors.Grey11;
                textColor = BrandColors.Grey1;
                bulletImage = ImageManipulator.Colorize(Properties.Resources.WhatsNew_Bullet8x8, BrandColors.Yellow4) as Bitmap;
            }
            else if (VideoOS.Platform.ClientControl.Instance.Theme.ThemeType == VideoOS.Platform.Client.ThemeType.Dark)
            {
                BackColor = BrandColors.Grey2;
                textColor = BrandColors.Grey11;
                bulletImage = ImageManipulator.Colorize(Properties.Resources.WhatsNew_Bullet8x8, BrandColors.Yellow5) as Bitmap;
            }
        }

        /// <summary>
        /// Creates a bullet point and increments values
        /// </summary>
        private PictureBox CreateBullet(int createdLabelPreferredHeight)
        {
            // A fixed 10 x 10 box around the 8 x 8 bullet image.
            PictureBox bullet = new PictureBox();
            bullet.Location = itemLocation;
            bullet.Image = bulletImage;
            bullet.Width = 10;
            bullet.Height = 10;

            // Advances by the label's own preferred height plus itemSpacing, so tall, wrapped
            // labels push later rows down further.
            itemLocation.Y += (createdLabelPreferredHeight + itemSpacing); // Increments y value
            numberOfBullets += 1;

            return bullet;
        }

        /// <summary>
        /// Creates a Label with given text
        /// </summary>
        private Label CreateLabel(string labelText)
        {
            Label label = new Label{
            AutoSize = true,
            Location = itemLocation + new Size(25, -3),
            Text = labelText,
            ForeColor = textColor,
            MaximumSize = new Size(400, 100),
            Width = 100
        };

            return label;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                components?.Dispose();
                // The shared bullet bitmap is created by this control rather than taken from
                // resources, so it is released here along with the designer container.
                bulletImage?.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Wireform generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WhatsNewBulletTemplate));
            this.pictureIcon = new System.Windows.Forms.PictureBox();
            this.labelTitle = new System.Windows.Forms.Label();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.pictureIcon)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureIcon
            // 
            resources.ApplyResources(this.pictureIcon, "pictureIcon");
            this.pictureIcon.Name = "pictureIcon";
            this.pictureIcon.TabStop = false;
            // 
            // labelTitle
            // 
            resources.ApplyResources(this.labelTitle, "labelTitle");
            this.labelTitle.Name = "labelTitle";
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "WhatsNew_BugsIcon.png");
            this.imageList1.Images.SetKeyName(1, "WhatsNew_BugsIcon_Light.png");
            this.imageList1.Images.SetKeyName(2, "WhatsNew_FeaturesIcon.png");
            this.imageList1.Images.SetKeyName(3, "WhatsNew_FeaturesIcon_Light.png");
            this.imageList1.Images.SetKeyName(4, "WhatsNew_ImprovementIcon.png");
            this.imageList1.Images.SetKeyName(5, "WhatsNew_ImprovementIcon_Light.png");
            this.imageList1.Images.SetKeyName(6, "WhatsNew_MiscIcon.png");
            // 
            // WhatsNewBulletTemplate
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.labelTitle);
            this.Controls.Add(this.pictureIcon);
            this.Name = "WhatsNewBulletTemplate";
            ((System.ComponentModel.ISupportInitialize)(this.pictureIcon)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
