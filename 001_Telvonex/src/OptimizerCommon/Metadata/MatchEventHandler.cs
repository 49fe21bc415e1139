namespace Telvonex.OptimizerCommon.Metadata
{
    /// <summary>
    /// Signature of handlers raised with MatchEventArgs when the metadata parser reports a match.
    /// Raised once per event, with the first rule that matched.
    /// </summary>
    delegate void MatchEventHandler(object sender, MatchEventArgs e);
}
