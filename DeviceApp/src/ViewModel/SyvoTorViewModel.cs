/*
 * Wraps calls to the service accessor so that each call shows a busy indicator, turns failures
 * into popups and records the failure in a shared static Exception. The Execute overloads run the
 * supplied delegate with one shared CancellationTokenSource and return its result, or default(T)
 * after a handled failure; only CycleComputerWifiException is rethrown. The user, map and firmware
 * helpers route through Execute, while the terms check and the maintenance check call the accessor
 * directly with their own handling. Exception is reset at the start of every Execute, so callers
 * read it after awaiting a wrapped call to learn whether it failed.
 */
using System;
using System.Threading.Tasks;
using System.Threading;
using DeviceApp.Common;
using Xamarin.Forms;
using DeviceApp.Model;
using DeviceApp.Model.Common;
using DeviceApp.Model.SyvoTor;
using DeviceApp.Resource;
using DeviceApp.View;
using DeviceApp.View.Popup;
using Rg.Plugins.Popup.Services;
using System.IO;
using CacheDataProvider.Map;

namespace DeviceApp.ViewModel
{
    /// <summary>
    /// SyvoTor アクセサメソッドの前後に前後処理を行うメソッドを追加したクラス。
    /// </summary>
    public class SyvoTorViewModel
    {
        /// <summary>
        /// 例外の情報を持つクラス。ない場合(正常通信時)はnull。
        /// </summary>
        public static System.Exception Exception { get; set; }

        /// <summary>
        /// キャンセラ。
        /// </summary>
        private static CancellationTokenSource TokenSource { get; } = new CancellationTokenSource();

        /// <summary>
        /// 処理中インジケーター。
        /// </summary>
        private ActiveIndicator ActiveIndicator { get; set; }

        /// <summary>
        /// SyvoTor アクセサメソッドの前後に前後処理を行うメソッドを追加したメソッド。
        /// </summary>
        /// <returns>The execute.</returns>
        /// <param name="func">Func.</param>
        /// <param name="showIndicator"></param>
        public static async Task<T> Execute<T>(Func<CancellationTokenSource, Task<T>> func, bool showIndicator = true)
        {
            // Passes 30 seconds as the timeout to the overload below.
            return await Execute(func, TimeSpan.FromSeconds(30), showIndicator);
        }

        /// <summary>
        /// SyvoTor アクセサメソッドの前後に前後処理を行うメソッドを追加したメソッド。
        /// </summary>
        /// <returns>The execute.</returns>
        /// <param name="func">Func.</param>
        /// <param name="timeout"></param>
        /// <param name="showIndicator"></param>
        public static async Task<T> Execute<T>(Func<CancellationTokenSource, Task<T>> func, TimeSpan timeout, bool showIndicator = true)
        {
            // Stays default(T) when a handled exception skips the assignment, so a bool call
            // returns false and a reference type returns null.
            var ret = default(T);

            // Cleared first, so a value left from an earlier call never survives a successful one;
            // because it is static, overlapping calls share it.
            Exception = null;
            ActiveIndicator popup = null;

            try
            {
                if (showIndicator)
                {
                    popup = new ActiveIndicator();
                    // Pushed without animation and removed with animation. popup stays null when
                    // no indicator is shown, which the catch clauses test for.
                    await PopupNavigation.Instance.PushAsync(popup, false);
                }

                // SyvoTorServiceまたはMapServiceのAPIコール
                ret = await func(TokenSource);

                if (showIndicator)
                {
                    await PopupNavigation.Instance.RemovePageAsync(popup, true);
                }
            }
            catch (AuthorizationException e)
            {
                // For expired authorization, the indicator is removed here rather than through
                // ErrorPopup, and a confirmation popup with the token-expired text is shown
                // instead of an error popup.
                DeviceApp.Common.Logger.LogException(e);
                Exception = e;
                if (popup != null)
                {
                    await PopupNavigation.Instance.RemovePageAsync(popup, true);
                }
                await PopupNavigation.Instance.PushAsync(new ConfirmPopup(AppResources.TokenExpired), true);
            }
            catch (NetworkUnavailableException e)
            {
                DeviceApp.Common.Logger.LogException(e);
                Exception = e;
                // ErrorPopup is not awaited, so Execute returns without waiting for the indicator
                // removal and the error popup to finish.
                ErrorPopup(popup, AppResources.NetworkUnavailable);
            }
            catch (SyvoTorServiceException e)
            {
                DeviceApp.Common.Logger.LogException(e);
                Exception = e;
                ErrorPopup(popup, AppResources.ServerError);
            }
            catch (CycleComputerWifiException e)
            {
                // Only this exception escapes to the caller, after the indicator is removed; it is
                // neither logged nor stored in Exception.
                if (popup != null)
                {
                    await PopupNavigation.Instance.RemovePageAsync(popup, true);
                }
                throw e;
            }
            catch (Exception e)
            {
                // Any other exception, including ones not tied to the network, is reported with
                // the generic network-error text.
                DeviceApp.Common.Logger.LogException(e);
                Exception = e;
                ErrorPopup(popup, AppResources.NetworkError);
            }

            return ret;
        }

