/*
 * Binding converter that shows an FTP value with one decimal place and the watt unit; null returns
 * the ConverterParameter.
 */
using System;
using System.Globalization;
using DeviceApp.Resource;
using Xamarin.Forms;

namespace DeviceApp.View.ValueConverters
{
	/// <summary>FTP値変換（B004_FTPSet）</summary>
	class FtpConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == null)
			{
				return parameter;
			}
			// For example, 250 becomes "250.0" followed directly by the WattUnit text.
			return string.Format("{0:0.0}{1}", value, AppResources.WattUnit);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return null;
		}
	}
}
