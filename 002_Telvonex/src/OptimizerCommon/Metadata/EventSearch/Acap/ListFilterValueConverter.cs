/*
 * Maps filter values through a fixed lookup table.
 */
using System.Collections.Generic;

namespace Telvonex.OptimizerCommon.Metadata.EventSearch.Acap
{
    public class ListFilterValueConverter : IFilterValueConverter
    {
        private Dictionary<string, string> valueList;

        public ListFilterValueConverter(Dictionary<string, string> valueList)
        {
            this.valueList = valueList;
        }

        public string GetValue(string value)
        {
            // A key missing from the table gives an empty string, not the input value.
            return valueList.ContainsKey(value) ? valueList[value] : string.Empty;
        }
    }
}
