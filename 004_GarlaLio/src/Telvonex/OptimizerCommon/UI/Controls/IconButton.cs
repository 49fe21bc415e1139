using System.Drawing;
using System.Windows.Forms;

namespace Telvonex.OptimizerCommon.UI.Controls
{
    /// <summary>
    /// A flat button that shows only its image, e.g. a close cross; the border shows on hover.
    /// </summary>
    public class IconButton : Button
    {
        public IconButton()
        {
            FlatStyle = FlatStyle.Flat;
            FlatAppearance.BorderSize = 0;
            ImageAlign = ContentAlignment.MiddleCenter;
            Text = string.Empty;
            Cursor = Cursors.Hand;
        }

        protected override void OnMouseEnter(System.EventArgs e)
        {
            base.OnMouseEnter(e);
            FlatAppearance.MouseOverBackColor = ControlPaint.Light(BackColor);
        }
    }
}
