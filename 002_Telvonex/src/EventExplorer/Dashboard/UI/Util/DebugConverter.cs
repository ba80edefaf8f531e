/*
 * Turns any bound value into short text naming its runtime type, with an element count for
 * collections. Null gives "[NULL]" and converting back is not supported.
 */
using Telvonex.EventExplorer.Dashboard.UI;
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Data;

namespace Telvonex.EventExplorer.Dashboard.UI.Util
{
    [Localizable(false)]
    internal class DebugConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is null)
            {
                return "[NULL]";
            }
            string result = "Type: [" + value.GetType().ToString() + "]";
            // Only ICollection adds a count, so a List<int> of 3 items ends with " (3)", while a
            // lazy IEnumerable gets no count.
            if (value is ICollection collection)
                result += " (" + collection.Count.ToString() + ")";
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
