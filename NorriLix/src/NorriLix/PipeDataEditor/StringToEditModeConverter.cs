/*
 * Provides WPF value converters for the pipe data editor: one turns a bool into Visible or
 * Collapsed, one maps EditMode to and from its name, and one decides whether a named field is
 * read-only under the current EditMode, taking the field name as the converter parameter. Two of
 * them convert in one direction only.
 */
using System;

namespace NorriLix.PipeDataEditor
{
    public class SaveNeededToVisibilityConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Expects a bool; false gives Collapsed, so the element takes no layout space at all.
            return (bool)value ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class StringToEditModeConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return ((EditMode)(value)).ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Matching is exact and case-sensitive, so "downstream", null or any other text
            // becomes EditMode.None.
            switch ((string)value)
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

    public class EditModeToIsReadOnlyConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // For example, mode Downstream with parameter "Slope" returns true, and with "End
            // Invert" it returns false.
            var mode = (EditMode)value;
            var param = (string)parameter;

            switch (mode)
            {
                // With no mode set, both invert fields are locked while Node Drop and Slope stay
                // editable.
                case EditMode.None:
                    if (param.Equals("Start Invert") || param.Equals("End Invert"))
                        return true;
                    return false;

                case EditMode.Downstream:
                    if (param.Equals("Start Invert") || param.Equals("Node Drop") || param.Equals("Slope"))
                        return true;
                    return false;

                case EditMode.Upstream:
                    if (param.Equals("End Invert") || param.Equals("Node Drop") || param.Equals("Slope"))
                        return true;
                    return false;
                // Any other EditMode value leaves every field editable.
                default:
                    return false;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
