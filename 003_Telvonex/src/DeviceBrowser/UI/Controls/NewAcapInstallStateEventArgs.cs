namespace Telvonex.DeviceBrowser.UI.Controls
{
    /// <summary>
    /// Event that is raised when the user is requesting ACAP installation.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="args"></param>
    internal delegate void NewAcapInstallStateEventHandler(object sender, NewAcapInstallStateEventArgs args);
}