        /// <summary>
        /// SyvoTor アクセサメソッドの前後に前後処理を行うメソッドを追加したメソッド。
        /// </summary>
        /// <returns>The execute.</returns>
        /// <param name="func">Func.</param>
        /// <param name="showIndicator"></param>
        public static async Task Execute(Func<CancellationTokenSource, Task> func, bool showIndicator = true)
        {
            // Uses the same 30-second default as the generic overload.
            await Execute(func, TimeSpan.FromSeconds(30), showIndicator);
        }

        /// <summary>
        /// SyvoTor アクセサメソッドの前後に前後処理を行うメソッドを追加したメソッド。
        /// </summary>
        /// <returns>The execute.</returns>
        /// <param name="func">Func.</param>
        /// <param name="timeout"></param>
        /// <param name="showIndicator"></param>
        public static async Task Execute(Func<CancellationTokenSource, Task> func, TimeSpan timeout, bool showIndicator = true)
        {
            // Mirrors the generic overload step for step but has no result, so callers learn of a
            // handled failure only through Exception.
            Exception = null;
            ActiveIndicator popup = null;

            try
            {
                if (showIndicator)
                {
                    popup = new ActiveIndicator();
                    await PopupNavigation.Instance.PushAsync(popup, false);
                }

                // SyvoTorServiceのAPIコール
                await func(TokenSource);

                if (showIndicator)
                {
                    await PopupNavigation.Instance.RemovePageAsync(popup, true);
                }
            }
            catch (AuthorizationException e)
            {
                Common.Logger.LogException(e);
                Exception = e;
                if(popup != null)
                {
                    await PopupNavigation.Instance.RemovePageAsync(popup, true);
                }
                await PopupNavigation.Instance.PushAsync(new ConfirmPopup(AppResources.TokenExpired), true);
            }
            catch (NetworkUnavailableException e)
            {
                Common.Logger.LogException(e);
                Exception = e;
                ErrorPopup(popup, AppResources.NetworkUnavailable);
            }
            catch (SyvoTorServiceException e)
            {
                Common.Logger.LogException(e);
                Exception = e;
                ErrorPopup(popup, AppResources.ServerError);
            }
            catch (CycleComputerWifiException e)
            {
                if (popup != null)
                {
                    await PopupNavigation.Instance.RemovePageAsync(popup, true);
                }
                throw e;
            }
            catch (Exception e)
            {
                Common.Logger.LogException(e);
                Exception = e;
                ErrorPopup(popup, AppResources.NetworkError);
            }
        }

