/*
 * Holds a filter value either as one string for every data source or as a map from DataSourceType
 * to a string. A non-empty single string always takes precedence over the map. The parameterless
 * constructor gives an empty value whose IsSet is false.
 */
using System.Collections.Generic;
using System.Linq;

namespace Telvonex.SearchAgents
{
    public class FilterValueWrapper
    {
        private string searchValue;
        private Dictionary<DataSourceType, string> searchValues = new Dictionary<DataSourceType, string>();

        public FilterValueWrapper(Dictionary<DataSourceType, string> searchValues)
        {
            this.searchValues = searchValues;
        }

        public FilterValueWrapper(string searchValue)
        {
            this.searchValue = searchValue;
        }

        public FilterValueWrapper()
        {
        }

        public bool IsSet
        {
            get
            {
                // True when there is a non-empty single string or at least one map entry.
                return !string.IsNullOrEmpty(searchValue) || searchValues.Any();
            }
        }

        public string GetValue(DataSourceType key)
        {
            if (!string.IsNullOrEmpty(searchValue))
            {
                return searchValue;
            }
            else
            {
                // Indexing requires the key to be present; a missing DataSourceType throws
                // KeyNotFoundException.
                return searchValues[key];
            }
        }

        public override string ToString()
        {
            if (!string.IsNullOrEmpty(searchValue))
            {
                return searchValue;
            }
            else
            {
                // Joins the map values with "/" in dictionary enumeration order; for example,
                // entries "ABC" and "DEF" give "ABC/DEF".
                return string.Join("/", searchValues.Values);
            }
        }
    }
}
