namespace DeviceApp.ViewModel
{
    /// <summary>
    /// 固有設定
    /// </summary>
    public class Define
    {
        /// <summary>
        /// レイアウトパターンの個数
        /// </summary>
        public static readonly int LayoutPatternNum = 17;

        /// <summary>
        /// パートナー：第１チャネル
        /// </summary>
        public const int PartnerCH1 = 1;
        /// <summary>
        /// パートナー：第２チャネル
        /// </summary>
        public const int PartnerCH2 = 2;
        /// <summary>
        /// パートナー：第３チャネル
        /// </summary>
        public const int PartnerCH3 = 3;
    }
}
