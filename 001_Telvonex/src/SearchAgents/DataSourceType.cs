/*
 * Enumerates the kinds of data source a search agent can draw from.
 */
namespace Telvonex.SearchAgents
{
  public enum DataSourceType
  {
    Alpv,
    Lpr,
    Cammra,
    Vaxtor,
    VaxtorContainer
  }
}
