namespace DeviceApp.Model.DataField
{
    /// <summary>
    /// データフィールドレイアウトを定義します
    /// </summary>
    public enum DATA_FIELD_LAYOUT
    {
        /// <summary>
        /// ３－１
        /// </summary>
        LAYOUT_3_1 = 1,

        /// <summary>
        /// ４－１
        /// </summary>
        LAYOUT_4_1,

        /// <summary>
        /// ４－２
        /// </summary>
        LAYOUT_4_2,

        /// <summary>
        /// ５－１
        /// </summary>
        LAYOUT_5_1,

        /// <summary>
        /// ５－２
        /// </summary>
        LAYOUT_5_2,

        /// <summary>
        /// ６－１
        /// </summary>
        LAYOUT_6_1,

        /// <summary>
        /// ７－１
        /// </summary>
        LAYOUT_7_1,

        /// <summary>
        /// ８－１
        /// </summary>
        LAYOUT_8_1,

        /// <summary>
        /// ９－１
        /// </summary>
        LAYOUT_9_1,

        /// <summary>
        /// １０－１
        /// </summary>
        LAYOUT_10_1,

        /// <summary>
        /// １１－１
        /// </summary>
        LAYOUT_11_1,

        /// <summary>
        /// １２－１
        /// </summary>
        LAYOUT_12_1,

        /// <summary>
        /// １３－１
        /// </summary>
        LAYOUT_13_1,

        /// <summary>
        /// １４－１
        /// </summary>
        LAYOUT_14_1,

        /// <summary>
        /// １５－１
        /// </summary>
        LAYOUT_15_1,

        /// <summary>
        /// １６－１
        /// </summary>
        LAYOUT_16_1,

        /// <summary>
        /// １７－１
        /// </summary>
        LAYOUT_17_1,
    }
}
