namespace DeviceApp.Model.DataField
{
    /// <summary>
    /// データフィールド数値に表示するデータフィールドの種別を定義します
    /// </summary>
    public enum DATA_FIELD_NUMBER
    {
        /// <summary>
        /// 日付
        /// </summary>
        Date,

        /// <summary>
        /// 時刻
        /// </summary>
        ClockTime,

        /// <summary>
        /// タイマー
        /// </summary>
        Timer,

        /// <summary>
        /// 距離
        /// </summary>
        Distance,

        /// <summary>
        /// スピード
        /// </summary>
        Speed,

        /// <summary>
        /// ケイデンス
        /// </summary>
        Cadence,

        /// <summary>
        /// 心拍数
        /// </summary>
        HeartRate,

        /// <summary>
        /// カロリー
        /// </summary>
        Calories,

        /// <summary>
        /// トレーニングタイマー
        /// </summary>
        TrainingTimer,

        /// <summary>
        /// トレーニングパワー
        /// </summary>
        PowerTraining,

        /// <summary>
        /// パワー
        /// </summary>
        Power,

        /// <summary>
        /// パワーバランス
        /// </summary>
        PowerBalance,

        /// <summary>
        /// L側トルク
        /// </summary>
        TorqueL,

        /// <summary>
        /// R側トルク
        /// </summary>
        TorqueR,

        /// <summary>
        /// LRトルク
        /// </summary>
        TorqueLR,

        /// <summary>
        /// トルク効率
        /// </summary>
        TorqueEffectiveness,

        /// <summary>
        /// 下死点通過角
        /// </summary>
        PedalingL,

        /// <summary>
        /// L側ペダリング効率
        /// </summary>
        PedalingLEfficiency,

        /// <summary>
        /// 上死点通過角
        /// </summary>
        PedalingR,

        /// <summary>
        /// R側ペダリング効率
        /// </summary>
        PedalingREfficiency,

        /// <summary>
        /// ペダル角度差
        /// </summary>
        PedalingLR,

        /// <summary>
        /// ペダル角度差バランス
        /// </summary>
        PedalingLRBalance,

        /// <summary>
        /// ペダリング効率値
        /// </summary>
        PedalingLREfficiency,

        /// <summary>
        /// 外気温
        /// </summary>
        Temperature,

        /// <summary>
        /// 気圧
        /// </summary>
        AtmospherePressure,

        /// <summary>
        /// 高度
        /// </summary>
        Altitude,

        /// <summary>
        /// 勾配
        /// </summary>
        Grade,

        /// <summary>
        /// ラップカウント
        /// </summary>
        LapCount,

        /// <summary>
        /// GPS
        /// </summary>
        GPS,

        /// <summary>
        /// ギア
        /// </summary>
        Gear,

        /// <summary>
        /// バッテリー
        /// </summary>
        Battery,

        /// <summary>
        /// 路面
        /// </summary>
        RoadSurface,

        /// <summary>
        /// ライブパートナー
        /// </summary>
        LivePartner,

        /// <summary>
        /// コースナビ
        /// </summary>
        Course,

        /// <summary>
        /// ライブセグメントナビ
        /// </summary>
        LiveSegment,

        /// <summary>
        /// 風向き
        /// </summary>
        WindInfo,

        /// <summary>
        /// CdA
        /// </summary>
        CdA,

        /// <summary>
        /// 非表示
        /// </summary>
        INVALID,
    }
}
