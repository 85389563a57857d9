/*
 * Runs one wizard page for downloading maps of the region given by a continent code, with its
 * logic in a C013ViewModel bound as the page's context. The cycle computer is read from the
 * application properties each time it is needed rather than held in a field. Appearing checks the
 * connection, builds local data and subscribes to connection-state changes, and disappearing
 * removes that subscription, so the two must stay paired. Whenever the device is found not
 * connected, the page alerts the user and pops itself off the modal stack.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CacheDataProvider;
using DeviceApp.Model.CycleComputer;
using DeviceApp.Common;
using DeviceApp.ViewModel;
using DeviceApp.View.Controls;
using DeviceApp.Resource;
using DeviceApp.Model;



namespace DeviceApp.View
{
    /// <summary>
    /// サイコン操作ウィザードページ[地図ダウンロード(X)(C013)]
    /// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class C013 : CycleComputerWizardPage
	{
        /// <summary>
        /// The continent code goes straight to the view model, and the page keeps no copy of it.
        /// </summary>
        public C013(string ContinentCode)
        {
            InitializeComponent();

            // ViewModelの作成
            var model = new C013ViewModel(this, Navigation, ContinentCode);

            // BindingContextにセットする
            this.BindingContext = model;
        }


        protected override void OnAppearing()
        {
            // The close is only queued on the main thread, so local data is still initialized and
            // the handler still attached even when the device is already gone.
            base.OnAppearing();

            // Applicationプロパティを取得
            CycleComputer cycleComputer = Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer] as CycleComputer;

            // サイコンと切断されていれば画面を閉じる
            ViewCloseIfDisconnected();

            // 初期ローカルデータを作成
            (this.BindingContext as C013ViewModel).InitializeLocalData();

            // ChangeConnectionStateEventイベントハンドラを生成する
            cycleComputer.ChangeConnectionStateEvent += ChangeConnectionStateCycleComputer;

        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Applicationプロパティを取得
            CycleComputer cycleComputer = Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer] as CycleComputer;

            // ChangeConnectionStateEventイベントハンドラを破棄する
            cycleComputer.ChangeConnectionStateEvent -= ChangeConnectionStateCycleComputer;
        }

        /// <summary>
        /// 前ページに戻ってくるとき、タイトルを更新する
        /// </summary>
        public override void OnResume()
        {
            // After a later page closes, the view model re-applies the regional title.
            base.OnResume();

            // 広域名のタイトルをセットする
            (this.BindingContext as C013ViewModel).SetTitle();
        }

        private void ChangeConnectionStateCycleComputer(object sender, CycleComputerEventArgs e)
        {
            // While the wizard is in its delayed-clear state, connection changes are ignored, so
            // this page neither alerts nor closes itself.
            if(WizardManage.IsWizardRunningDelayedClear)
            {
                return;
            }
            ViewCloseIfDisconnected();
        }

        private void ViewCloseIfDisconnected()
        {
            CycleComputer cycleComputer = Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer] as CycleComputer;

            // Any status other than CONNECTED is treated as a disconnect.
            if (cycleComputer.GetConnectionStatus() != CacheDataProvider.DEVICE_STATUS.CONNECTED)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // The message depends on whether a wizard is still running, and either way the
                    // page is popped afterwards.
                    if (WizardManage.IsWizardRunning)
                    {
                        // サイコンと切断完了されためウィザードを削除し＆エラーMsg
                        await DisplayAlert(string.Empty, AppResources.CA600DisconnectWizardEnds, AppResources.OK);
                    }
                    else
                    {
                        // サイコンと切断かキャンセルされためErrorMsgとView抜ける
                        await DisplayAlert(string.Empty, AppResources.CycleComputerConnectionCut, AppResources.OK);
                    }

                    // 前画面へ戻る
                    await NavigationU.SafePopModalAsync(this.Navigation, typeof(C013), true);
                });
            }
        }
        
        /// <summary>
        /// DxボタンのText変更
        /// </summary>
        /// <param name="text"></param>
        public void SetDownloadButtonText(string text)
        {
            // Textを変更する
            DonwloadButton.Text = text;
        }
    }
}
