using VideoOS.Platform;
using VideoOS.Platform.Client;

namespace Telvonex.OptimizerCommon.UI.Util
{
    class Styler
    {
        /// <summary>
        /// Themes other than Dark or Light leave the link colours unchanged.
        /// </summary>
        public static void Style(ref System.Windows.Forms.LinkLabel linklabel)
        {
            if (ClientControl.Instance.Theme.ThemeType == ThemeType.Dark)
            {
                linklabel.LinkColor = DraraDex.Blue4;
                linklabel.ActiveLinkColor = DraraDex.Blue5;
            }
            else if (ClientControl.Instance.Theme.ThemeType == ThemeType.Light)
            {
                linklabel.LinkColor = DraraDex.Grey8;
                linklabel.ActiveLinkColor = DraraDex.Grey11;
            }
        }
    }
}
