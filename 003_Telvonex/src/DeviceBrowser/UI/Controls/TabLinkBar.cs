using System.Windows.Forms;

namespace Telvonex.DeviceBrowser.UI.Controls
{
    /// <summary>
    /// Carries an AcapInstallState that is fixed at construction.
    /// </summary>
    class NewAcapInstallStateEventArgs
    {
        public NewAcapInstallStateEventArgs(AcapInstallState acapInstallState)
        {
            AcapInstallState = acapInstallState;
        }

        public AcapInstallState AcapInstallState { get; private set; }
    }

    /// <summary>
    /// Name is fixed at construction, while UserData can be replaced later.
    /// </summary>
    class TabLinkBarItem
    {
        public TabLinkBarItem(string name, object userData)
        {
            Name = name;
            UserData = userData;
        }

        public string Name { get; private set; }

        public object UserData { get; set; }
    }
}
