/*
 * Three WPF value converters that link view-model state to the panel's controls. The first turns a
 * bool into Visible or Collapsed. The second converts between EditMode values and their names. The
 * third uses the current EditMode and a column header, passed as the converter parameter, to
 * decide whether that column is read-only. The two one-way converters throw if a binding writes
 * back.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace CydeVio.PipeDataManager
{
    public class SaveNeededToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The cast throws for null or non-bool input.
            return (bool)value ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }


    public class StringToEditModeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ((EditMode)value).ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any text other than the two exact, case-sensitive mode names maps back to
            // EditMode.None.
            var requirementType = (string)value;
            switch (requirementType)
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


    public class EditModeToIsReadOnlyConverter : IValueConverter
    {
        /// <summary>
        /// None makes the two invert columns read-only. Downstream locks Start Invert, Node Drop
        /// and Slope. Upstream locks End Invert, Node Drop and Slope. Header matching is exact and
        /// case-sensitive, and every other column or mode stays editable.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var editMode = (EditMode)value;

            // Convert binding parameter to string.
            var columnName = (string)parameter;

            // Return appropriate Boolean indicating if column should be editable or not, dependent on the current EditMode.
            switch (editMode)
            {
                case EditMode.None:
                    if (columnName.Equals("Start Invert") || columnName.Equals("End Invert"))
                    {
                        return true;
                    }
                    return false;

                case EditMode.Downstream:
                    if (columnName.Equals("Start Invert") || columnName.Equals("Node Drop") || columnName.Equals("Slope"))
                    {
                        return true;
                    }
                    return false;

                case EditMode.Upstream:
                    if (columnName.Equals("End Invert") || columnName.Equals("Node Drop") || columnName.Equals("Slope"))
                    {
                        return true;
                    }
                    return false;

                default:
                    return false;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }


}
