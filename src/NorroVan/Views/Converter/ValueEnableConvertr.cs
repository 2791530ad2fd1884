using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;

namespace NorroVan.Views.Converter
{
    /// <summary>
    /// Whether a row's cell may be edited: the row's editable flags (ParamValues) at the property
    /// named by the parameter; a property without a flag is editable.
    /// </summary>
    public class ValueEnableConvertr : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is Dictionary<string, bool> flags && parameter is string name && flags.TryGetValue(name, out bool enabled)) || enabled;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