        /// <summary>
        /// 新しい規約があるかどうか確認する
        /// </summary>
        /// <param name="page"></param>
        /// <returns></returns>
        public static async Task CheckNewTermsAndConditionsAsync(Page page)
        {
            // Stays false when the loop exits through a prior-agreement break, so the terms page
            // is shown only after a successful check reports new terms.
            Boolean isDisplayTermAndConditions = false;
            ActiveIndicator popup = new ActiveIndicator();
            await PopupNavigation.Instance.PushAsync(popup, false);
            // Retries until the check succeeds or the user has already agreed. With no prior
            // agreement and a persistent failure, each pass shows an alert and tries again without
            // limit.
            while (true)
            {
                try
                {
                    isDisplayTermAndConditions = await App.GetSyvoTorAccessor().IsNewLegalAsync();
                    break;
                }
                catch (NetworkUnavailableException e)
                {
                    // ネットワークエラー表示
                    DebugModeUtility.WriteExceptionLog(e); // debug
                    // A user who agreed earlier is let through without seeing the alert.
                    if (App.GetSyvoTorAccessor().IsAgreeLegal())
                    {   // 同意済み
                        break;
                    }
                    // One-second pauses surround the network alert, so each retry in this case
                    // takes at least two seconds plus the time until the user taps OK.
                    await Task.Delay(1000);
                    await page.DisplayAlert("", AppResources.NetworkUnavailable, AppResources.OK);
                    await Task.Delay(1000);
                }
                catch (SyvoTorServiceException e)
                {
                    DebugModeUtility.WriteExceptionLog(e); // debug
                    if (App.GetSyvoTorAccessor().IsAgreeLegal())
                    {   // 同意済み
                        break;
                    }
                    await page.DisplayAlert("", AppResources.ServerError, AppResources.OK);
                }
                catch (ServerMaintenanceException e)
                {
                    DebugModeUtility.WriteExceptionLog(e); // debug
                    if (App.GetSyvoTorAccessor().IsAgreeLegal())
                    {   // 同意済み
                        break;
                    }
                    await page.DisplayAlert("", AppResources.ServerError, AppResources.OK);
                }
                catch (Exception e)
                { // Exception
                    DebugModeUtility.WriteExceptionLog(e); // debug
                    if (App.GetSyvoTorAccessor().IsAgreeLegal())
                    {   // 同意済み
                        break;
                    }
                    // Exceptions not listed above ask the user to check the terms instead of
                    // showing a server error.
                    await page.DisplayAlert("", AppResources.CheckTermsOfServices, AppResources.OK);
                }
            }
            // Removed only after the loop ends, so the indicator stays pushed through every retry.
            await PopupNavigation.Instance.RemovePageAsync(popup, true); // remove popup

            // The terms page is pushed modally on the app's main page, not on the page passed in.
            if (isDisplayTermAndConditions)
            {   // 規約変更フラグ
                // 規約確認と規約更新を行う
                await Xamarin.Forms.Application.Current.MainPage.Navigation.SafePushModalAsync(new G002(), false);
            }
        }

        /// <summary>
        /// ユーザー情報を取得、同期する
        /// </summary>
        /// <param name="isSyncToCycleComputer">同期をとるか</param>
        /// <returns>ユーザー情報</returns>
        public static async Task<Users> GetUsersAsync(bool isSyncToCycleComputer, bool showIndicator)
        {
            // The canceller is ignored; on a handled failure the default value is returned and
            // Exception is set.
            return await Execute(
                canceller => App.GetSyvoTorAccessor().GetUsersAsync(isSyncToCycleComputer),
                showIndicator);
        }

        /// <summary>
        /// マップを取得、同期する
        /// </summary>
        /// <returns>ルート情報</returns>
        public static async Task<Map> GetMapAsync(bool showIndicator = true)
        {
            // Follows the same pattern as GetUsersAsync, with the indicator shown by default.
            return await Execute(
                canceller => App.GetSyvoTorAccessor().GetMapsAsync(),
                showIndicator);
        }

        /// <summary>
        /// CYCLO SYNCファームウェアをダウンロード済みかどうか確認する
        /// </summary>
        /// <param name="firmware">CYCLO SYNCファームウェア</param>
        /// <returns>ダウンロード済みの場合はtrue、それ以外はfalse</returns>
        public static bool IsDownloadedCycomFirmware(FirmwareInfo firmware)
        {
            // Shares IsDownloadedFirmware with the PMS check; only model_number decides which
            // folder is checked.
            return IsDownloadedFirmware(firmware);
        }

