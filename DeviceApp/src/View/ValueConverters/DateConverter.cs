/*
 * Binding converter that formats a DateTime as month/day/year, day/month/year or year/month/day,
 * chosen by the bindable DateType property, which defaults to year/month/day; converting back
 * yields null.
 */
using System;
using System.Globalization;
using CacheDataProvider;
using Xamarin.Forms;

namespace DeviceApp.View.ValueConverters
{
	/// <summary>日にち変換</summary>
	public class DateConverter : BindableObject, IValueConverter
	{
		/// <summary>
		/// As a BindableProperty, DateType can itself be bound from XAML; the change callback
		/// writes the new value back through the setter.
		/// </summary>
		public static readonly BindableProperty DateTypeProperty =
			BindableProperty.Create(nameof(DateType), typeof(DATE_TYPE), typeof(DateConverter), DATE_TYPE.YYYYMMDD, BindingMode.OneWay, null, (bindable, oldValue, newValue) => ((DateConverter)bindable).DateType = (DATE_TYPE)newValue);

		public DATE_TYPE DateType
		{
			get => (DATE_TYPE)GetValue(DateTypeProperty);
			set => SetValue(DateTypeProperty, value);
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == null)
			{
				// Null input returns the ConverterParameter; any other input must be a DateTime or
				// the cast throws.
				return parameter;
			}

			var dateTime = (DateTime)value;

			switch (DateType)
			{
				case DATE_TYPE.MMDDYYYY:
					// In these custom formats "/" is replaced by the current culture's date
					// separator.
					return dateTime.ToString("MM/dd/yyyy");
				case DATE_TYPE.DDMMYYYY:
					return dateTime.ToString("dd/MM/yyyy");
				case DATE_TYPE.YYYYMMDD:
					return dateTime.ToString("yyyy/MM/dd");
			}
			// A DATE_TYPE outside the three cases also returns the parameter.
			return parameter;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return null;
		}
	}
}
