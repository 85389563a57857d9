/*
 * Formats a weight as text with one decimal place and a unit from AppResources, using the bindable
 * WeightUnit property, which defaults to KG. The input is taken as kilograms, and for POUND it is
 * divided by the constant. A null value or an unlisted unit returns the converter parameter
 * unchanged, so the binding shows whatever it passed there.
 */
using System;
using System.Globalization;
using CacheDataProvider;
using DeviceApp.Resource;
using Xamarin.Forms;

namespace DeviceApp.View.ValueConverters
{
    /// <summary>
    /// 体重の値をユーザが指定した単位に変換する
    /// </summary>
    class WeightConverter : BindableObject, IValueConverter
    {
        /// <summary>
        /// 1ポンド（Pound）あたりのキログラムを表す係数
        /// </summary>
        private const float PoundPerKg = 0.45359236f;

        public static readonly BindableProperty WeightUnitProperty =
            BindableProperty.Create("WeightUnit", typeof(WEIGHT_UNIT), typeof(WeightConverter),
                WEIGHT_UNIT.KG, propertyChanged: (bindable, oldValue, newValue) =>
                {
                    ((WeightConverter) bindable).WeightUnit = (WEIGHT_UNIT) newValue;
                });

        public WEIGHT_UNIT WeightUnit
        {
            get => (WEIGHT_UNIT) GetValue(WeightUnitProperty);
            set => SetValue(WeightUnitProperty, value);
        }

        /// <summary>
        /// バインディングのソースに指定された値を変換する
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) return parameter;

            switch (WeightUnit)
            {
                case WEIGHT_UNIT.KG:
                    // For example, 70 becomes "70.0" followed by the kilogram unit text.
                    return $"{value:0.0}{AppResources.KilogramUnit}";
                case WEIGHT_UNIT.POUND:
                    // For example, 70 / 0.45359236 ≈ 154.32, shown as "154.3" followed by the
                    // pound unit text.
                    return $"{(float) value / PoundPerKg:0.0}{AppResources.PoundUnit}";
                default:
                    return parameter;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
