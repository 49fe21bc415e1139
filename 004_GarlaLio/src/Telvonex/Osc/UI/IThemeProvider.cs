using System.Windows.Forms;

namespace Telvonex.Osc.UI
{
    /// <summary>
    /// A theme provider.
    /// </summary>
    public interface IThemeProvider
    {
        /// <summary>
        /// Gets the tool strip renderer.
        /// </summary>
        ToolStripRenderer ToolStripRenderer { get; }

        /// <summary>
        /// Customizes a control.
        /// </summary>
        void Customize(Control control);
    }
}
