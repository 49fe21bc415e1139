/*
 * Adapts the client's theming to the theme-provider interface by supplying a themed tool-strip
 * renderer and registering controls for automatic theming.
 */
using Telvonex.OptimizerCommon.UI.Util;
using System.Windows.Forms;
namespace GarlaLio.Forms
{
	internal class ThemeProvider : Telvonex.Osc.UI.IThemeProvider
	{
		public ToolStripRenderer ToolStripRenderer
		{
			get
			{
				return ThemeToolStripRenderer.Create();
			}
		}
		public void Customize(Control control)
		{
			VideoOS.Platform.ClientControl.Instance.RegisterUIControlForAutoTheming(control);
		}
	}
}
