namespace Telvonex.OptimizerCommon.Metadata
{
    /// <summary>
    /// Raised once per event, with the first rule that matched.
    /// </summary>
    delegate void MatchEventHandler(object sender, MatchEventArgs e);
}
