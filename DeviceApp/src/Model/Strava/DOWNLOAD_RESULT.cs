namespace DeviceApp.Model.Strava
{
    /// <summary>
    /// 取得したデータの差分結果
    /// </summary>
    public enum DOWNLOAD_RESULT
    {
        /// <summary>
        /// 取得失敗
        /// </summary>
        FAILURE,

        /// <summary>
        /// 取得済みデータから変更あり
        /// </summary>
        CHANGED,

        /// <summary>
        /// 取得済みデータから変更なし
        /// </summary>
        NOT_CHANGED,
    }
}
