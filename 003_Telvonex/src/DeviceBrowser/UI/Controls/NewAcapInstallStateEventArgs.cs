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
    /// Event that is raised when the user is requesting ACAP installation.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="args"></param>
    internal delegate void NewAcapInstallStateEventHandler(object sender, NewAcapInstallStateEventArgs args);
}
