using System.Windows.Forms;

namespace Telvonex.OptimizerCommon.UI.Elements
{
    /// <summary>
    /// A thin panel drawn as a border line between other controls. It takes the theme's border
    /// color rather than its background color.
    /// </summary>
    internal class BorderPanel : Panel, ISupportTheme
    {
        public BorderPanel()
        {
            BackColor = new Theme().BorderColor;
        }

        /// <inheritdoc/>
        public void ApplyTheme(Theme theme)
        {
            BackColor = theme.BorderColor;
        }
    }
}
