/*
 * Turns a bool into Visibility for one-way bindings: true gives Visible, and false gives
 * Collapsed, which also frees the element's layout space. The value must be a bool, and converting
 * back is not supported.
 */
using System;
using System.CodeDom;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace NorriLix.PipeDataEditor
{
    public class SaveNeededToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (bool)value ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
