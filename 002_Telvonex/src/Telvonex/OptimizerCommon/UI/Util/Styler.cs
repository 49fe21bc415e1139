/*
 * Sets a LinkLabel's link and active-link colours to suit the Smart Client theme, using blue
 * shades on dark and grey on light. Any other theme type leaves the label unchanged.
 */
using VideoOS.Platform;
using VideoOS.Platform.Client;

namespace Telvonex.OptimizerCommon.UI.Util
{
    class Styler
    {
        public static void Style(ref System.Windows.Forms.LinkLabel linklabel)
        {
            if (ClientControl.Instance.Theme.ThemeType == ThemeType.Dark)
            {
                linklabel.LinkColor = BrandColors.Blue4;
                linklabel.ActiveLinkColor = BrandColors.Blue5;
            }
            else if (ClientControl.Instance.Theme.ThemeType == ThemeType.Light)
            {
                linklabel.LinkColor = BrandColors.Grey8;
                linklabel.ActiveLinkColor = BrandColors.Grey11;
            }
        }
    }
}
