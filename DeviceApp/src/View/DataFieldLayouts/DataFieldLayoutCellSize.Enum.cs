/*
 * Cell sizes for layout previews; the attribute lets XAML strings convert to these values through
 * DataFieldLayoutCellSizeTypeConverter.
 */
namespace DeviceApp.View.DataFieldLayouts
{
    /// <summary>
    /// データフィールドのレイアウトプレビュー用の定義が書かれたXAMLの定数です。
    /// </summary>
    [Xamarin.Forms.TypeConverter(typeof(DataFieldLayoutCellSizeTypeConverter))]
    public enum DataFieldLayoutCellSize
    {
        C2R2,
        C3R2,
        C3R4,
        C4R4,
        C6R4,
        C6R8,
        ALL
    }
}
