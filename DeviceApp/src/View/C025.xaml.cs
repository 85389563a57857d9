/*
 * Wizard page, shown while connected to a cycle computer, that offers to start WiFi setup or skip
 * it. On appearing it reads the target cycle computer from the application properties, enables the
 * setup button only while that device is connected, and subscribes to its connection changes. On
 * disappearing it removes that subscription. Skip and close both ask for confirmation, set the
 * wizard flags, pop the modal stack back, then run G003's appearing logic by hand.
 */
using System;


using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DeviceApp.Model;
using DeviceApp.Resource;
using DeviceApp.Model.CycleComputer;
using DeviceApp.View.Controls;

using CacheDataProvider;

namespace DeviceApp.View
{
    /// <summary>
    /// サイクルコンピューターとの接続時(WiFi設定)画面
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class C025 : CycleComputerWizardPage
    {
        /// <summary>
        /// 画面を構築するイニシャライズクラス
        /// </summary>
        /// <param name="isWizardStartPoint">ウィザード起動時フラグ</param>
        public C025(bool isWizardStartPoint = false)
        {
            InitializeComponent();

            //ウィザード起動時は閉じるボタンを追加
            if (isWizardStartPoint)
            {
                ToolbarItem closeItem = new ToolbarItem { Text = AppResources.Close, Priority = 1 };
                closeItem.Clicked += OnTappedClose;
                // Inserting at index 0 puts the close item ahead of any toolbar items the XAML
                // already declares.
                ToolbarItems.Insert(0, closeItem);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The cycle computer must already be stored under this key; a missing key makes the
            // dictionary indexer throw, and another type yields null through as.
            var cycleComputer = Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer] as CycleComputer;
            // Sets the button state before subscribing, since the event only reports later
            // changes.
            SetGrayOut(cycleComputer.GetConnectionStatus() == DEVICE_STATUS.CONNECTED);
            cycleComputer.ChangeConnectionStateEvent += ChangeConnectionStateCycleComputer;

            //ウィザードのイベント用フラグ初期化
            WizardManage.CompleteSyvoTorLoginSetting = false;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            CycleComputer cycleComputer = Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer] as CycleComputer;
            // Must mirror the subscription in OnAppearing, or each reappearance would attach the
            // handler again.
            cycleComputer.ChangeConnectionStateEvent -= ChangeConnectionStateCycleComputer;
        }

        /// <summary>
        /// WiFi設定を行うボタン押下時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void StartWifiSetting(object sender, EventArgs e)
        {
            // Pushes C026 onto this page's stack, so going back from it returns here.
            await NavigationU.SafePushAsync(Navigation, new C026(false), true);
        }

        /// <summary>
        /// スキップしてG003へ移動ボタン押下後処理を行うメソッド
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private async void SkipWifiSetting(object sender, EventArgs e)
        {
            if (await DisplayAlert("", AppResources.C004PopupExplain, AppResources.Continue, AppResources.Cancel))
            {
                // Both flags are set before the pop so they are already in place when G003's
                // appearing logic runs.
                WizardManage.CompleteSyvoTorLoginSetting = true;
                WizardManage.BackToG003 = true;
                await NavigationU.SafePopModalAsync(Navigation, typeof(C025), true);
                //G003のOnAppearingが呼ばれないときがあるので手動で実行する
                WizardManage.FakeCallG003OnAppearing();
            }
        }

        /// <summary>
        /// 閉じるボタン押下後処理を行うメソッド
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private async void OnTappedClose(object sender, EventArgs e)
        {
            if (await DisplayAlert(string.Empty, AppResources.C004PopupExplain, AppResources.OK, AppResources.Cancel))
            {
                WizardManage.BackToG003 = true;
                WizardManage.CompleteSyvoTorLoginSetting = true;
                await NavigationU.SafePopModalAsync(page.Navigation, typeof(C025), true);
                WizardManage.FakeCallG003OnAppearing();
            }
        }

        private void ChangeConnectionStateCycleComputer(object sender, CycleComputerEventArgs e)
        {
            // Only the CONNECTED state enables the button; every other state greys it out.
            SetGrayOut(e.State == DEVICE_STATUS.CONNECTED);
        }

        /// <summary>
        /// The parameter is true while the device is connected; it sets whether the setup button
        /// is enabled.
        /// </summary>
        private void SetGrayOut(bool isCycleComputerConnected)
        {
            // Marshals to the main thread so the button is updated on the UI thread whatever
            // thread raised the state change.
            Device.BeginInvokeOnMainThread(() =>
            {
                //WiFi設定ボタン
                StartWifiSettingButton.IsEnabled = isCycleComputerConnected;
            });
        }
    }
}