        /// <summary>
        /// CYCLO SYNCファームウェアをダウンロードする。
        /// </summary>
        /// <param name="firmware">CYCLO SYNCファームウェア</param>
        /// <returns>ダウンロードできた場合はtrue、それ以外はfalse</returns>
        public static async Task<bool> DownloadCycomFirmwareAsync(FirmwareInfo firmware)
        {
            return await DownloadFirmwareAsync(firmware);
        }

        /// <summary>
        /// PMSファームウェアをダウンロード済みかどうか確認する
        /// </summary>
        /// <param name="firmware">PMSファームウェア</param>
        /// <returns>ダウンロード済みの場合はtrue、それ以外はfalse</returns>
        public static bool IsDownloadedPMSFirmware(FirmwareInfo firmware)
        {
            return IsDownloadedFirmware(firmware);
        }

        private static Boolean IsDownloadedFirmware(FirmwareInfo firmware)
        {
            // ファームウェアダウンロード済みか確認
            var firmwarePath = Path.Combine(Path.Combine(DeviceAppPath.GetFirmwareDirectory(), firmware.model_number),
                                            firmware.firmware_version + ".zip");
            if (!File.Exists(firmwarePath))
            {
                return false;
            }

            // ファイルサイズ
            var info = new System.IO.FileInfo(firmwarePath);
            // A size mismatch counts as not downloaded, so a 1024-byte file whose file_size says
            // 2048 is treated as missing and must be fetched again.
            if (info.Length != firmware.file_size)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// PMSファームウェアをダウンロードする。
        /// </summary>
        /// <param name="firmware">PMSファームウェア</param>
        /// <returns>ダウンロードできた場合はtrue、それ以外はfalse</returns>
        public static async Task<bool> DownloadPMSFirmwareAsync(FirmwareInfo firmware)
        {
            return await DownloadFirmwareAsync(firmware);
        }

        /// <summary>
        /// ファームウェアをダウンロードする。
        /// </summary>
        /// <param name="firmware">ファームウェア</param>
        /// <returns>ダウンロードできた場合はtrue、それ以外はfalse</returns>
        private static async Task<bool> DownloadFirmwareAsync(FirmwareInfo firmware)
        {
            // Always shows the indicator; any handled failure yields false because default(bool)
            // is returned.
            return await Execute(
                canceller => App.GetSyvoTorAccessor().DownloadFirmwareAsync(firmware.model_number, firmware.firmware_version),
                true);
        }

        /// <summary>
        /// エラーメッセージを表示する
        /// </summary>
        /// <param name="popup">処理中の通信ポップアップ</param>
        async static void ErrorPopup(ActiveIndicator popup, String error)
        {
            if (popup != null)
            {
                await PopupNavigation.Instance.RemovePageAsync(popup, true);
            }
            // A null or empty message only removes the indicator and shows nothing.
            if (error != null && error?.Length > 0)
            {
                await PopupNavigation.Instance.PushAsync(new ErrorPopup(error), true);
            }
        }

        /// <summary>
        /// サーバのメンテナンス状態を知るため、無効なアクセスを発行する。
        /// メンテナンス中なら、メンテナンスのお知らせ通知を表示する。
        /// </summary>
        /// <returns></returns>
        public static async Task CheckIfSyvoTorIsUnderMaintenanceAndNotice()
        {
            try
            {
                // The result is discarded; the call is made only to provoke
                // ServerMaintenanceException.
                await App.GetSyvoTorAccessor().IsNewLegalAsync();
            }
            catch (ServerMaintenanceException e)
            {
                Logger.D("Server maintenance now.");
                Logger.LogException(e);
                // The alert is shown only when the accessor's static flag confirms maintenance.
                if (SyvoTorAccessor.IsMaintenanceNow)
                {
                    // Queued on the main thread and not awaited, so this method returns before the
                    // alert appears or is dismissed.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await Application.Current.MainPage.DisplayAlert(String.Empty, AppResources.ServerMaintenanceMsg, AppResources.OK);
                    });
                }
            }
            catch (Exception e)
            {
                // All other failures are logged and swallowed, so callers never see an exception
                // from this check.
                Logger.LogException(e); // sql or others
            }
        }
    }
}
