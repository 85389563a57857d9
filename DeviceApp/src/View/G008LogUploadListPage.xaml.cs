using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DeviceApp.Resource;
using DeviceApp.View.Controls;
using DeviceApp.ViewModel;
using DeviceApp.View.Popup;

namespace DeviceApp.View
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class G008LogUploadListPage : ControlAppContentPage
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public G008LogUploadListPage()
		{
			InitializeComponent();

			// 本画面は描画要素の少なさから他の画面に比べて描画時間は少ない
			// 描画時間に特に問題が出ていない状態の為、描画を裏スレッドで実行する事は行わない
			var viewModel = new G008LogUploadListPageViewModel(() => { list.SelectedItem = null; });
			// The callback clears the list selection so a tapped row does not stay highlighted.
			BindingContext = viewModel;
		}


		/// <summary>
		/// 表示時の処理
		/// </summary>
		protected override void OnAppearing()
		{
			base.OnAppearing();

			// BindingContext is set to this view model type in the constructor; the cast yields
			// null if it is replaced with another type.
			var viewModel = (BindingContext as G008LogUploadListPageViewModel);

			// Runs before the list check so LogContactsList reflects the current state when it is
			// read.
			viewModel.OnAttachView();

			// ログファイルがなかった場合
			if (viewModel.LogContactsList == null || viewModel.LogContactsList.Count == 0)
			{
				// 表示
				ShowLogNotFoundPopup();

				// これ以上実行しないようにreturn
				return;
			}

			// ログインしているかつ有効なアクセストークンを持っている
			if (App.NotLoginOrExpiredAccessToken == false)
			{
				// これ以上実行しないようにreturn
				return;
			}

			// Only entries whose upload failed at sign-in are checked; the first one with a sign-in failure
			// status shows its notice and ends the loop, so at most one notice appears per
			// appearance.
			foreach (LogContacts Logdata in viewModel.LogContactsList)
			{
				if (Logdata.Status == CacheDataProvider.UPLOAD_STATUS.FAILED_LOGIN)
				{
					/// < Web APIのJsonのStatusが有効期限切れだった場合 
					if (Logdata.JsonStatus == 102)
					{
						PopupUtility.PushAndRemovePage(
							AppResources.UploadFailedFromExpiredLogin,
							false);
						return;
					}
					/// < Web APIのJsonのStatusが未ログインだった場合
					else if (Logdata.JsonStatus == -1)
					{
						PopupUtility.PushAndRemovePage(
							AppResources.UploadFailedFromNotLogin,
							false);
						return;
					}
				}
			}

			return;
		}

		/// <summary>
		/// 非表示時の処理
		/// </summary>
		protected override void OnDisappearing()
		{
			base.OnDisappearing();

			var viewModel = (BindingContext as G008LogUploadListPageViewModel);
			// Paired with OnAttachView in OnAppearing; each appearance is matched by one detach.
			viewModel.OnDetachView();
		}

		/// <summary>
		/// ログなしエラーポップアップを表示
		/// </summary>
		void ShowLogNotFoundPopup()
		{
			PopupUtility.PushAndRemovePage(
				AppResources.G008LogFileNotFound,
				async() => await Navigation.SafePopAsync(typeof(G008LogUploadListPage), null, true),
				false);
		}
	}
}
