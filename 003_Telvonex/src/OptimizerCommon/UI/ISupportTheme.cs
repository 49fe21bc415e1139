using System.Windows.Forms;
using Telvonex.OptimizerCommon.UI;

namespace Telvonex.OptimizerCommon.UI
{
    /// <summary>
    /// Supports live changes.
    /// </summary>
    internal interface ISupportTheme
    {
        /// <summary>
        /// Applies theme to control.
        /// </summary>
        /// <param name="theme">Theme to apply.</param>
        void ApplyTheme(Theme theme);
    }
}
