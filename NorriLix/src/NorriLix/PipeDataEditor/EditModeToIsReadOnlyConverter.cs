/*
 * Decides whether a column is read-only from the current EditMode and the column label passed as
 * the converter parameter. With None, Start Invert and End Invert are locked; with Downstream,
 * Start Invert, Node Drop and Slope are locked; with Upstream, End Invert, Node Drop and Slope are
 * locked. For example, Downstream with End Invert returns false, so that column stays editable.
 * Unlisted labels and unknown modes are never read-only, and converting back is not supported.
 */
using System;
using System.CodeDom;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace NorriLix.PipeDataEditor
{
    public class EditModeToIsReadOnlyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            EditMode editMode = (EditMode) value;
            string stringValue = (string) parameter;

            switch (editMode)
            {
                case EditMode.None:
                    if (stringValue.Equals("Start Invert") || stringValue.Equals("End Invert"))
                        return true;
                    return false;
                case EditMode.Downstream:
                    if (stringValue.Equals("Start Invert") || stringValue.Equals("Node Drop") || stringValue.Equals("Slope"))
                        return true;
                    return false;
                case EditMode.Upstream:
                    if (stringValue.Equals("End Invert") || stringValue.Equals("Node Drop") || stringValue.Equals("Slope"))
                        return true;
                    return false;
                default:
                    return false;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
