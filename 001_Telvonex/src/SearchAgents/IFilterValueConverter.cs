/*
 * Defines a contract that turns one filter value string into another.
 */
namespace Telvonex.SearchAgents
{
  public interface IFilterValueConverter
  {
    string GetValue(string value);
  }
}
