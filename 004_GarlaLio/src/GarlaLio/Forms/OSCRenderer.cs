/*
 * Renders ToolStrip menus in theme-dependent colours. The constructor gives the theme and gradient
 * colours to a nested OSCColors table, which the base professional renderer uses for borders,
 * backgrounds and selection highlights. It also keeps its own copies of those values. Only
 * TextColor is read back, when drawing menu arrows.
 */
using VideoOS.Platform.Messaging;
using VideoOS.Platform.Client;
using VideoOS.Platform;
using System.Windows.Forms;
using System.Drawing;
using VideoOS.Platform.UI;
using System.Drawing.Drawing2D;

namespace GarlaLio.Forms
{
    /// <summary>
    /// Renderer for ToolStrip controls.
    /// </summary>
    public class OSCRenderer : ToolStripProfessionalRenderer
    {
        private Color startGradient;
        private Color endGradient;
        private Color textColor;

        /// <summary>
        /// The colour table gets its own copies of the four values when the renderer is built.
        /// Setting StartGradient, EndGradient or ThemeType later does not recolour anything the
        /// table draws; only TextColor changes take effect, on arrows.
        /// </summary>
        public OSCRenderer(ThemeType themeType, Color gradientStartColor, Color gradientStopColor, Color textColor) : base(new OSCColors(themeType, gradientStartColor, gradientStopColor, textColor))
        {
            ThemeType = themeType;
            StartGradient = gradientStartColor;
            EndGradient = gradientStopColor;
            TextColor = textColor;
        }

        public Color StartGradient
        {
            get { return startGradient; }
            set { startGradient = value; }
        }

        public Color EndGradient
        {
            get { return endGradient; }
            set { endGradient = value; }
        }

        public Color TextColor
        {
            get { return textColor; }
            set { textColor = value; }
        }

        private ThemeType themeType;
        public ThemeType ThemeType
        {
            get { return themeType; }
            set { themeType = value; }
        }

        /// <summary>
        /// Only arrows on menu items are recoloured with TextColor; arrows on any other ToolStrip
        /// item keep the colour the base renderer chose.
        /// </summary>
        protected override void OnRenderArrow(ToolStripArrowRenderEventArgs e)
        {
            if (e.Item is ToolStripMenuItem)
                e.ArrowColor = TextColor;
            base.OnRenderArrow(e);
        }
        private void FillToolStripItem(ToolStripItemRenderEventArgs e)
        {
            LinearGradientBrush brush = new LinearGradientBrush(Point.Empty, new Point(e.ToolStrip.Size.Width, e.ToolStrip.Size.Height),
                StartGradient, EndGradient);
            brush.RotateTransform(90);
            Rectangle rectangle = new Rectangle(Point.Empty, e.ToolStrip.Size);
            e.Graphics.FillRectangle(brush, rectangle);
        }

        /// <summary>
        /// Overrides five entries of the professional colour table; every other colour falls back
        /// to the base defaults.
        /// </summary>
        public class OSCColors : ProfessionalColorTable
        {
            private ThemeType themeType;
            private Color gradientStartColor;
            private Color gradientStopColor;
            private Color textColor;

            public OSCColors(ThemeType themeType, Color gradientStartColor, Color gradientStopColor, Color textColor)
            {
                this.themeType = themeType;
                this.gradientStartColor = gradientStartColor;
                this.gradientStopColor = gradientStopColor;
                this.textColor = textColor;
            }

            /// <summary>
            /// A Dark theme gets a darker grey border (80,80,80); any other theme value gets the
            /// lighter grey (180,180,180).
            /// </summary>
            public override Color MenuBorder
            {
                get { return themeType == ThemeType.Dark ? Color.FromArgb(80, 80, 80) : Color.FromArgb(180, 180, 180); }
            }

            public override Color MenuItemBorder
            {
                // Uses the same start colour as the drop-down background, so an item's border is
                // drawn in the background colour.
                get { return gradientStartColor; }
            }

            public override Color ToolStripDropDownBackground
            {
                get { return gradientStartColor; }
            }

            /// <summary>
            /// Only the beginning of the image-margin gradient is overridden; its middle and end
            /// keep the base defaults.
            /// </summary>
            public override Color ImageMarginGradientBegin
            {
                get { return gradientStartColor; }
            }

            /// <summary>
            /// The selection highlight also depends on the theme: a dark blue-grey for Dark, and a
            /// pale blue for anything else.
            /// </summary>
            public override Color MenuItemSelected
            {
                get { return themeType == ThemeType.Dark ? Color.FromArgb(55, 72, 82) : Color.FromArgb(232, 246, 253); }
            }
        }
    }
}
