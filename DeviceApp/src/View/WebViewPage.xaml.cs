/*
 * Page that shows a URL in a WebView, with the back button stepping through web history first.
 */
using Xamarin.Forms.Xaml;

namespace DeviceApp.View
{
	/// <summary>画像等を表示するためにurlを外部に依存をしているページ</summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class WebViewPage : ControlAppContentPage
	{
		public WebViewPage(string url, string title)
		{
			InitializeComponent();
			WebViewId.Source = url;
			Title = title;
			// App.AllowBackButton is set while this page is built and reset to false in
			// OnDisappearing.
			App.AllowBackButton = true;
		}

		protected override bool OnBackButtonPressed()
		{
			// Returning true consumes the press; once the history is empty, the base handling
			// runs.
			if (WebViewId.CanGoBack)
			{
				WebViewId.GoBack();
				return true;
			}

			return base.OnBackButtonPressed();
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			App.AllowBackButton = false;
		}
	}
}
