/*
 * Holds static state for a setup wizard run against one cycle computer. StartWizard sets the
 * running flags and the target, resets the per-run completion flags and reads whether the device
 * reports itself as initialized. EndWizard starts SendFinishInitializedAsync without awaiting it,
 * clears the target and flags, and starts a one-second timer after which
 * IsWizardRunningDelayedClear turns false. The G003 fields let a page that left for a browser
 * login get a fake OnAppearing when it returns, with BackToG003 cleared 1.5 seconds later.
 */
using DeviceApp.Common;
using DeviceApp.Model.CycleComputer;
using DeviceApp.Model.CycleComputer.Config.Device;
using DeviceApp.View;
using System;
using System.Threading.Tasks;

namespace DeviceApp.Model
{
    /// <summary>
    /// ウィザード管理クラス
    /// </summary>
    class WizardManage
    {
        /// <summary>
        /// Trueの時Wizard接続中
        /// </summary>
        public static bool IsWizardRunning = false;

        /// <summary>
        /// Falseになるまで1Secかかる
        /// </summary>
        public static bool IsWizardRunningDelayedClear = false;

        /// <summary>
        /// 設定開始時、Trueにしておく
        /// </summary>
        public static bool StartConfigForWizard = false;

        /// <summary>
        /// ウィザード操作対象サイクロコンピュータ
        ///  対象デバイスが設定されている間はスキャンなどはできません
        /// </summary>
        public static CycleComputer.CycleComputer TargetCycleComputer = null;

        /// <summary>
        /// TargetCycleComputerが初期化済みかどうか
        /// プラス、GripXは常にFalseを保持している
        /// </summary>
        public static bool IsCycleComputerInitialized = false;

        /// <summary>
        /// ブラウザログイン中か否か
        /// </summary>
        public static bool UsingLoginByBrowser = false;

        /// <summary>
        /// ブラウザログイン設定が完了したか否か
        /// </summary>
        public static bool CompleteSyvoTorLoginSetting = false;

        /// <summary>
        /// 通知設定が完了したか否か
        /// </summary>
        public static bool CompleteNotificationSetting = false;

        /// <summary>
        /// 外部サービス連携設定が完了したか否か
        /// </summary>
        public static bool CompleteOutsideServiceSetting = false;

        /// <summary>
        /// ウィザードでの選択中に、Privacyの同意を求められた場合に使用される
        /// </summary>
        public static bool BackToG003 = false;

        /// <summary>
        /// ウィザードでの選択中に、Privacyの同意を求められた場合に
        /// G003をバックアップしておく
        /// </summary>
        public static G003 TemporaryG003 = null;

        /// <summary>
        /// ウィザードを開始する(Plus/GripX用)
        /// </summary>
        /// <param name="targetCycleComputer">操作対象となるサイクロ機器</param>
        /// <param name="startConfigForWizard">StartConfigCommand/StopConfigCommand を実施する場合 true それ以外の場合でfalse</param>
        public static async Task StartWizard(CycleComputer.CycleComputer targetCycleComputer, bool startConfigForWizard)
        {
            // The delayed flag turns true together with IsWizardRunning but is cleared one second
            // after EndWizard, so it stays true for a short tail past the wizard's end.
            IsWizardRunning = true;
            IsWizardRunningDelayedClear = true;
            TargetCycleComputer = targetCycleComputer;
            StartConfigForWizard = startConfigForWizard;

            InitializeFlags();

            try
            {
                // A failed status read counts as not initialized instead of stopping the start.
                IsCycleComputerInitialized = (await TargetCycleComputer.ReadDeviceStatusAsync()).IsInitialized;
            }
            catch (Exception e)
            {
                Logger.E(e);
                IsCycleComputerInitialized = false;
            }
        }

        /// <summary>
        /// ウィザードを終了する(Plus/GripX用)
        /// </summary>
        public static void EndWizard()
        {
            // ウィザード終了
            SendFinishInitializedAsync();
            // SendFinishInitializedAsync is not awaited, so these fields change while it is still
            // running; it keeps its own reference to the target.
            IsWizardRunning = false;
            // ウィザードの操作対象を空ける
            TargetCycleComputer = null;
            // 条件クリアして
            InitializeFlags();
            // RequestOSを動かすために、しばらくPopping呼んでいる処理を動かす
            DelayedClear();
        }

        public static async Task SendFinishInitializedAsync()
        {
            // Exceptions from either call below are swallowed, so the caller sees none even though
            // EndWizard does not await this task.
            var target = TargetCycleComputer;
            try
            {
                // 設定開始をしていた場合、設定中断・終了を送信する
                if (StartConfigForWizard)
                {
                    // Runs only when the wizard was started with startConfigForWizard true, and
                    // always before SendFinishInitializedAsync.
                    await target.StopConfigAsync();
                }

                await target.SendFinishInitializedAsync();
            }
            catch (Exception) { }
        }

        private static async Task DelayedClear()
        {
            // (ハードコード) 1sec後に実行
            await Task.Delay(1000);
            IsWizardRunningDelayedClear = false;
        }

        /// <summary>
        /// G003画面がブラウザに飛ばれていた間に、G003に戻された場合
        /// G003のOnAppearing() が呼ばれないなどの不具合を解消するために用いる。
        /// </summary>
        public static async void FakeCallG003OnAppearing()
        {
            // The fake OnAppearing and the browser-login reset happen only when a G003 was saved;
            // BackToG003 is cleared 1.5 seconds later in either case.
            if (TemporaryG003 != null)
            {
                TemporaryG003.FakeOnAppearing();
                TemporaryG003 = null;
                UsingLoginByBrowser = false;
            }
            // ハードコード : OSタイムラグを考慮
            await Task.Delay(1500);
            BackToG003 = false;
        }

        /// <summary>
        /// ウィザード開始時にリセットされる変数の値を設定する
        /// </summary>
        private static void InitializeFlags()
        {
            // IsCycleComputerInitialized and StartConfigForWizard are not touched here, so after
            // EndWizard they keep the last run's values until the next StartWizard.
            TemporaryG003 = null;
            BackToG003 = false;
            UsingLoginByBrowser = false;
            CompleteSyvoTorLoginSetting = false;
            CompleteNotificationSetting = false;
            CompleteOutsideServiceSetting = false;
        }
    }
}
