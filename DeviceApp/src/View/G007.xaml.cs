/*
 * Guards a page with a chain of checks each time it appears: network availability, server
 * maintenance, a logged-in account and a token that still lets users be fetched. The first failing
 * check shows a message and leaves the page; only when all pass is the view model refreshed.
 */
using DeviceApp.Model.SyvoTor;
using DeviceApp.View.Popup;
using DeviceApp.ViewModel;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static DeviceApp.Resource.AppResources;

namespace DeviceApp.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class G007 : ControlAppContentPage
    {
        public G007 ()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The checks run in a fixed order and each failure returns at once, so later checks, such
        /// as the server call for users, never run after an earlier failure.
        /// </summary>
        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // 通信環境未接続の場合、ネットワーク接続の切れた旨のエラーを表示する
            if (!App.GetSyvoTorAccessor().IsAvailableNetwork())
            {
                await PopupNavigation.Instance.PushAsync(new ErrorPopup(NetworkUnavailable));
                ShowPopupAndExitPage(NetworkUnavailable);
                return;
            }

            // サーバメンテナンス中は初期化しない
            if (SyvoTorAccessor.IsMaintenanceNow)
            {
                ShowPopupAndExitPage(ServerMaintenanceMsg);
                return;
            }

            // ログイン済みか
            if (App.GetSyvoTorAccessor().GetAccount(false) == null)
            {
                ShowPopupAndExitPage(G007NotLoggedIn);
                return;
            }

            // アクセストークンが期限切れか
            if (await SyvoTorViewModel.GetUsersAsync(false, false) == null)
            {
                ShowPopupAndExitPage(TokenExpired);
                return;
            }

            (BindingContext as G007ViewModel).Refresh();
        }

        private void ShowPopupAndExitPage(string message)
        {
            // The callback passed here pops this page type from the navigation stack once the
            // message popup is handled.
            PopupUtility.PushAndPop(message, async () =>
            {
                await Navigation.SafePopAsync(typeof(G007));
            }, false);
        }
    }
}
