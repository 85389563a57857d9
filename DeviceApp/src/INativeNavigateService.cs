namespace DeviceApp
{
    /// <summary>
    /// Platform services that Xamarin.Forms does not expose directly.
    /// </summary>
    public interface INativeNavigateService
    {
        /// <summary>
        /// 端末のローカル環境のTimeZoneIdを返す (iOs12.2の日本語環境ではAsia/Tokyo 以外が返ってくることがあるのでkeyの探索等に使う場合は注意)
        /// </summary>
        string LocalTimeZoneId { get; }

        /// <summary>
        /// バッテリー搭載端末でアプリのバッテリー最適化の対象から除外されているかどうかを取得する
        /// </summary>
        bool IsIgnoringBatteryOptimizationsForAndroid { get; }

        /// <summary>
        /// システム標準のブラウザを使ってURLを開く
        /// </summary>
        void ShowWebPageWithExternalBrowzer(string url);

        /// <summary>
        /// スケールを返す (フォントサイズ設定を変更するとスケールも変わる。計算に使う場合は注意。)
        /// 例) 大きさ（標準） FontScale = 1.0 DensityStep = 3 : 大きさ（大） FontScale = 1.30 DensityStep = 4
        /// </summary>
        float GetDeviceFontScale();

        /// <summary>
        /// 画面解像度のDensityを返す
        /// </summary>
        float GetDeviceDensity();

        /// <summary>
        /// 指定したResource(drawble)イメージファイルが存在するかどうか
        /// </summary>
        bool ExistsResource(string image);

        /// <summary>
        /// タイムゾーンIDからタイムゾーン名に変換する
        /// </summary>
        string ConvertTimeZoneIdToDisplayName(string timeZoneId);

        /// <summary>
        /// for android only doze white list check
        /// </summary>
        void CheckDozeWhiteList();

        /// <summary>
        /// Androidの場合、インストール済みのPDFビューワーに指定したPDFを表示させます。
        /// </summary>
        /// <returns>成功した場合、true</returns>
        bool OpenPDFWithOtherViewerForAndroid(string uri);
    }
}
