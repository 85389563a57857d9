/*
 * Shows the page and closes it whenever the chosen cycle computer, stored in the application
 * properties, is not in the CONNECTED state. On each appearance it resets the view model's local
 * data and subscribes to the device's connection-change event; OnDisappearing removes that
 * subscription again. It also asks the device for its status and pops back a page if a download is
 * in progress. The title is set in the constructor, OnAppearing and OnResume, and gets a "(veri)"
 * suffix when the credential server is VERI.
 */
using System;
using DeviceApp.View.Controls;
using DeviceApp.ViewModel;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class C012 : CycleComputerWizardPage
    {
        /// <summary>
        /// A new view model is built for each page instance, so nothing carries over from an
        /// earlier visit.
        /// </summary>
        public C012()
        {
            InitializeComponent ();

            // ViewModel作成
            // 行ったり来たりしてもインスタンスを作る
            BindingContext = new C012ViewModel(Navigation);

            SetTitle();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            SetTitle();

            // サイクルコンピューター
            var wk_cc = Xamarin.Forms.Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer] as Model.CycleComputer.CycleComputer;

            // ステータス情報をサイクルコンピューターから取得 OnAppearing ⇒ .ContinueWith
            wk_cc.ReadDeviceStatusAsync().ContinueWith((task) =>
            {
                // *** ダウンロード中は前の画面に戻す
                if (CacheDataProvider.DOWNLOADING_STATUS.NONE != task.Result.DownloadingStatus)
                {
                    // The continuation can run off the UI thread, so the pop is sent to the main
                    // thread. Nothing awaits this task, so the rest of OnAppearing runs before the
                    // status arrives.
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                    {
                        // 戻り
                        await NavigationU.SafePopAsync(this.Navigation, typeof(C012), null, true);
                    });
                }

                return task.Result;
            });


            // --- 切断されたら、ページを切る ---
            // ページを表示した時点で切断されていたら

            ViewCloseIfDisconnected();


            // ViewModel初期化
            ((C012ViewModel)this.BindingContext).InitializeLocalData();

            //サイクルコンピューターCA-600と接続状態が変化
            wk_cc.ChangeConnectionStateEvent += ChangeConnectionStateCycleComputer;
        }

        protected override void OnDisappearing()
        {
            // Matches the += in OnAppearing; without it each appearance would add one more handler
            // and a hidden page would still react to disconnects.
            base.OnDisappearing();

            ((Model.CycleComputer.CycleComputer)Xamarin.Forms.Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer]).ChangeConnectionStateEvent -= ChangeConnectionStateCycleComputer;
        }


        /// <summary>
        /// サイクルコンピューター：サイクルコンピューターと接続状態が変化
        /// </summary>
        private void ChangeConnectionStateCycleComputer(object sender, Model.CycleComputer.CycleComputerEventArgs e)
        {
            // Only this event path checks the delayed-clear flag; the check made on appearing does
            // not.
            if (Model.WizardManage.IsWizardRunningDelayedClear)
            {
                // ウィザード実行中は {ページを切る}　処理をスキップ
                return;
            }

            ViewCloseIfDisconnected();
        }

        private void ViewCloseIfDisconnected()
        {
            var wk_cc = Xamarin.Forms.Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer] as Model.CycleComputer.CycleComputer;

            // Any status other than CONNECTED closes the page, so an in-progress connection counts
            // as disconnected.
            if (wk_cc.GetConnectionStatus() != CacheDataProvider.DEVICE_STATUS.CONNECTED)
            {
                // The alert text depends on whether the wizard is running. Either way the page is
                // then popped modally, unlike the non-modal pop used for downloads.
                Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                {
                    if (Model.WizardManage.IsWizardRunning)
                    {
                        // ウィザード実行中は以下の表示をする
                        // ウィザードを終了して、トップに行くよ
                        await DisplayAlert(string.Empty, Resource.AppResources.CA600DisconnectWizardEnds, Resource.AppResources.OK);
                    }
                    else
                    {
                        // 接続断だよ、
                        await DisplayAlert(string.Empty, Resource.AppResources.CycleComputerConnectionCut, Resource.AppResources.OK);
                    }
                    await NavigationU.SafePopModalAsync(this.Navigation, typeof(C012), true, null);
                });

            }
        }

        public override void OnResume()
        {
            base.OnResume();
            this.SetTitle();
        }

        private void SetTitle()
        {
            // Against VERI, for example, the title reads as the resource text followed by "
            // (veri)".
            if( Model.SyvoTor.SyvoTorAccessor.ServerForCredentialFunctions == Model.SyvoTor.SyvoTorAccessor.SOURSE_SERVER.VERI)
            {
                // 接続先サーバーがベリ
                Title = $"{Resource.AppResources.C012SelectContinet} (veri)";
            }
            else
            {
                Title = $"{Resource.AppResources.C012SelectContinet}";
            }
        }
    }
}
