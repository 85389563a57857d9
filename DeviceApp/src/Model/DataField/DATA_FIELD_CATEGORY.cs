namespace DeviceApp.Model.DataField
{
    /// <summary>
    /// データフィールドの種別を定義します
    /// </summary>
    public enum DATA_FIELD_CATEGORY
    {
        /// <summary>
        /// 数値
        /// </summary>
        Numerical,

        /// <summary>
        /// グラフ
        /// </summary>
        Graphical,
    }
}
