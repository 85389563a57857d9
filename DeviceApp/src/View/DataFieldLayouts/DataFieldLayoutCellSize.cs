/*
 * Reads DataFieldLayoutCellSize values from XAML strings and maps each size to a short type code.
 * Sizes that share a code are grouped in the switch.
 */
using Xamarin.Forms;

namespace DeviceApp.View.DataFieldLayouts
{

    /// <summary>
    /// Enum.TryParse here matches member names case-sensitively and also accepts numeric strings.
    /// </summary>
    public class DataFieldLayoutCellSizeTypeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            // Null or unmatched input reaches the throw below, so a bad XAML value fails loudly
            // instead of producing a default.
            if (value != null && System.Enum.TryParse(value, out DataFieldLayoutCellSize result))
            {
                return result;
            }

            throw new System.InvalidOperationException($"Cannot convert \"{value}\" into {typeof(DataFieldLayoutCellSize)}");
        }
    }

    public static class DataFieldLayoutCellSizeExtends
    {
        /// <summary>
        /// 許可する項目が読み込まれている場所のタイプを返します
        /// </summary>
        public static string ToAllowViewType(this DataFieldLayoutCellSize cellSize)
        {
            // Sizes that share a case return the same code. Any value not listed here returns an
            // empty string.
            switch (cellSize)
            {
                case DataFieldLayoutCellSize.C2R2:
                case DataFieldLayoutCellSize.C3R2:
                    return "N";
                case DataFieldLayoutCellSize.C3R4:
                case DataFieldLayoutCellSize.C4R4:
                    return "G";
                case DataFieldLayoutCellSize.C6R4:
                    return "SC";
                case DataFieldLayoutCellSize.C6R8:
                    return "C";
                default:
                    return string.Empty;
            }
        }

    }
}
