/*
 * Parses a XAML string such as "10,20" or "10 20" into a Size of width and height. A comma wins
 * over a space as separator, and anything other than exactly two invariant-culture numbers throws
 * InvalidOperationException.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DeviceApp.View.TypeConverters
{
    /// <summary>
    /// カスタムコントロールのプロパティに[x, y]のように配列で指定できるようにするコンバーター
    /// </summary>
    class SizeTypeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            if (value == null) throw new InvalidOperationException(
                $"Cannot convert \"{value}\" into {typeof(Size)}");

            value = value.Trim();
            string[] subStrings = null;

            // "10, 20" splits on the comma into "10" and " 20"; NumberStyles.Number allows the
            // surrounding white space, so it still parses as 10 by 20.
            if (value.Contains(","))
            {
                subStrings = value.Split(',');
            }
            else if (value.Contains(" "))
            {
                subStrings = value.Split(' ');
            }

            if (subStrings != null && subStrings.Length == 2 &&
                double.TryParse(subStrings[0], NumberStyles.Number, CultureInfo.InvariantCulture, out var width) &&
                double.TryParse(subStrings[1], NumberStyles.Number, CultureInfo.InvariantCulture, out var height))
            {
                return new Size(width, height);
            }

            throw new InvalidOperationException($"Cannot convert \"{value}\" into {typeof(Size)}");
        }
    }
}
