/*
 * Turns a GENDER value into localized text for a XAML binding, and passes the converter parameter
 * through when the value is null; converting back always yields null.
 */
using System;
using System.Globalization;
using CacheDataProvider;
using DeviceApp.Resource;
using Xamarin.Forms;

namespace DeviceApp.View.ValueConverters
{
	/// <summary>性別表示変換（C003_AccountRegistration）</summary>
	class GenderConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == null)
			{
				return parameter;
			}
			// A value outside the three known genders displays the converter parameter.
			switch ((GENDER)value)
			{
				// SECRET shows the not-applicable resource text rather than a gender word.
				case GENDER.SECRET:
					return AppResources.NA;
				case GENDER.MALE:
					return AppResources.Male;
				case GENDER.FEMALE:
					return AppResources.Female;
			}
			return parameter;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return null;
		}
	}
}
