/*
 * Puts text in sentence case: first character upper-case and the rest lower-case. For example,
 * "hELLO wORLD" becomes "Hello world", and null or empty input gives an empty string.
 */
namespace Telvonex.SearchAgents
{
    public class SentenceCaseFilterValueConverter : IFilterValueConverter
    {
        public string GetValue(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }
            else
            {
                return value.Substring(0, 1).ToUpper() + value.Substring(1, value.Length - 1).ToLower();
            }
        }
    }
}
