/*
 * Builds the settings panel by creating the options dialog control, registering both controls for
 * auto theming and hosting the dialog inside this control.
 */
using System.Windows;
using VideoOS.Platform;

namespace GarlaLio.Options
{
    /// <summary>
    /// Interaction logic for OptimizerSettingsPanelPluginUserControl.xaml
    /// </summary>
    public partial class OptimizerSettingsPanelPluginUserControl
    {
        public OptimizerSettingsPanelPluginUserControl()
        {
            InitializeComponent();
            OptimizerOptionsDialogUserControl userControl = new OptimizerOptionsDialogUserControl();
            ClientControl.Instance.RegisterUIControlForAutoTheming(this);
            ClientControl.Instance.RegisterUIControlForAutoTheming(userControl);
            // The dialog becomes the host's Child, which is where the settings plugin later finds
            // it to dispose it.
            OptimizerOptionsDialogUserControlHost.Child = userControl;
        }
    }
}
