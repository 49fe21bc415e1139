/*
 * Carries a read-only context to handlers, which may fill in ContextMenuStrip; that property
 * starts null.
 */
using System.Windows.Forms;

namespace Telvonex.DeviceBrowser.UI.Controls
{
    class ContextMenuStripNeededEventArgs
    {
        public ContextMenuStripNeededEventArgs(object context)
        {
            Context = context;
        }

        public object Context { get; private set; }
        public ContextMenuStrip ContextMenuStrip { get; set; }
    }
}
