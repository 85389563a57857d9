namespace DeviceApp.Model.DataField
{
    /// <summary>
    /// データフィールドグラフ上に表示されるデータフィールドの種別を定義します
    /// </summary>
    public enum DATA_FIELD_GRAPH
    {
        /// <summary>
        /// ペダリング
        /// </summary>
        PedalingChart,

        /// <summary>
        /// ギア
        /// </summary>
        GearChart,

        /// <summary>
        /// トレーニング
        /// </summary>
        Training,

        /// <summary>
        /// TSS
        /// </summary>
        TSS,

        /// <summary>
        /// BestPower
        /// </summary>
        MMP,

        /// <summary>
        /// IF
        /// </summary>
        Intensity,

        /// <summary>
        /// パワーレベル
        /// </summary>
        Level,

        /// <summary>
        /// パワーバランス
        /// </summary>
        Balance,

        /// <summary>
        /// ライダー効率値
        /// </summary>
        Efficiency,

        /// <summary>
        /// コースナビ
        /// </summary>
        Course,

        /// <summary>
        /// プロフィール
        /// </summary>
        Profile,

        /// <summary>
        /// ライブパートナー
        /// </summary>
        Partner,

        /// <summary>
        /// キューシート
        /// </summary>
        CueSheet,

        /// <summary>
        /// ライブセグメントナビ
        /// </summary>
        LiveSegment,

        /// <summary>
        /// セグメントプロフィール
        /// </summary>
        SegmentProfile,

        /// <summary>
        /// ラップリスト
        /// </summary>
        LapList,

        /// <summary>
        /// CdA
        /// </summary>
        CdA,
    }
}
