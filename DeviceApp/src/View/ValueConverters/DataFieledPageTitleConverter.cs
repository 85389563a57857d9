/*
 * Binding converter that turns a data-field Page into a localized title containing its Number;
 * converting back always yields null.
 */
using System;
using System.Globalization;
using DeviceApp.Model.DataField;
using DeviceApp.Resource;
using Xamarin.Forms;

namespace DeviceApp.View.ValueConverters
{
	/// <summary>ページタイトル変換（C005DataField_Title）</summary>
	class DataFieledPageTitleConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == null)
			{
				// With no page bound, the ConverterParameter is returned unchanged.
				return parameter;
			}
			return string.Format(AppResources.C005DataFieldPageTitleFormat, ((Model.DataField.Page)value).Number);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return null;
		}
	}
}
