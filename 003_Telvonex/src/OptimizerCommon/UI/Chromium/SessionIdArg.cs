namespace Telvonex.OptimizerCommon.UI.Chromium
{
    /// <summary>
    /// Browser session ID event handler.
    /// </summary>
    /// <param name="sender">Device driver.</param>
    /// <param name="e"></param>
    internal delegate void SessionIdArgsEventHandler(object sender, SessionIdArgs e);
}
