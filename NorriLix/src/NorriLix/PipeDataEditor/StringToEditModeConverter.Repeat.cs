/*
 * Converts between EditMode and its name for a two-way binding, so EditMode.Upstream gives
 * "Upstream". ConvertBack matches only the exact, case-sensitive strings Downstream and Upstream.
 * Any other text, including lower case, maps to EditMode.None.
 */
using System;
using System.CodeDom;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace NorriLix.PipeDataEditor
{
    public class StringToEditModeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            EditMode editMode = (EditMode) value;
            return editMode.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string stringValue = (string)value;
            switch (stringValue)
            {
                case "Downstream":
                    return EditMode.Downstream;
                case "Upstream":
                    return EditMode.Upstream;
                default:
                    return EditMode.None;
            }
        }
    }
}
