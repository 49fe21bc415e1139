namespace Telvonex.OptimizerCommon.Metadata
{
  /// <summary>
  /// Signature of handlers raised with MatchEventArgs when the metadata parser reports a match.
  /// </summary>
  delegate void MatchEventHandler(object sender, MatchEventArgs e);
}
