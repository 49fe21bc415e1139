using System.Windows.Forms;
using Microsoft.Win32;

namespace Telvonex.OptimizerCommon.UI
{
    /// <summary>
    /// Hint of which theme a user might prefer.
    /// </summary>
    internal enum ThemeHint
    {
        /// <summary>
        /// None means there is no theme preference.
        /// </summary>
        None,
        Light,
        Dark
    }
}
