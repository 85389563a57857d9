/*
 * Two-way converter that inverts a bool in both directions.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DeviceApp.View.ValueConverters
{
	/// <summary>論理否定</summary>
	class NegateConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == null)
			{
				// Null maps to true in both directions; a non-bool value makes the cast throw.
				return true;
			}
			return !(bool)value;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == null)
			{
				return true;
			}
			return !(bool)value;
		}
	}
}
