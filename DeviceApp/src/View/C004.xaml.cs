/*
 * Signs the user into the SyvoTor account service in one of three ways: user name and password,
 * Facebook OAuth, or Google OAuth through Xamarin.Auth. Each route wraps its accessor call in
 * SyvoTorViewModel.Execute with a busy indicator. On a non-null account it either marks the
 * wizard's login step done and pushes C003, or pops this page when no wizard is running. The OAuth
 * buttons attach completion and error handlers to a new authenticator, and each handler detaches
 * both before acting. Leaving the page refreshes user data when a stored token exists.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Auth;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DeviceApp.Model;
using DeviceApp.Model.Common;
using DeviceApp.Resource;
using DeviceApp.View.Controls;
using DeviceApp.ViewModel;
using DeviceApp.Model.SyvoTor;
using Account = DeviceApp.Model.SyvoTor.Account;

namespace DeviceApp.View
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class C004 : CycleComputerWizardPage
	{
		public enum C004TransitionSource
		{
			C003,
			C026,
			G006,
			G003,
		}

		/// <summary>
		/// Static, so one value is shared by every instance of the page and outlives any single
		/// instance.
		/// </summary>
		public static C004TransitionSource TransitionSource { get; set; }

		readonly bool isAndroid = Device.RuntimePlatform == Device.Android;
		/// <summary>
		/// Starts false, so the constructor leaves btnLogIn disabled until CheckLoginCharactor sees
		/// valid field lengths.
		/// </summary>
		private bool LogInEnable { set; get; }

		private SyvoTorAccessor SyvoTorAccessor { get; } = App.GetSyvoTorAccessor();

		/// <summary>
		/// Custom-scheme URI passed, URL-encoded, as redirect_uri to the forgot-password and
		/// sign-up web pages.
		/// </summary>
		private string RedirectUrl { get; } = "cys-control://com.example.devicecontrol";

		/// <summary>
		/// Per-instance flag, so the notice shows on the first OnAppearing of each page instance,
		/// not again when returning from a pushed page.
		/// </summary>
		private bool IsShowPopup = true;

		public C004()
		{
			InitializeComponent();

			// Tap recognizers give the fbGrid and ggGrid layouts click behaviour, since a Grid has
			// no Clicked event of its own.
			var fbClickGestureRecognizer = new TapGestureRecognizer();
			fbClickGestureRecognizer.Tapped += (sender, e) =>
			{
				OnFacebookSignInClickedAsync(sender, e);
			};
			this.fbGrid.GestureRecognizers.Add(fbClickGestureRecognizer);

			var ggClickGestureRecognizer = new TapGestureRecognizer();
			ggClickGestureRecognizer.Tapped += (sender, e) =>
			{
				OnGoogleSignInClicked(sender, e);
			};
			this.ggGrid.GestureRecognizers.Add(ggClickGestureRecognizer);

			// The skip button is shown only while the setup wizard runs; elsewhere it keeps its
			// default visibility.
			if (WizardManage.IsWizardRunning)
			{
				this.btnNextWithoutLogIn.IsVisible = true;
			}

			btnLogIn.IsEnabled = LogInEnable;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			if (IsShowPopup)
			{
				// The alert is not awaited, so the flag is cleared as soon as the alert is
				// requested.
				DisplayAlert("", AppResources.C004Popup, AppResources.OK);
				IsShowPopup = false;
			}
		}

		protected override async void OnDisappearing()
		{
			base.OnDisappearing();
			try
			{
				// When a stored account has a non-empty access token, user data is refetched under
				// the indicator; any exception is swallowed so leaving the page never surfaces an
				// error.
				var account = App.GetSyvoTorAccessor().GetAccount(false);
				if (account != null && account.access_token.Length > 0)
				{
					Func<CancellationTokenSource, Task<Users>> changefunc = (canceller) =>
					{
						return App.GetSyvoTorAccessor().GetUsersAsync(true);
					};
					var result = await SyvoTorViewModel.Execute(changefunc, showIndicator: true);
				}
			}
			catch (Exception)
			{
			}
		}

		private void OnFacebookSignInClickedAsync(object sender, EventArgs e)
		{
			// App ID and redirect URI are chosen per platform from OAuthAccountSignIn.Constants.
			string appId = "";
			string redirectUri = "";
			switch (Device.RuntimePlatform)
			{
				case Device.iOS:
					appId = OAuthAccountSignIn.Constants.iOSFacebookAppID;
					redirectUri = OAuthAccountSignIn.Constants.iOSFacebook_RedirectUrl;
					break;
				case Device.Android:
					appId = OAuthAccountSignIn.Constants.AndroidFacebookAppID;
					redirectUri = OAuthAccountSignIn.Constants.AndroidFacebook_RedirectUrl;
					break;
			};
			// Facebook uses the implicit flow: no client secret or token URL is given, so the
			// access token arrives directly in the account properties.
			var authenticator = new OAuth2Authenticator(
				appId,
				OAuthAccountSignIn.Constants.Facebook_Scope,
				new Uri(OAuthAccountSignIn.Constants.Facebook_AuthorizeUrl),
				new Uri(redirectUri),
				null,
				true
				);

			authenticator.AllowCancel = true;

			authenticator.Completed += OnFacebookAuthCompleted;
			authenticator.Error += OnFacebookAuthError;


			// Stored in the shared AuthenticationState.Authenticator, replacing any earlier one.
			AuthenticationState.Authenticator = authenticator;

			var presenter = new Xamarin.Auth.Presenters.OAuthLoginPresenter();
			presenter.Login(authenticator);
		}

		async void OnFacebookAuthCompleted(object sender, AuthenticatorCompletedEventArgs e)
		{
			var authenticator = sender as OAuth2Authenticator;
			if (authenticator != null)
			{
				// Both handlers are detached so this authenticator cannot call back into the page
				// again.
				authenticator.Completed -= OnFacebookAuthCompleted;
				authenticator.Error -= OnFacebookAuthError;
			}

			if (e.IsAuthenticated)
			{
				var access_token = e.Account.Properties["access_token"];
				// サーバに入れて、情報取得を待つ

				Func<CancellationTokenSource, Task<Account>> changefunc = (canceller) =>
				{
					return App.GetSyvoTorAccessor().LoginFacebookAsync(access_token);
				};
				// A null result with no recorded Exception counts as a rejected login and gets the
				// failure alert; if an Exception was recorded, no alert is shown here.
				var result = await SyvoTorViewModel.Execute(changefunc, showIndicator: true);
				if (result != null)
				{
					// In the wizard, login completion is recorded and user settings (C003) follow;
					// otherwise the page pops back.
					if (WizardManage.IsWizardRunning)
					{
						WizardManage.CompleteSyvoTorLoginSetting = true;

						// ユーザ設定へ
						await NavigationU.SafePushAsync(this.Navigation, new C003(false), true);
					}
					else
					{
						// アカウント画面に戻る
						await NavigationU.SafePopAsync(this.Navigation, typeof(C004));
					}
				}
				else
				{
					if (SyvoTorViewModel.Exception == null)
					{
						// リクエストがうまくない
						await DisplayAlert("", AppResources.C004SocialAccountLogInFailed, AppResources.OK);
					}
				}
			}
		}

		async void OnFacebookAuthError(object sender, AuthenticatorErrorEventArgs e)
		{
			var authenticator = sender as OAuth2Authenticator;
			if (authenticator != null)
			{
				authenticator.Completed -= OnFacebookAuthCompleted;
				authenticator.Error -= OnFacebookAuthError;
			}

			// The library's error message is shown as is, after an English prefix.
			await DisplayAlert(string.Empty, "Authentication error: " + e.Message, AppResources.OK);
		}
		private void OnGoogleSignInClicked(object sender, EventArgs e)
		{
			string clientId = null;
			string redirectUri = null;
			switch (Device.RuntimePlatform)
			{
				case Device.iOS:
					clientId = OAuthAccountSignIn.Constants.iOSGoogleClientID;
					redirectUri = OAuthAccountSignIn.Constants.iOSGoogleRedirectUrl;
					break;
				case Device.Android:
					clientId = OAuthAccountSignIn.Constants.AndroidGoogleClientID;
					redirectUri = OAuthAccountSignIn.Constants.AndroidGoogleRedirectUrl;
					break;
			}

			// Google uses the authorization-code flow with a token URL and a null client secret;
			// the exchanged account carries id_token and refresh_token.
			var authenticator = new OAuth2Authenticator(
				clientId,
				null,
				OAuthAccountSignIn.Constants.Google_Scope,
				new Uri(OAuthAccountSignIn.Constants.Google_AuthorizeUrl),
				new Uri(redirectUri),
				new Uri(OAuthAccountSignIn.Constants.Google_AccessTokenUrl),
				null,
				true
				);

			authenticator.AllowCancel = true;

			authenticator.Completed += OnGoogleAuthCompleted;
			authenticator.Error += OnGoogleAuthError;

			AuthenticationState.Authenticator = authenticator;

			var presenter = new Xamarin.Auth.Presenters.OAuthLoginPresenter();
			presenter.Login(authenticator);
		}

		async void OnGoogleAuthCompleted(object sender, AuthenticatorCompletedEventArgs e)
		{
			var authenticator = sender as OAuth2Authenticator;
			if (authenticator != null)
			{
				authenticator.Completed -= OnGoogleAuthCompleted;
				authenticator.Error -= OnGoogleAuthError;
			}

			if (e.IsAuthenticated)
			{
				try
				{
					// Both tokens are forwarded to LoginGoogleAsync.
					string id_token = e.Account.Properties["id_token"];
					string refresh_token = e.Account.Properties["refresh_token"];

					Func<CancellationTokenSource, Task<Account>> changefunc = (canceller) =>
					{
						return App.GetSyvoTorAccessor().LoginGoogleAsync(id_token, refresh_token);
					};
					var result = await SyvoTorViewModel.Execute(changefunc, showIndicator: true);
					if (result != null)
					{
						if (WizardManage.IsWizardRunning)
						{
							WizardManage.CompleteSyvoTorLoginSetting = true;
							await NavigationU.SafePushAsync(this.Navigation, new C003(false), true);
						}
						else
						{
							await NavigationU.SafePopAsync(this.Navigation, typeof(C004));
						}
					}
					else
					{
						if (SyvoTorViewModel.Exception == null)
						{
							// リクエストがうまくない
							await DisplayAlert(string.Empty, AppResources.C004SocialAccountLogInFailed, AppResources.OK);
						}
					}
				}
				catch (CycleComputerWifiException)
				{
					// On CycleComputerWifiException any stored account is logged out before the
					// error popup, so no half-finished login remains.
					var account = App.GetSyvoTorAccessor().GetAccount(false);
					if (account != null)
					{
						App.GetSyvoTorAccessor().Logout(account);
					}

					await DisplayAlert("", AppResources.C004ErrorPopup, AppResources.OK);
				}
			}
		}

		async void OnGoogleAuthError(object sender, AuthenticatorErrorEventArgs e)
		{
			var authenticator = sender as OAuth2Authenticator;
			if (authenticator != null)
			{
				authenticator.Completed -= OnGoogleAuthCompleted;
				authenticator.Error -= OnGoogleAuthError;
			}

			await DisplayAlert(string.Empty, "Authentication error: " + e.Message, AppResources.OK);
		}

		private async void LogIn_Click(object sender, EventArgs e)
		{
			try
			{
				Func<CancellationTokenSource, Task<Account>> changefunc = (canceller) =>
				{
					// Reads the current text of the user and pass fields when Execute invokes the
					// delegate.
					return App.GetSyvoTorAccessor().LoginAsync(user.Text, pass.Text);
				};
				var result = await SyvoTorViewModel.Execute(changefunc, showIndicator: true);
				if (result != null)
				{
					if (WizardManage.IsWizardRunning)
					{
						WizardManage.CompleteSyvoTorLoginSetting = true;

						// ユーザ設定へ
						await NavigationU.SafePushAsync(this.Navigation, new C003(false), true);
					}
					else
					{
						// アカウント画面に戻る
						await NavigationU.SafePopAsync(this.Navigation, typeof(C004));
					}
				}
				else
				{
					if (SyvoTorViewModel.Exception == null)
					{
						// リクエストがうまくない
						await DisplayAlert("", AppResources.C004LogInFailedMessage, AppResources.OK);
					}
				}
			}
			catch (CycleComputerWifiException)
			{
				// Same cleanup as the Google path: log out any stored account, then show the error
				// popup.
				var account = App.GetSyvoTorAccessor().GetAccount(false);
				if (account != null)
				{
					App.GetSyvoTorAccessor().Logout(account);
				}

				await DisplayAlert("", AppResources.C004ErrorPopup, AppResources.OK);
			}
		}

		private void ForgetPassword_Click(object sender, EventArgs e)
		{
			INativeNavigateService service = DependencyService.Get<INativeNavigateService>();
			// Example: the query part becomes
			// redirect_uri=cys-control%3a%2f%2fcom.example.devicecontrol, since
			// HttpUtility.UrlEncode writes lowercase hex escapes.
			string url = $"{SyvoTorAccessor.CYCLO_SPHERE_URI}account/forget/{SyvoTorAccessor.CLIENT_ID}?redirect_uri={System.Web.HttpUtility.UrlEncode(RedirectUrl)}";
			service.ShowWebPageWithExternalBrowzer(url);
			System.Console.WriteLine(url);
		}

		private void CreatAccount_Click(object sender, EventArgs e)
		{
			INativeNavigateService service = DependencyService.Get<INativeNavigateService>();
			// Same form as the forgot-password URL, but with the signup path.
			string url = $"{SyvoTorAccessor.CYCLO_SPHERE_URI}account/signup/{SyvoTorAccessor.CLIENT_ID}?redirect_uri={System.Web.HttpUtility.UrlEncode(RedirectUrl)}";
			service.ShowWebPageWithExternalBrowzer(url);
			System.Console.WriteLine(url);
		}

		private async void NextWithoutLogIn_Click(object sender, EventArgs e)
		{
			// Cancel keeps the user on this page; confirming marks the login step complete without
			// any login and moves on to C003.
			var isOk = await DisplayAlert("", AppResources.C004PopupExplain, AppResources.InitNext, AppResources.Cancel);
			if (isOk)
			{
				WizardManage.CompleteSyvoTorLoginSetting = true;
				// ユーザ設定へ
				await NavigationU.SafePushAsync(this.Navigation, new C003(false), true);
			}
		}

		private void CheckLoginCharactor(object sender, TextChangedEventArgs e)
		{
			var account = user.Text;
			var password = pass.Text;

			int acount_count = 0;
			int password_count = 0;

			if (!String.IsNullOrEmpty(account))
			{
				// LINQ Count() counts UTF-16 characters, the same value as Length.
				acount_count = account.Count();
			}

			if (!String.IsNullOrEmpty(password))
			{
				password_count = password.Count();
			}


			// Both fields must hold 8 to 80 characters. For example, an 8-character name with a
			// 7-character password keeps the button disabled, and 80 characters passes but 81 does
			// not.
			if (acount_count >= 8 && acount_count <= 80 && password_count >= 8 && password_count <= 80)
			{
				LogInEnable = true;
				btnLogIn.IsEnabled = LogInEnable;
			}
			else
			{
				LogInEnable = false;
				btnLogIn.IsEnabled = LogInEnable;
			}
		}

	}
}
