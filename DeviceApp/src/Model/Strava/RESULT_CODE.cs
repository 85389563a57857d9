namespace DeviceApp.Model.Strava
{
    /// <summary>
    /// 処理結果コードを定義します
    /// </summary>
    public enum RESULT_CODE
    {
        /// <summary>
        /// 正常終了
        /// </summary>
        SUCCESS,

        /// <summary>
        /// アクセストークン無し
        /// </summary>
        NO_ACCESS_TOKEN,

        /// <summary>
        /// 失敗
        /// </summary>
        FAILURE
    }
}
