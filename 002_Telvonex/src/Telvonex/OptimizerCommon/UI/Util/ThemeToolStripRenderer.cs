/*
 * Tool strip renderer that paints menus in the current Smart Client theme's colours.
 * ThemeColorTable reads the theme on every property get, so colours follow the theme at paint
 * time. The border and selection highlights have fixed dark and light variants. Instances come
 * only from Create, and menu item arrows and all item text are drawn in the theme's text colour.
 */
using System.Drawing;
using System.Windows.Forms;
using VideoOS.Platform;
using VideoOS.Platform.Client;

namespace Telvonex.OptimizerCommon.UI.Util
{
    public class ThemeToolStripRenderer : ToolStripProfessionalRenderer
    {
        public class ThemeColorTable : ProfessionalColorTable
        {
            public override Color MenuBorder => ClientControl.Instance.Theme.BorderColor;
            /// <summary>
            /// Any theme type other than Dark gets the light variant.
            /// </summary>
            public override Color MenuItemBorder => ClientControl.Instance.Theme.ThemeType == ThemeType.Dark ? Color.FromArgb(75, 125, 146) : Color.FromArgb(178, 225, 245);
            public override Color ToolStripDropDownBackground => ClientControl.Instance.Theme.BackgroundColor;
            /// <summary>
            /// The begin, middle and end colours of each gradient are the same background colour,
            /// so these areas render flat.
            /// </summary>
            public override Color ImageMarginGradientBegin => ClientControl.Instance.Theme.BackgroundColor;
            public override Color ImageMarginGradientMiddle => ClientControl.Instance.Theme.BackgroundColor;
            public override Color ImageMarginGradientEnd => ClientControl.Instance.Theme.BackgroundColor;
            public override Color ButtonCheckedGradientBegin => ClientControl.Instance.Theme.BackgroundColor;
            public override Color ButtonCheckedGradientMiddle => ClientControl.Instance.Theme.BackgroundColor;
            public override Color ButtonCheckedGradientEnd => ClientControl.Instance.Theme.BackgroundColor;
            public override Color MenuItemSelected => ClientControl.Instance.Theme.ThemeType == ThemeType.Dark ? Color.FromArgb(44, 60, 68) : Color.FromArgb(228, 242, 248);
        }

        private ThemeToolStripRenderer() : base(new ThemeColorTable())
        {
        }

        public static ToolStripRenderer Create()
        {
            return new ThemeToolStripRenderer();
        }

        /// <summary>
        /// Handles arrow rendering for menu items
        /// </summary>
        protected override void OnRenderArrow(ToolStripArrowRenderEventArgs e)
        {
            if (e.Item is ToolStripMenuItem)
            {
                // Only menu item arrows are recoloured, and other items keep the arrow colour that
                // was passed in.
                e.ArrowColor = ClientControl.Instance.Theme.TextColor;
            }
            base.OnRenderArrow(e);
        }

        /// <summary>
        /// Handles item text rendering
        /// </summary>
        protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e)
        {
            // Applied to every item's text before the base renderer draws it.
            e.TextColor = ClientControl.Instance.Theme.TextColor;
            base.OnRenderItemText(e);
        }
    }
}
