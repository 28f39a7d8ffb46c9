/*
 * Returns true only when the bound value is a non-empty string, otherwise false, for enabling an
 * OK control; converting back throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace NorriLix.DesignConnect
{
	class OkIsEnabledConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			string strValue = value as string;
			return !String.IsNullOrEmpty(strValue);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
