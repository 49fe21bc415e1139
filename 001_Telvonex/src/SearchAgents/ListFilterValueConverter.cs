/*
 * Converts a raw value into a display value by dictionary lookup. It returns an empty string for
 * any key not in the list instead of throwing.
 */
using System;
using System.Collections.Generic;

namespace Telvonex.SearchAgents
{
    public class ListFilterValueConverter : IFilterValueConverter
    {
        private Dictionary<string, string> valueList;

        public ListFilterValueConverter(Dictionary<string, string> valueList)
        {
            this.valueList = valueList;
        }

        public string GetValue(string key)
        {
            if (valueList.ContainsKey(key))
            {
                return valueList[key];
            }
            else
            {
                return String.Empty;
            }
        }
    }
}
