/*
 * Pairs a control with an index; the one-argument constructor sets Index to -1.
 */
using System.Windows.Forms;

namespace Telvonex.DeviceBrowser.UI.Controls
{
    class ChildControlArgs
    {
        public ChildControlArgs(Control control)
        {
            Control = control;
            Index = -1;
        }

        public ChildControlArgs(Control control, int index)
        {
            Control = control;
            Index = index;
        }

        public Control Control { get; set; }
        public int Index { get; set; }
    }
}
