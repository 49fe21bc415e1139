using System.Windows.Forms;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.UI
{
    /// <summary>
    /// Base of the Optimizer's own windows: the Optimizer icon, shown in the task bar only through
    /// its owner, and themed with the client when one is running.
    /// </summary>
    public class OptimizerForm : Form
    {
        public OptimizerForm()
        {
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            var icon = Properties.Resources.Optimizer_16x16;
            if (icon != null)
            {
                Icon = System.Drawing.Icon.FromHandle(icon.GetHicon());
            }
        }

        protected override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);
            if (!DesignMode && ClientControl.Instance != null)
            {
                ClientControl.Instance.RegisterUIControlForAutoTheming(this);
            }
        }
    }
}
