using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Text;
using System.Web;

using Xamarin.Forms;
using Xamarin.Auth;
using Plugin.Connectivity;
using Newtonsoft.Json;
using CacheDataProvider;
using CacheDataProvider.Map;
using DeviceApp.Model.BLE.CycleComputer;
using DeviceApp.Model.CycleComputer.Config.Log;
using DeviceApp.Model.SyvoTor.JSON;
using DeviceApp.Model.Common;
using DeviceApp.Model.DataProvider;
using DeviceApp.Common;
using System.Linq;
using System.Net.Sockets;

namespace DeviceApp.Model.SyvoTor
{
	public class SyvoTorAccessor : IDisposable
	{
		/// <summary>
		/// Negative codes are written into ResultLogJson.NetworkStatus by UploadLogAsync when an
		/// upload cannot produce a usable response. Being negative, they cannot collide with the
		/// HTTP status values such as 400 or 404 that are stored in the same field.
		/// </summary>
		public const int OtherError = -1;
		public const int NotLogin = -11;
		public const int NetworkUnavailable = -12;
		public const int SyvoTorServiceError = -13;
		/// <summary>
		/// Body status value that SendAsync checks on a 503 response: a match raises
		/// ServerMaintenanceException, and any other body status on a 503 raises
		/// SyvoTorServiceException instead.
		/// </summary>
		public const int ServerMaintenance = 130;

		/// <summary>
		/// Syvotor のリクエストは設定のリストにかかわらず常に正式サーバーにアクセスするモード
		/// </summary>
		public static SOURSE_SERVER ServerForCredentialFunctions = SOURSE_SERVER.NORMAL;


		/// <summary>
		/// Selects between the two address sets below. getSyvoTorUri and its sibling helpers return
		/// the VERI values only for VERI and the normal values for anything else.
		/// </summary>
		public enum SOURSE_SERVER
		{
			NORMAL,
			VERI
		}
		
		/// <summary>
		/// VERI base addresses. They are settable properties, and the get... helpers read them at
		/// call time, so a change takes effect on the next request built.
		/// </summary>
		public static string VERI_CYCLO_SPHERE_URI { get; set; } = "https://veri.ridingportal.example/";
		public static string VERI_CYCLO_SPHERE_RESOURCES_URI { get; set; } = "https://api-veri.ridingportal.example/v1_rc/resources/";
		public static string VERI_CYCLO_SPHERE_DEVICES_URI { get; set; } = "https://api-veri.ridingportal.example/v2_rc/devices/";
		public static readonly string VERI_CLIENT_ID = "YOUR_VERI_CLIENT_ID";
		public static readonly string VERI_CLIENT_SECRET = "";

		/// <summary>
		/// Normal-server base addresses. The legal check, e-mail and social logins, browser login,
		/// logout, users and log upload concatenate these directly, so those calls ignore
		/// ServerForCredentialFunctions.
		/// </summary>
		public static string CYCLO_SPHERE_URI { get; set; } = "https://ridingportal.example/";
		public static string CYCLO_SPHERE_RESOURCES_URI { get; set; } = "https://api.ridingportal.example/v1/resources/";
		public static string CYCLO_SPHERE_DEVICES_URI { get; set; } = "https://api.ridingportal.example/v2/devices/";
		public static readonly string CLIENT_ID = "YOUR_CLIENT_ID";
		public static readonly string CLIENT_SECRET = "";
		/// <summary>
		/// Relative paths appended to the base addresses. Paths ending in '/' are followed by a
		/// client id, model string or token, while 'users', 'maps' and 'workouts' form the final
		/// path segment and may be followed by a query string.
		/// </summary>
		public static readonly string CYCLO_SPHERE_ACCOUNT = "account/token/";
		public static readonly string CYCLO_SPHERE_LEGAL = "legal/";
		public static readonly string CYCLO_SPHERE_PRIVACY = CYCLO_SPHERE_LEGAL + "privacy/";
		public static readonly string CYCLO_SPHERE_TERMS = CYCLO_SPHERE_LEGAL + "terms/";
		public static readonly string CYCLO_SPHERE_EULA = CYCLO_SPHERE_LEGAL + "eula/";
		public static readonly string CYCLO_SPHERE_USERS = "users";
		public static readonly string CYCLO_SPHERE_MAPS = "maps";
		public static readonly string CYCLO_SPHERE_FIRMWARE = "firmwares/";
		/// <summary>
		/// Model strings used both as the last segment of the firmware URI and as the key of the
		/// cached firmware list; ClearDataFromCredentialFunctions and GetFirmwaresAsync compare
		/// against these two values.
		/// </summary>
		public static readonly string CYCLO_SPHERE_FIRMWARE_CA600 = "ca600";
		public static readonly string CYCLO_SPHERE_FIRMWARE_PMS930 = "pm930";
		public static readonly string CYCLO_SPHERE_LOG_UPLOAD = "workouts";
		public static readonly string CYCLO_SPHERE_APPROVED_ACCOUNT = "account/authorize/";
		/// <summary>
		/// RedirectUrl is sent, URL-encoded, as redirect_uri and State as state in the authorize
		/// request that LoginByBrowser opens.
		/// </summary>
		public static readonly string RedirectUrl =  "sample-control://com.example.devicecontrol";
		public static readonly string State = "SyvoTorLogin";
		/// <summary>
		/// Built once when the class is first used, from four DependencyService lookups. The
		/// resulting string goes into the User-Agent header of every request made by CraeteRequest
		/// and of log uploads.
		/// </summary>
		private static readonly string UserAgent =
			  "ControlApp/" + DependencyService.Get<IAppVersionAndBuild>().AppVersion +
			  " (" + Define.BUNDLE_ID  +
			  "; build:" + DependencyService.Get<IAppVersionAndBuild>().BuildNumber +
			  "; " + DependencyService.Get<IAppVersionAndBuild>().OSVersion +
			  "; " + DependencyService.Get<IAppVersionAndBuild>().Model + ")";
		public static readonly string CYCLO_SPHERE_APP = "app/";

		/// <summary>
		/// Payload of the Login event. IsStart true marks the start of browser-login processing and
		/// carries no account; the end event carries the resulting Account (null on failure) and
		/// whether the device notification failed with CycleComputerWifiException.
		/// </summary>
		public class AccountArgs : EventArgs
		{
			public bool IsStart { get; set; }
			public Account Account { get; set; }
			public bool IsWifiError { get; set; }

			public AccountArgs(bool isStart, Account account, bool isWifiError)
			{
				IsStart = isStart;
				Account = account;
				IsWifiError = isWifiError;
			}
		}

        /// <summary>
        /// Records, for each cached list, the server that produced it. GetMapsAsync and
        /// GetFirmwaresAsync set a field to ServerForCredentialFunctions only after their cache
        /// write succeeds, so a failed write keeps the previous value.
        /// </summary>
        public class DataSourceClass
        {
			public SyvoTorAccessor.SOURSE_SERVER Ca600FwList;
			public SyvoTorAccessor.SOURSE_SERVER PmsFwList;
			public SyvoTorAccessor.SOURSE_SERVER MapList;

			public DataSourceClass()
            {
				Ca600FwList = SyvoTorAccessor.SOURSE_SERVER.NORMAL;
				PmsFwList = SyvoTorAccessor.SOURSE_SERVER.NORMAL;
				MapList = SyvoTorAccessor.SOURSE_SERVER.NORMAL;
			}
		}

		/// <summary>
		/// Static and shared by every accessor instance, so all instances see the same source
		/// record.
		/// </summary>
		public static DataSourceClass DataSource = new DataSourceClass();

		/// <summary>
		/// Implemented by whatever receives account changes. OnChangedAccountAsync awaits it for
		/// every account type except client credentials and turns ERROR_CODE.CONNECTION_FAILED into
		/// CycleComputerWifiException.
		/// </summary>
		public interface IChangedAccountListener
		{
			Task<ERROR_CODE> ChangedAccountAsync(AccountJson account);
		}

		/// <summary>
		/// One HttpClient per accessor, used by every request of this instance. The buffer limit
		/// set in the constructor applies to every response read through it.
		/// </summary>
		private HttpClient Client = new HttpClient();
		/// <summary>
		/// Version of the terms fetched by the last successful IsNewLegalAsync. AgreeLegal stores
		/// this value, so it stays empty until IsNewLegalAsync has succeeded on this instance.
		/// </summary>
		private string LegalVersion = string.Empty;
		/// <summary>
		/// User bearer token, used when isNeedToken is true and isCredential is false. Empty means
		/// logged out: CraeteRequest then throws AuthorizationException and UploadLogAsync returns
		/// NotLogin.
		/// </summary>
		public string AccessToken = string.Empty;
		/// <summary>
		/// Client-credential tokens, one per server. CraeteRequest picks between them by
		/// ServerForCredentialFunctions at the moment the request is built.
		/// </summary>
		public string CredentialsToken = string.Empty;
		public string VeriCredentialsToken = string.Empty;

		public SyvoTorAccessor()
		{
			// Caps a buffered response body at 500 KiB (1024 * 500 = 512,000 bytes). HttpClient
			// fails a request whose buffered body exceeds this limit.
			Client.MaxResponseContentBufferSize = 1024 * 500;
		}

		public void Dispose()
		{
		}

		/// <summary>
		/// ChangedRiderイベント
		/// </summary>
		public event EventHandler<UsersJson> ChangedRider;

		/// <summary>
		/// ログアップロード経過イベント
		/// </summary>
		public event EventHandler<LogUploadProgressEventArgs> LogUploadProgress;

		/// <summary>
		/// OAuth認証イベント
		/// </summary>
		public event EventHandler<AccountArgs> Login;

		/// <summary>
		/// ChangedAccountListner
		/// サイコン側から更新があった時に登録されたリスナーに通知する
		/// </summary>
		private IChangedAccountListener ChangedAccountListener { get;  set; }

		/// <summary>
		/// ChangedAccountListener をアクセサーに登録する
		/// </summary>
		/// <param name="listener"></param>
		public void RegisterChangedAccountListener(IChangedAccountListener listener)
		{
			// Holds a single listener; a second registration replaces the first.
			ChangedAccountListener = listener;
		}

		/// <summary>
		/// ChangedAccountListenerからリスナーを退避する
		/// </summary>
		/// <param name="listener"></param>
		public void UnregisterChangedAccountListener(IChangedAccountListener listener)
		{
			// Clears only when the given listener is the one held, so unregistering an older
			// listener cannot drop a newer registration.
			if (ChangedAccountListener == listener)
			{
				ChangedAccountListener = null;
			}
		}

		#region public Methods
		/// <summary>
		/// メンテナンス中
		/// </summary>
		public static bool IsMaintenanceNow { get; private set; } = false;

		/// <summary>
		/// Run after ServerForCredentialFunctions changes. It drops the lists cached from the
		/// previous server before asking App to access the server again, so responses from the old
		/// server do not remain in the cache.
		/// </summary>
		public void OnChangedCredentialServer()
        {
			ClearDataFromCredentialFunctions();
			App.AccessToSyvoTorServer();
		}

		/// <summary>
		/// サーバーをVeri⇄Normalに変更した際に
		/// 切り替わったサーバーで使用する上で必要がある
		/// 古いサーバーのレスポンスで、キャッシュなどが初期化されるのを防ぐ
		/// </summary>
		public void ClearDataFromCredentialFunctions()
		{
			// Clearing writes an empty firmware list for each model and deletes map.json, so
			// GetCacheMaps returns an empty Map until GetMapsAsync succeeds again.
			ClearFirmwaresList(CYCLO_SPHERE_FIRMWARE_PMS930);
			ClearFirmwaresList(CYCLO_SPHERE_FIRMWARE_CA600);
			ClearMaps();
		}

		/// <summary>
		/// 通信可能な状態か調べる
		/// </summary>
		/// <returns>ネットワーク通信</returns>
		public bool IsAvailableNetwork()
		{
			// Reports only the device's connection state from the connectivity plugin; it says
			// nothing about whether the server can be reached.
			return CrossConnectivity.Current.IsConnected;
		}

		/// <summary>
		/// Cyclo-Sphere利用規約が更新されているか確認する
		/// </summary>
		/// <returns>true:更新されているので再度利用規約受諾が必要</returns>
		public async Task<bool> IsNewLegalAsync()
		{
			// Cyclo-Sphere 利用規約受諾済みバージョンの取得
			CacheDataProvider.Table.SyvoTorLegalTable registeredLegal = DataProviderAccessor.GetCacheDataProvider().GetSyvoTorLegal();
			// Only ServerMaintenanceException is caught, to set the flag before rethrowing. Any
			// other failure propagates and leaves IsMaintenanceNow unchanged.
			try
			{
				// legal/{クライアントID} 形式のURLでバージョンを取得すると新しいバージョンが取得してこれる仕様
				var uri = new Uri(CYCLO_SPHERE_URI + CYCLO_SPHERE_LEGAL + CLIENT_ID);
				// isCheckJsonParse is true, so a maintenance page returned with a success status
				// becomes ServerMaintenanceException instead of a JSON parse error.
				LegalJson json = await GetAsync<LegalJson>(uri, false, false, true);
				// Getting here means the server answered with parsable JSON, so any earlier
				// maintenance flag is cleared.
				IsMaintenanceNow = false;
				// Kept on the instance so that a later AgreeLegal call records exactly the version
				// checked here. A missing stored row, or a stored version that differs from this
				// one (e.g. "2" stored, "3" fetched), returns true.
				LegalVersion = json.version;

				// 利用規約受諾済み？
				if (null == registeredLegal || !LegalVersion.Equals(registeredLegal.LegalVersion))
				{
					// 利用規約の受諾無し or バージョンが違う
					return true;
				}
			}
			catch (ServerMaintenanceException)
			{
				IsMaintenanceNow = true;
				throw;
			}
			// Reached only when the stored version equals the fetched one.
			return false;
		}
		
		/// <summary>
		/// Cyclo-Sphere利用規約の受諾を記録する
		/// </summary>
		/// <returns>true:成功</returns>
		public bool AgreeLegal()
		{
			var legal = DataProviderAccessor.GetCacheDataProvider().GetSyvoTorLegal();
			// Updates the existing row when present, otherwise creates one. In both cases the
			// stored version is the one from the last IsNewLegalAsync on this instance.
			if (null == legal)
			{
				legal = new CacheDataProvider.Table.SyvoTorLegalTable();
			}
			legal.LegalVersion = LegalVersion;

			return DataProviderAccessor.GetCacheDataProvider().RegisterSyvoTorLegal(legal);

		}

		/// <summary>
		/// Cyclo-Sphere利用規約を受諾しているか確認する
		/// </summary>
		/// <returns>true:受諾済み</returns>
		public bool IsAgreeLegal()
		{
			var legal = DataProviderAccessor.GetCacheDataProvider().GetSyvoTorLegal();
			if (null == legal)
			{
				return false;
			}

			// A row whose version is empty counts as not agreed.
			if (legal.LegalVersion.Length <= 0)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// OAuth認証 WebBrowser
		/// </summary>
		public void LoginByBrowser()
		{
			// Each value is URL-encoded on its own. For example, the space in "token id_token"
			// becomes '+', giving response_type=token+id_token.
			var url = HttpUtility.UrlEncode(RedirectUrl);
			var responseType = HttpUtility.UrlEncode("token id_token");
			var scope = HttpUtility.UrlEncode("openid resources devices services");
			INativeNavigateService nativeService = DependencyService.Get<INativeNavigateService>();
            // Authorize URL with response_type token and id_token. The code reads the returned
            // tokens from the fragment of the redirect URI in ReceivedLoginResultFromBrowserAsync.
            string callbackUrl = CYCLO_SPHERE_URI + CYCLO_SPHERE_APPROVED_ACCOUNT + CLIENT_ID
                + "?redirect_uri=" + url
                + "&response_type=" + responseType
                + "&scope=" + scope
                + "&nonce=controlapp" + "&state=" + State;
			// Opens the URL in the external browser through the platform navigation service. The
			// result arrives later as a URI passed to ReceivedLoginResultFromBrowserAsync.
			nativeService.ShowWebPageWithExternalBrowzer(callbackUrl);
		}

		/// <summary>
		/// OAuth認証 Browserから戻ってきたURLを解析する
		/// </summary>
		/// <param name="uri">BrowserからのURL</param>
		public async Task<Account> ReceivedLoginResultFromBrowserAsync(Uri uri)
		{
			// The handler is read once, so the start and end notifications go to the same
			// subscribers even if subscriptions change during the awaits.
			var handler = Login;
			handler?.Invoke(this, new AccountArgs(true, null, false));
			//　認証後GETしてくるクエリーは angular の 404 エラー画面で次に行く先が書いているだけのムダな情報だった
			var parsed = QueryString.FormDecode(uri.Query);

			// Tokens are read from the URI fragment. For example,
			// "#access_token=a&id_token=b&expires_in=3600" gives three entries. A fragment missing
			// either token leads to a null result and an end event with no account.
			var accountInfo = QueryString.FormDecode(uri.Fragment);
			Account ret = null;

			bool isWifiError = false;
			ManualResetEventSlim wait = new ManualResetEventSlim(false, 1);
			if (accountInfo.ContainsKey("access_token") && accountInfo.ContainsKey("id_token"))
			{
				var accountJson = new AccountJson();
				// A fixed user id, so every browser login updates the same cached account row.
				accountJson.userId = "cyclo-sphere";
				accountJson.access_token = accountInfo["access_token"];
				accountJson.id_token = accountInfo["id_token"];
				// expires_in defaults to "0" when the fragment omits it.
				accountJson.expires_in = int.Parse(accountInfo.ContainsKey("expires_in") ? accountInfo["expires_in"] : "0");

				// Set before the cache update so that the GetUsersAsync call inside
				// OnChangedAccountAsync can authorize with the new token.
				AccessToken = accountJson.access_token;
				try
				{
					if (await OnChangedAccountAsync(accountJson, CacheDataProvider.ACCOUNT_TYPE.CYCLO_SPHERE))
					{
						ret = new Account(accountJson);
					}
				}
				catch (CycleComputerWifiException)
				{
					// A failed device notification still counts as a login: the account is
					// returned, and the end event carries IsWifiError true.
					ret = new Account(accountJson);
					isWifiError = true;
				}
				finally
				{
					wait.Set();
				}

			}
			else
			{
				wait.Set();
			}
			wait.Wait(TimeSpan.FromSeconds(10));
			// The end event carries the account (or null) so subscribers can leave their waiting
			// state.
			handler?.Invoke(this, new AccountArgs(false, ret, isWifiError));
			return ret;
		}

		/// <summary>
		/// OAuth認証
		/// </summary>
		/// <param name="user">ログインID</param>
		/// <param name="pass">パスワード</param>
		public async Task<Account> LoginAsync(String user, String pass)
		{
			// 現在のアカウントの取得
			Account oldSyvoTorAccount = GetAccount(false);
			// Logs out the current account unless it is the same e-mail user, so a social or
			// browser account is always logged out first. LogoutAsync removes the cached row of
			// that account.
			if (null != oldSyvoTorAccount)
			{
				if (oldSyvoTorAccount.AccountType != CacheDataProvider.ACCOUNT_TYPE.MAIL_ADDRESS || 
					!oldSyvoTorAccount.userId.Equals(user))
				{
					// 別アカウントでアクセス中なのでログアウトさせる
					await LogoutAsync(oldSyvoTorAccount);
				}
			}

			// The password grant goes to the token endpoint of the normal server.
			var uri = new Uri(CYCLO_SPHERE_URI + CYCLO_SPHERE_ACCOUNT + CLIENT_ID);
			var json = new OAuthJson();
			json.grant_type = "password";
			json.api = "syvotor";
			// JsonConvert.ToString quotes and escapes the values, so an address or password
			// containing '"' or '\' still produces valid JSON.
			string signInAccoutInfo = "{\"email\":" + JsonConvert.ToString(user) + ",\"password\":" + JsonConvert.ToString(pass) + "}";

            // signInAccoutInfoを\r\nのような制御コード正しく完全なBase64文字列に変換する
            signInAccoutInfo = ConvertToBase64(signInAccoutInfo);

			// Header part
			string signInHeaderInfo = "{\"alg\":\"none\"}";
			//Header part
			signInHeaderInfo = ConvertToBase64(signInHeaderInfo);
			// JSON Web Token を作成する
			string jsonWebtoken = signInHeaderInfo + "." + signInAccoutInfo + ".";
			// The id_token is an unsigned JWT made of the header {"alg":"none"}, the credential
			// payload and an empty signature, hence the trailing '.'. Both parts are standard
			// Base64 with the padding removed by ConvertToBase64.
			json.id_token = jsonWebtoken;

			// isNeedToken is false, so the token endpoint is called without an Authorization
			// header.
			AccountJson res = await PostAsync<AccountJson, OAuthJson>(uri, json, false);

			// Body status 0 marks success. A non-zero status or a null body returns null without
			// touching the cache or AccessToken.
			if (null != res && res.status == 0)
			{
				AccessToken = res.access_token;
				// The e-mail becomes the user id, which is the key OnChangedAccountAsync uses to
				// find the cached row and the key the next LoginAsync compares against.
				res.userId = user;
				res.userPass = pass;

				if (await OnChangedAccountAsync(res, CacheDataProvider.ACCOUNT_TYPE.MAIL_ADDRESS))
				{
					// アカウントの取得に成功した場合に一通り更新
					return new Account(res);
				}
				else
				{
					// Database更新に失敗
					return null;
				}
			}

			return null;
		}

		/// <summary>
		/// 文字列をBase64へ変換する
		/// </summary>
		/// <returns>変換後の文字列</returns>
		/// <param name="source"> 変換前の文字列 </param>
		private string ConvertToBase64(string source)
        {
			// Removes trailing '=' padding one character at a time. For example, {"alg":"none"} is
			// 14 bytes and encodes to 20 characters ending in one '=', which is trimmed to 19. An
			// empty input returns an empty string.
			string base64Str = Convert.ToBase64String(Encoding.UTF8.GetBytes(source));

			while(base64Str.Length != 0)
            {
				if (base64Str[base64Str.Length - 1].Equals('='))
				{
					// 文字列の末尾が'='なら文字列から削除する
					base64Str = base64Str.Remove(base64Str.Length - 1);
				}
				else
				{
					break;
				}
			}

			return base64Str;
		}

		/// <summary>
		/// APIを実行する為の認証
		/// </summary>
		public async Task<Account> LoginAsync()
		{
			// The client-credential login targets whichever server ServerForCredentialFunctions
			// selects, using that server's client id and secret.
			var uri = new Uri(getSyvoTorUri(ServerForCredentialFunctions) + CYCLO_SPHERE_ACCOUNT  + getClientId(ServerForCredentialFunctions));
			var json = new OAuthJson();
			json.grant_type = "client_credentials";
			json.api = "syvotor";
			json.client_secret = getClientSecret(ServerForCredentialFunctions);
			AccountJson res = await PostAsync<AccountJson, OAuthJson>(uri, json, false, false);
			// For VERI the token is only kept in VeriCredentialsToken and the method returns
			// before any cache write. This matches GetAccount, which returns null for VERI
			// credentials.
			if (ServerForCredentialFunctions == SOURSE_SERVER.VERI)
			{
				VeriCredentialsToken = res.access_token;
				return new Account(res);

			} 
			// The normal-server token is stored before the status check.
			CredentialsToken = res.access_token;

			if (null != res && res.status == 0)
			{
				// A fixed user id, so every credential login updates the same cached row.
				// OnChangedAccountAsync skips both the listener and the profile fetch for this
				// account type.
				res.userId = "client_credentials";
				res.userPass = "";

				if (await OnChangedAccountAsync(res, CacheDataProvider.ACCOUNT_TYPE.CLIENT_CREDENTIALS))
				{
					// アカウントの取得に成功した場合に一通り更新
					return new Account(res);
				}
				else
				{
					// Database更新に失敗
					return null;
				}
			}

			return null;
		}

		public static string getSyvoTorUri(SOURSE_SERVER server)
		{
			// Any value other than VERI maps to the normal server; the four helpers below follow
			// the same rule.
			if (server == SOURSE_SERVER.VERI)
			{
				return VERI_CYCLO_SPHERE_URI;
			}
			else
			{
				//正式サーバーは固定
				return CYCLO_SPHERE_URI;
			}
		}
		public static string getSyvoTorResourcesUri(SOURSE_SERVER server)
		{
			if (server == SOURSE_SERVER.VERI)
			{
				return VERI_CYCLO_SPHERE_RESOURCES_URI;
			}
			else
			{
				//正式サーバーは固定
				return CYCLO_SPHERE_RESOURCES_URI;
			}
		}
		public static string getSyvoTorDevicesUri(SOURSE_SERVER server)
		{
			if (server == SOURSE_SERVER.VERI)
			{
				return VERI_CYCLO_SPHERE_DEVICES_URI;
			}
			else
			{
				//正式サーバーは固定
				return CYCLO_SPHERE_DEVICES_URI;
			}
		}

		public static string getClientId(SOURSE_SERVER server)
		{
			if (server == SOURSE_SERVER.VERI)
			{
				return VERI_CLIENT_ID;
			}
			else
			{
				//正式サーバーは固定
				return CLIENT_ID;
			}
		}

		public static string getClientSecret(SOURSE_SERVER server)
		{
			if (server == SOURSE_SERVER.VERI)
			{
				return VERI_CLIENT_SECRET;
			}
			else
			{
				//正式サーバーは固定
				return CLIENT_SECRET;
			}
		}

		/// <summary>
		/// Facebookを利用した認証
		/// </summary>
		/// <param name="accessToken">Facebookから取得したaccessToken</param>
		/// <returns></returns>
		public async Task<Account> LoginFacebookAsync(string accessToken)
		{
			// 現在のアカウントの取得
			Account oldSyvoTorAccount = GetAccount(false);
			if (null != oldSyvoTorAccount)
			{
				// 別アカウントでアクセス中なのでログアウトさせる
				await LogoutAsync(oldSyvoTorAccount);
			}

			var uri = new Uri(CYCLO_SPHERE_URI + CYCLO_SPHERE_ACCOUNT + CLIENT_ID);
			var json = new OAuthJson();
			json.grant_type = "password";
			json.api = "facebook";
			string appID = "";
			// The Facebook app id is chosen by runtime platform; only iOS and Android are matched.
			switch (Device.RuntimePlatform)
			{
				case Device.iOS:
                    appID = global::DeviceApp.View.OAuthAccountSignIn.Constants.iOSFacebookAppID;
					break;
				case Device.Android:
                    appID = global::DeviceApp.View.OAuthAccountSignIn.Constants.AndroidFacebookAppID;
					break;
			}

			// The payload is built by string concatenation and then encoded into a JWT in the same
			// way as in the e-mail login.
			string signInAccoutInfo = "{\"token\":\"" + accessToken + "\",\"app_id\":" + appID + "}";

			// signInAccoutInfoを\r\nのような制御コード正しく完全なBase64文字列に変換する
			signInAccoutInfo = ConvertToBase64(signInAccoutInfo);

			// Header part
			string signInHeaderInfo = "{\"alg\":\"none\"}";
			//Header part
			signInHeaderInfo = ConvertToBase64(signInHeaderInfo);
			// JSON Web Token を作成する
			string jsonWebtoken = signInHeaderInfo + "." + signInAccoutInfo + ".";

			json.id_token = jsonWebtoken;

			// Social logins send no Authorization header and always use the normal server.
			AccountJson res = await PostAsync<AccountJson, OAuthJson>(uri, json, false, false);

			if (null != res && res.status == 0)
			{
				AccessToken = res.access_token;
				// A fixed user id, so all Facebook logins share one cached row. id_token keeps the
				// Facebook access token that was passed in, not a server value.
				res.userId = "facebook";
				res.id_token = accessToken;

				if (await OnChangedAccountAsync(res, CacheDataProvider.ACCOUNT_TYPE.FACEBOOK))
				{
					// アカウントの取得に成功した場合に一通り更新
					return new Account(res);
				}
				else
				{
					// Database更新に失敗
					return null;
				}
			}

			return null;
		}

		/// <summary>
		/// Googleを利用した認証
		/// </summary>
		/// <param name="idToken">Googleから取得したid_Token</param>
		/// <param name="refreshToken">Googleから取得したrefresh_Token</param>
		/// <returns></returns>
		public async Task<Account> LoginGoogleAsync(String idToken, String refreshToken)
		{
			// 現在のアカウントの取得
			Account oldSyvoTorAccount = GetAccount(false);
			if (null != oldSyvoTorAccount)
			{
				// 別アカウントでアクセス中なのでログアウトさせる
				await LogoutAsync(oldSyvoTorAccount);
			}

			var uri = new Uri(CYCLO_SPHERE_URI + CYCLO_SPHERE_ACCOUNT + CLIENT_ID);
			var json = new OAuthJson();
			json.grant_type = "password";
			json.api = "google";

			// The Google id token is sent as it is, not wrapped in a JWT.
			json.id_token = idToken;

			AccountJson res = await PostAsync<AccountJson, OAuthJson>(uri, json, false, false);

			if (null != res && res.status == 0)
			{
				AccessToken = res.access_token;
				// A fixed user id, and the Google id token is kept as id_token in the cached row.
				res.userId = "google";
				res.id_token = idToken;

				if (await OnChangedAccountAsync(res, CacheDataProvider.ACCOUNT_TYPE.GOOGLE))
				{
					// アカウントの取得に成功した場合に一通り更新
					return new Account(res);
				}
				else
				{
					// Database更新に失敗
					return null;
				}
			}

			return null;
		}

		/// <summary>
		/// ログアウト
		/// </summary>
		/// <returns></returns>
		public bool Logout(Account account)
		{
			// ログイン中？
			CacheDataProvider.Table.SyvoTorAccountTable syvotorAccount = DataProviderAccessor.GetCacheDataProvider().GetSyvoTorAccount(false);
			// Deletes only when the cached user account matches account.userId. A mismatch or a
			// missing row returns false and leaves AccessToken unchanged.
			if (null != syvotorAccount && syvotorAccount.UserID.Equals(account.userId))
			{
				// ログアウト
				if (!DataProviderAccessor.GetCacheDataProvider().DeleteSyvoTorAccount(syvotorAccount))
				{
					return false;
				}
				// Clearing the token makes later calls that need a user token throw
				// AuthorizationException.
				AccessToken = string.Empty;
			}
			else
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// ログアウト/アカウント削除
		/// アプリログアウト時にはサーバーから
		/// アカウント削除では利用しない（204が返ってこない）
		/// </summary>
		/// <returns></returns>
		public async Task<bool> LogoutAsync(Account account)
		{
			// Cyclo-Sphereのlogoutを行う
			try
			{
				// The token to revoke is the last path segment. DeleteAsync sends no body and no
				// Authorization header.
				var uri = new Uri(CYCLO_SPHERE_URI + CYCLO_SPHERE_ACCOUNT + CLIENT_ID + "/" + account.access_token);
				AccountJson res = await DeleteAsync<AccountJson>(uri, null);
				Logger.I(string.Format("Logout from Cyclo-Sphere : [{0}]", res.status));

			}
			catch (Exception)
			{
			}

			// Server-side failures (network, HTTP or parse errors) are swallowed above, so this
			// local logout always runs and decides the return value.
			return Logout(account);
		}

		/// <summary>
		/// 現在のアカウント情報を取得する
		/// </summary>
		/// <returns></returns>
		public Account GetAccount(bool isCredential = false)
		{
			// VERI credential accounts are never written to the cache, so this returns null and
			// leaves CredentialsToken untouched.
			if (isCredential && ServerForCredentialFunctions == SOURSE_SERVER.VERI)
			{
				//Veri用証明書は保存しない
				return null;
			}
			//Database取得
			var table = DataProviderAccessor.GetCacheDataProvider().GetSyvoTorAccount(isCredential);
			if (null == table)
			{
                return null;
			}
            else
            {
				// アカウント情報生成
				var account = new Account()
				{
					userId = table.UserID,
					access_token = table.AccessToken,
					userPass = table.UserPassword,
					id_token = table.IdToken,
					AccountType = table.AccountType,
					nickName = table.NickName
				};

				// Loading an account also loads its token into the matching field, so requests
				// made after this call use the stored token.
				if (isCredential)
				{
					CredentialsToken = table.AccessToken;
					return account;
				}

				AccessToken = table.AccessToken;
				return account;
			}
		}

		/// <summary>
		/// account情報を更新する
		/// </summary>
		public void UpdateAccount(Account account)
		{
			// Matches by user id and updates only an existing row; an unknown account is ignored
			// without an error.
			var list = DataProviderAccessor.GetCacheDataProvider().GetSyvoTorAccounts();
			CacheDataProvider.Table.SyvoTorAccountTable table = null;
			foreach(var item in list)
            {
				if(item.UserID.Equals(account.userId))
                {
					table = item;
					break;
                }
            }

			if(null == table)
            {
				// 見つからない場合、情報が更新されない
				return;
            }

			table.AccessToken = account.access_token;
			table.UserPassword = account.userPass;
			table.IdToken = account.id_token;
			table.AccountType = account.AccountType;
			table.NickName = account.nickName;

			DataProviderAccessor.GetCacheDataProvider().RegisterSyvoTorAccount(table);
		}

		/// <summary>
		/// 使用者情報を取得する
		/// </summary>
		/// <returns>使用者情報</returns>
		public async Task<Users> GetUsersAsync(bool isSyncToCycleComputer = false)
		{
			var uri = new UriBuilder(CYCLO_SPHERE_RESOURCES_URI + CYCLO_SPHERE_USERS);
			var query = HttpUtility.ParseQueryString(string.Empty);

			int i = 0;
			foreach (var param in new List<string>() {
				"weight",
				"ftp",
				"nickname",
				"birthday",
				"gender",
				"language_code",
				"date_format",
				"time_format",
				"measurement_unit",
				"shared_status",
				"icon"
			})
			{
				// Each requested field becomes an indexed parameter, e.g. parameters[0]=weight up
				// to parameters[10]=icon, and the collection URL-encodes the keys and values when
				// it is turned into a string.
				query["parameters[" + i++ + "]"] = param;
			}

			uri.Query = query.ToString();

			// Needs the user token; when it is empty, CraeteRequest throws AuthorizationException
			// before any request is sent.
			var res = await GetAsync<UsersJson>(uri.Uri, true);
			if (null != res)
			{
				// Missing fields are filled from newly constructed table instances, not from rows
				// read from the database, so the later steps have a weight, FTP, birthday, unit
				// and date format to work with.
				if (null == res.weight)
				{
					var riderTable = new CacheDataProvider.Table.CycleComputerRiderTable();
					res.weight = new UsersJson.Weight();
					res.weight.value = riderTable.Weight;
					res.weight.timestamp = riderTable.WeightLastUpdateDate;
				}
				if (null == res.weight.timestamp)
				{
					var riderTable = new CacheDataProvider.Table.CycleComputerRiderTable();
					res.weight.timestamp = riderTable.WeightLastUpdateDate;
				}
				if (null == res.ftp)
				{
					var riderTable = new CacheDataProvider.Table.CycleComputerRiderTable();
					res.ftp = new UsersJson.Ftp();
					res.ftp.value = riderTable.FTP;
					res.ftp.timestamp = riderTable.FTPLastUpdateDate;
				}
				if (null == res.ftp.timestamp)
				{
					var riderTable = new CacheDataProvider.Table.CycleComputerRiderTable();
					res.ftp.timestamp = riderTable.FTPLastUpdateDate;
				}
				if (null == res.birthday)
				{
					var riderTable = new CacheDataProvider.Table.CycleComputerRiderTable();
					// The fallback birthday is formatted as yyyy-MM-dd, the same pattern that
					// OnChangedRider parses.
					DateTime birthday = new DateTime( riderTable.BirthdayYear, riderTable.BirthdayMonth, riderTable.BirthdayDay );
					res.birthday = birthday.ToString( "yyyy-MM-dd" );
				}
				if (null == res.measurement_unit)
				{
					var systemTable = new CacheDataProvider.Table.System1Table();
					res.measurement_unit = Users.ConvertToCycleSphereUnitType( systemTable.UnitType );
				}
				if (null == res.date_format)
				{
					var systemTable = new CacheDataProvider.Table.System3Table();
					res.date_format = Users.ConvertToCycleSphereDateType( systemTable.DateType );
				}

				// Stores the profile locally and raises ChangedRider only when
				// isSyncToCycleComputer is true.
				OnChangedRider(res, isSyncToCycleComputer);
				return new Users(res);
			}
			return null;
		}

		/// <summary>
		/// 使用者情報を変更する
		/// </summary>
		/// <returns>結果</returns>
		public async Task<Users> PutUsers(Users users, bool isSyncToCycleComputer = false)
		{
			try
			{
				// A null editable JSON means nothing changed, so the given object is returned
				// without any request.
				var usersJson = users.GetEditableJson();

				if (null != usersJson)
				{
					var uri = new Uri(CYCLO_SPHERE_RESOURCES_URI + CYCLO_SPHERE_USERS);
					var res = await PutAsync<UsersJson, UsersJson>(uri, usersJson, true);
					if (null != res)
					{
						// A status of 0 stores the returned profile. Any other outcome falls
						// through to refetch the profile with GetUsersAsync(false), which stores
						// it but does not raise ChangedRider.
						if (res.status == 0)
						{
							OnChangedRider(res, isSyncToCycleComputer);
							return new Users(res);
						}
					}
				}
				else
				{
					// 更新無しなので何もしない
					return users;
				}

			}
			catch (Exception e)
			{
				// Logs, then rethrows, so request and authorization errors reach the caller
				// unchanged.
				Logger.LogException(e);
				throw;
			}

			return await GetUsersAsync(false);
		}

		/// <summary>
		/// 地図リストを取得する
		/// </summary>
		/// <returns>地図リスト</returns>
		public async Task<Map> GetMapsAsync()
		{
			// An empty Map is returned on a null response or when the cache file cannot be
			// written.
			Map ret = new Map();
			var uri = new UriBuilder(getSyvoTorDevicesUri(ServerForCredentialFunctions) + CYCLO_SPHERE_MAPS);
			var query = HttpUtility.ParseQueryString(string.Empty);
			query["quality"] = "standard";
			uri.Query = query.ToString();

			// Uses the client-credential token of the selected server.
			var res = await GetAsync<List<MapJson>>(uri.Uri, true, true);
			if (null != res)
			{
				//JSONオブジェクトの取得に成功
				//キャッシュデータを破棄するタイミングを考慮して
				//キャッシュファイルはダウンロードが成功した時に書き換える

				//キャッシュファイルパスに書き込み
				string mapJson = Newtonsoft.Json.JsonConvert.SerializeObject(res, Formatting.Indented);
				string file = System.IO.Path.Combine(DeviceAppPath.GetMapDirectory(), "map.json");
				try
				{
					// The cache file is replaced only after a successful download, and
					// DataSource.MapList changes only after the write succeeds.
					System.IO.File.WriteAllText(file, mapJson);
					DataSource.MapList = ServerForCredentialFunctions;
				}
				catch (Exception e)
				{
					Logger.LogException(e);
					return ret;
				}


				return ConvertMapObject(res, ret);
			}
			return ret;
		}

		/// <summary>
		/// マップ情報のキャッシュを消す
		/// </summary>
		public void ClearMaps()
		{
			//キャッシュファイルを削除
			string file = System.IO.Path.Combine(DeviceAppPath.GetMapDirectory(), "map.json");
			try
			{
				// A missing file is not an error; delete failures are logged and swallowed.
				if (File.Exists(file))
				{
					File.Delete(file);
				}
			}
			catch (Exception e)
			{
				Logger.LogException(e);
			}
		}

		/// <summary>
		/// Map情報のJsonをDataModleに変換する
		/// </summary>
		/// <param name="json"></param>
		/// <param name="ret"></param>
		/// <returns></returns>
		private Map ConvertMapObject(List<MapJson> json, Map ret)
		{
			// Groups the flat entries by continent_code. The first entry of a continent creates it
			// with that entry's name, and later entries reuse it. For example, (EU, de), (AS, jp),
			// (EU, fr) give EU with de and fr, and AS with jp, in first-seen order.
			foreach (MapJson mapJson in json)
			{
				Continent continent = null; ;
				foreach (var item in ret.Continents)
				{
					if (item.Code.Equals(mapJson.continent_code))
					{
						continent = item;
						break;
					}
				}
				if (null == continent)
				{
					continent = new Continent();
					continent.Code = mapJson.continent_code;
					continent.Name = mapJson.continent_name;
					ret.Continents.Add(continent);
				}

				var region = new CacheDataProvider.Map.Region();
				region.ContinentCode = continent.Code;
				region.Code = mapJson.region_code;
				region.Name = mapJson.region_name;
				region.Description = mapJson.description;
				region.Version = mapJson.map_version;

				try
				{
					// A bad release_date is logged and leaves the region's ReleaseDate at its
					// default; the region is still added.
					region.ReleaseDate = Utility.ConvertUnixMilliTimeToDateTime(mapJson.release_date);
				}
				catch (Exception e)
				{
					Logger.LogException(e);
				}

				region.Quality = mapJson.quality;
				region.FileSize = mapJson.file_size;
				continent.Regions.Add(region);
			}

			return ret;
		}

		/// <summary>
		/// マップ情報のキャッシュを返す
		/// </summary>
		/// <returns>地図リスト</returns>
		public Map GetCacheMaps()
		{
			Map ret = new Map();
			string file = System.IO.Path.Combine(DeviceAppPath.GetMapDirectory(), "map.json");
			// Reads only the local file. Parse or read failures are logged and give an empty Map,
			// as does a missing file.
			if (File.Exists(file))
			{
				try
				{
					var json = File.ReadAllText(file);
					var settings = new JsonSerializerSettings();
					// Same null handling as SendAsync, so null fields in the file are skipped
					// instead of overwriting defaults.
					settings.NullValueHandling = NullValueHandling.Ignore;
					List<MapJson> res = Newtonsoft.Json.JsonConvert.DeserializeObject<List<MapJson>>(json, settings);
					if (null != res)
					{
						ret = ConvertMapObject(res, ret);
					}
				}
				catch (Exception e)
				{
					Logger.LogException(e);
				}
			}
			return ret;
		}

		/// <summary>
		/// ファームウェアリストを取得する
		/// </summary>
		/// <returns>ファームウェアリスト</returns>
		public async Task<List<FirmwareInfo>> GetFirmwaresAsync(string modelString)
		{
			var uri = new Uri(getSyvoTorDevicesUri(ServerForCredentialFunctions) + CYCLO_SPHERE_FIRMWARE + modelString);

			// Uses the client-credential token. A failed request throws out of GetAsync, so the
			// cached list stays as it was.
			var list = await GetAsync<List<FirmwareJson>>(uri, true, true);

			List<FirmwareInfo> ret = new List<FirmwareInfo>();
			List<CacheDataProvider.Table.FirmwareTable> firmwareList = new List<CacheDataProvider.Table.FirmwareTable>();

			foreach (var item in list)
			{
				ret.Add(new FirmwareInfo(item));

				var firmwareItem = new CacheDataProvider.Table.FirmwareTable();
				firmwareItem.description = item.description;
				firmwareItem.file_size = item.file_size;
				firmwareItem.firmware_version = item.firmware_version;
				firmwareItem.model_number = item.model_number;
				firmwareItem.release_date = item.release_date;
				firmwareItem.status = item.status;

				firmwareList.Add(firmwareItem);
			}

			// The cached list for the model is replaced in one call. Only the two known models
			// update DataSource; any other model string is cached but not tracked.
			if(DataProviderAccessor.GetCacheDataProvider().UpdateFirmwares(modelString, firmwareList))
			{
				//ファームのキャッシュ更新成功
				if (modelString.Equals(CYCLO_SPHERE_FIRMWARE_PMS930))
				{
					DataSource.PmsFwList = ServerForCredentialFunctions;
				
				}
				else if (modelString.Equals(CYCLO_SPHERE_FIRMWARE_CA600))
				{
					DataSource.Ca600FwList = ServerForCredentialFunctions;
				}
			}

			return ret;
		}

		/// <summary>
		/// ファームウェアリストのキャッシュを削除する
		/// </summary>
		/// <returns></returns>
		public void ClearFirmwaresList(string modelString)
		{
			// Writing an empty list is how a model's cached firmware list is cleared.
			var list = new List<CacheDataProvider.Table.FirmwareTable>();
			DataProviderAccessor.GetCacheDataProvider().UpdateFirmwares(modelString, list);
		}

		/// <summary>
		/// ファームウェアのダウンロードを行う
		/// </summary>
		/// <returns></returns>
		public async Task<bool> DownloadFirmwareAsync(string modelString, string version)
		{
			var uri = new Uri(getSyvoTorDevicesUri(ServerForCredentialFunctions) + CYCLO_SPHERE_FIRMWARE + modelString + "/" + version);
			// Opens the zip body as a stream; failures throw before any file or directory is
			// touched.
			var fileStream = await DownloadAsync( uri, true, true );

			var firmDir = Path.Combine(DeviceAppPath.GetFirmwareDirectory(), modelString);
			// When the directory cannot be created, the method returns false and nothing is
			// written.
			if( DeviceAppPath.SafeCreateDirectory( firmDir ) == false )
			{
				// エラー.ディレクトリ作成失敗
				return false;
			}

			// Saved as <version>.zip in a folder for each model. FileMode.Create overwrites an
			// existing file with the same name.
			var firmFile = Path.Combine(firmDir, version + ".zip");
			using ( var fileToSave = new FileStream( firmFile, FileMode.Create, FileAccess.Write ) )
			{
				int readsize = 0;
				byte[] buffer = new byte[1024];

				// Copies in 1 KiB chunks until Read returns 0 at the end of the stream.
				while ( ( readsize = fileStream.Read( buffer, 0, buffer.Length ) ) > 0 )
				{
					fileToSave.Write( buffer, 0, readsize );
				}
			}

			// Every file in the model folder whose path differs from firmFile is then deleted.
			foreach (var item in Directory.GetFiles(firmDir))
			{
				if (!item.Equals(firmFile))
				{
					//現在ダウンロード中のファームファイルもしくはダウンロードを試みたファームファイル以外は削除する
					File.Delete(Path.Combine(firmDir, item));
				}

			}

			return true;
		}

        #region GET

		/// <summary>
		/// API呼び出し
		/// </summary>
		/// <typeparam name="T">返却型</typeparam>
		/// <param name="uri">リソース</param>
		/// <param name="isNeedToken">APIアクセスに認証の必要有無</param>
        private async Task<T> GetAsync<T>(Uri uri, bool isNeedToken, bool isCredential = false, bool isCheckJsonParse = false)
		{
			// Logs and rethrows every failure, including NetworkUnavailableException and
			// AuthorizationException.
			try
			{
				HttpRequestMessage request = CraeteRequest(HttpMethod.Get, uri, null, isNeedToken, isCredential);
				return await SendAsync<T>(request, isCheckJsonParse);
			}
			catch (Exception e)
			{
				Logger.LogException(e);
				throw;
			}
		}
        #endregion

        #region POST
		/// <summary>
		/// API呼び出し
		/// </summary>
		/// <returns>結果</returns>
		/// <typeparam name="T">返却型</typeparam>
		/// <typeparam name="U">送信型</typeparam>
		/// <param name="uri">リソース</param>
		/// <param name="json">送信するJson</param>
		/// <param name="isNeedToken">APIアクセスに認証の必要有無</param>
		private async Task<T> PostAsync<T,U>(Uri uri, U json, bool isNeedToken, bool isCredential = false)
		{
			try
			{
				// Serializes the body before the request is built, so a serialization error is
				// also logged and rethrown here.
				HttpContent content = CreateContent(json);
				HttpRequestMessage request = CraeteRequest(HttpMethod.Post, uri, content, isNeedToken, isCredential);
				return await SendAsync<T>(request);
			}
			catch (Exception e)
			{
				Logger.LogException(e);
				throw;
			}
		}
        #endregion

        #region PUT
		/// <summary>
		/// API呼び出し
		/// </summary>
		/// <returns>結果</returns>
		/// <typeparam name="T">返却型</typeparam>
		/// <typeparam name="U">送信型</typeparam>
		/// <param name="uri">リソース</param>
		/// <param name="json">送信するJson</param>
		/// <param name="isNeedToken">APIアクセスに認証の必要有無</param>
		private async Task<T> PutAsync<T, U>(Uri uri, U json, bool isNeedToken, bool isCredential = false)
		{
			try
			{
				var content = CreateContent(json);
				// PUT sends Content-Type application/json with the charset parameter removed,
				// while POST keeps the charset=utf-8 that StringContent adds.
				content.Headers.ContentType.CharSet = null;
				HttpRequestMessage request = CraeteRequest(HttpMethod.Put, uri, content, isNeedToken, isCredential);
				return await SendAsync<T>(request);
			}
			catch (Exception e)
			{
				Logger.LogException(e);
				throw;
			}
		}
        #endregion

        #region DELETE
		/// <summary>
		/// API呼び出し
		/// </summary>
		/// <returns>結果</returns>
		/// <typeparam name="T">返却型</typeparam>
		/// <param name="uri">リソース</param>
		/// <param name="content">送信コンテンツ</param>
		private async Task<T> DeleteAsync<T>(Uri uri, HttpContent content)
		{
			try
			{
				// DELETE never sends a token; isNeedToken is fixed to false.
				HttpRequestMessage request = CraeteRequest(HttpMethod.Delete, uri, content, false, false);
				return await SendAsync<T>(request);
			}
			catch (Exception e)
			{
				Logger.LogException(e);
				throw;
			}
		}
        #endregion

		/// <summary>
		/// Unlike SendAsync, it has no 30-second cancellation and returns the body stream unread,
		/// leaving the caller to consume it.
		/// </summary>
		private async Task<System.IO.Stream> DownloadAsync( Uri uri, bool isNeedToken, bool isCredential = false )
		{
			// ネットワーク通信
			if ( IsAvailableNetwork() == false )
			{
				throw new NetworkUnavailableException();
			}

			// contentがないのでPostAsync呼んでリクエストのみ使う方法は使わない
			HttpRequestMessage request = CraeteRequest( HttpMethod.Get, uri, null, isNeedToken, isCredential );
			// Asks for a zip body; error responses are still parsed as JSON below.
			request.Headers.Accept.Add( new MediaTypeWithQualityHeaderValue( "application/zip" ) );

			//ログ表示
			Logger.I( request.Method + " " + request.RequestUri.Host );
			HttpResponseMessage response = await Client.SendAsync( request );

			//ログ表示
			Logger.I( "HttpStatusCode=" + response.StatusCode );
			if ( response.IsSuccessStatusCode == true )
			{
				return await response.Content.ReadAsStreamAsync();
			}

			// 以下は失敗処理
			var settings = new JsonSerializerSettings();
			settings.NullValueHandling = NullValueHandling.Ignore;
			// An empty body, or one that is not the error JSON, carries no status or message.
			ResponseErrorJson errResJson;
			try
			{
				errResJson = Newtonsoft.Json.JsonConvert.DeserializeObject<ResponseErrorJson>( await response.Content.ReadAsStringAsync(), settings ) ?? new ResponseErrorJson();
			}
			catch ( JsonException )
			{
				errResJson = new ResponseErrorJson();
			}
			// Body status 101 and 405 are treated like bad-request or unauthorized responses and
			// raised as HttpRequestException; every other failure becomes
			// SyvoTorServiceException.
			if ( errResJson.status == 101 || errResJson.status == 405 )
			{
				// サーバーから正しい値をもらえなかった
				// (BadRequest 400 or Unauthorized 401)
				throw new HttpRequestException( errResJson.message );
			}
			// サーバーから何かエラーもらってきた
			throw new SyvoTorServiceException( errResJson.status.GetValueOrDefault(), errResJson.message );
		}

		/// <summary>
		/// API呼び出し
		/// </summary>
		/// <returns>結果</returns>
		/// <typeparam name="T">返却型</typeparam>
		/// <param name="request">リクエスト</param>
		/// <param name="isCheckJsonParse">Json解析失敗時にメンテナンス中か確認するか</param>
		private async Task<T> SendAsync<T>(HttpRequestMessage request, bool isCheckJsonParse = false)
		{
			// ネットワーク通信
			if (!IsAvailableNetwork())
			{
				// Checked before each send, so an offline device fails at once with
				// NetworkUnavailableException.
				throw new NetworkUnavailableException();
			}

			//ログ表示
			Logger.I(request.Method + " " + request.RequestUri.Host);

			// The token cancels after 30,000 ms. With the default completion option,
			// HttpClient.SendAsync also buffers the body within that time, and cancellation
			// surfaces as an exception from the await.
			using (var token = new CancellationTokenSource(30 * 1000))
			{
				HttpResponseMessage response = await Client.SendAsync(request, token.Token);

				//ログ表示
				Logger.I("HttpStatusCode=" + response.StatusCode);
				// The body is read as a string on both success and failure, so error JSON is
				// available to the mapping below.
				var content = await response.Content.ReadAsStringAsync();
				Logger.I("Response length=" + content.Length);

				var settings = new JsonSerializerSettings();
				settings.NullValueHandling = NullValueHandling.Ignore;

				if (response.IsSuccessStatusCode)
				{
					//Syvotorサーバーから正常応答
					if (isCheckJsonParse)
					{
						try
						{
							return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(content, settings);
						}
						catch (JsonReaderException)
						{
							//リクエストに対して返ってきた内容をDeserializeできなかった＝＞メンテ中へのリダイレクトで返ってきているかも
							//メンテ中の情報はキーワードで判定　maintenance
							if (content.ToLower().Contains("maintenance"))
							{
								throw new ServerMaintenanceException();
							}
							else
							{
								throw;
							}
						}
					}
					// Without the check, a parse failure propagates as JsonReaderException; an
					// empty body deserializes to null.
					return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(content, settings);
				}
				else
				{
					//Syvotorサーバーから非正常応答
					// An empty body, or one that is not the error JSON (a proxy's error page),
					// carries no status or message; the status code alone then decides.
					ResponseErrorJson errResJson;
					try
					{
						errResJson = Newtonsoft.Json.JsonConvert.DeserializeObject<ResponseErrorJson>(content, settings) ?? new ResponseErrorJson();
					}
					catch (JsonException)
					{
						errResJson = new ResponseErrorJson();
					}
					Logger.I(errResJson.ToString());
					// Maps failures: 401 to AuthorizationException; 404, 400 and 415 to
					// HttpRequestException with the body message; 503 with body status 130 to
					// ServerMaintenanceException; everything else to SyvoTorServiceException with
					// the body status, or 0 when the body has none.
					switch (response.StatusCode)
					{
						case HttpStatusCode.Unauthorized:
							throw new AuthorizationException();
						case HttpStatusCode.NotFound:
						case HttpStatusCode.BadRequest:
						case HttpStatusCode.UnsupportedMediaType:
							//正しい値をもらえなかった
							throw new HttpRequestException(errResJson.message);

						case HttpStatusCode.ServiceUnavailable:
							//サーバーメンテナンス中
							if (errResJson.status == ServerMaintenance)
							{
								throw new ServerMaintenanceException();

							}
							else
							{
								throw new SyvoTorServiceException(errResJson.status.GetValueOrDefault(), errResJson.message);
							}
						default:
							//サーバーから何かエラーもらってきた
							throw new SyvoTorServiceException(errResJson.status.GetValueOrDefault(), errResJson.message);

					}
				}
			}
		}

		/// <summary>
		/// HttpRequestMessage生成
		/// </summary>
		/// <returns>生成されたHttpRequestMessageオブジェクト</returns>
		/// <param name="method">メソッド</param>
		/// <param name="uri">リソース</param>
		/// <param name="content">送信コンテンツ</param>
		/// <param name="isNeedToken">APIアクセスに認証の必要有無</param>
		/// <param name="isCredential">公開情報にアクセスするための認証か</param>
		private HttpRequestMessage CraeteRequest(HttpMethod method, Uri uri, HttpContent content, bool isNeedToken, bool isCredential)
		{
			// Throws before any network I/O when a needed token is empty, so callers get
			// AuthorizationException even while offline.
			var request = new HttpRequestMessage();
			request.Method = method;
			if (null != content)
			{
				request.Content = content;
			}

			request.Headers.Add ("User-Agent", UserAgent);
			request.RequestUri = uri;
			if (isNeedToken)
			{
				if (!isCredential)
				{
					//ユーザーの認証
					if (AccessToken.Length == 0)
					{
						//AccessTokenがなければエラー
						throw new AuthorizationException("no AccessToken");
					}
					// The user token is read when the request is built, so a later login does not
					// affect requests already created.
					request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", AccessToken);
				}
				else
				{
					//アプリケーションレベルの認証
					string Token;

					// The credential token is chosen by the server selected at build time.
					// Switching servers without logging in again leaves the other field empty,
					// which throws below.
					if (ServerForCredentialFunctions == SOURSE_SERVER.VERI)
					{
						Token = VeriCredentialsToken;
					}
					else
					{
						Token = CredentialsToken;
					}

					if (Token.Length == 0)
					{
						//CredentialsTokenがなければエラー
						throw new AuthorizationException("no CredentialsToken");
					}
					request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", Token);
				}
			}

			return request;
		}

		/// <summary>
		/// Json→HttpContent生成
		/// </summary>
		/// <returns>生成されたHttpContentオブジェクト</returns>
		/// <param name="json">送信するJson</param>
		private HttpContent CreateContent<T>(T json)
		{
			var settings = new JsonSerializerSettings();
			settings.NullValueHandling = NullValueHandling.Ignore;
			// Null properties are omitted, so an object with only some fields set sends only those
			// fields.
			string jsonString = Newtonsoft.Json.JsonConvert.SerializeObject(json, Formatting.None, settings);

			Logger.I("ReqeustJson length=" + jsonString.Length);
			return new StringContent(jsonString, Encoding.UTF8, "application/json");
		}
        #endregion

        #region privateMethods
		/// <summary>
		/// 使用者情報が更新された時の処理
		/// </summary>
		/// <param name="users">使用者情報</param>
        public void OnChangedRider(UsersJson users, bool isSyncToCycleComputer)
        {
			// Writes the profile into the rider row and the nickname into the user account row,
			// creating empty rows when either is missing.
			var accessor = DataProviderAccessor.GetCacheDataProvider();
			var rider = accessor.GetSyvoTorRider();
			var account = accessor.GetSyvoTorAccount(false);

			if (null == rider)
			{
				rider = new CacheDataProvider.Table.SyvoTorRiderTable();
			}
			if (null == account)
			{
				account = new CacheDataProvider.Table.SyvoTorAccountTable();
			}
			//受け取ったデータをDatabaseに格納する
			users.birthday = users.birthday ?? new DateTime().ToString("yyyy-MM-dd");
			rider.Birthday = DateTime.ParseExact(users.birthday, "yyyy-MM-dd", null);
			rider.Gender = users.gender.Value;
			// A missing weight or FTP keeps the stored value, but a missing timestamp is replaced
			// by the current UTC time in Unix milliseconds.
			rider.Weight = (null != users.weight) ? users.weight.value : rider.Weight;
			rider.WeightUpdateDateTime = (null != users.weight && null != users.weight.timestamp) ? users.weight.timestamp.Value : Utility.ConvertDateTimeToUnixMilliTime(DateTime.UtcNow);
			rider.FTP = (null != users.ftp) ? users.ftp.value : rider.FTP;
			rider.FTPUpdateDateTime = (null != users.ftp && null != users.ftp.timestamp) ? users.ftp.timestamp.Value : Utility.ConvertDateTimeToUnixMilliTime(DateTime.UtcNow);
			account.NickName = users.nickname ?? account.NickName;
			// Both writes must succeed. Because of &&, the account row is not written when the
			// rider write fails, and no event is raised.
			if (accessor.RegisterSyvoTorRider(rider) && accessor.RegisterSyvoTorAccount(account))
			{
				//データベースに登録に成功
				//コピーを作る
				if (isSyncToCycleComputer)
				{
					//サイコンに同期する場合のみイベントを発行する
					var syncSettings = new JsonSerializerSettings();
					syncSettings.NullValueHandling = NullValueHandling.Ignore;
					// The event gets a copy made by a JSON round trip, so subscribers cannot
					// change the object that GetUsersAsync or PutUsers returns.
					var json = Newtonsoft.Json.JsonConvert.SerializeObject(users);
					var copiedUsers = Newtonsoft.Json.JsonConvert.DeserializeObject<UsersJson>(json, syncSettings);
					ChangedRider?.Invoke(this, copiedUsers);
				}
			}
			else
			{
				Logger.I("SyvoTorRiderTable cannot insert/update");
			}
		}

		/// <summary>
		/// CycoSphereサーバーからのアカウント情報が変更された時の処理
		/// </summary>
		/// <returns>The server account async.</returns>
		/// <param name="account">アカウント情報</param>
		/// <param name="type">アカウントの種類</param>
		public async Task<bool> OnChangedAccountAsync(AccountJson account, CacheDataProvider.ACCOUNT_TYPE type)
		{
			// Finds the cached row by user id. A new id creates a new row, so each distinct userId
			// (an e-mail address, or the fixed ids of social, browser and credential logins) gets
			// its own row.
			var list = DataProviderAccessor.GetCacheDataProvider().GetSyvoTorAccounts();
			CacheDataProvider.Table.SyvoTorAccountTable cacheAccount = null;
			foreach(var item in list)
			{
				if(item.UserID.Equals(account.userId))
				{
					cacheAccount = item;
					break;
				}
			}
			if(null == cacheAccount)			
			{
				cacheAccount = new CacheDataProvider.Table.SyvoTorAccountTable();
			}

			// Overwrites the token, type and credentials; the nickname is kept until the profile
			// fetch below replaces it.
			cacheAccount.AccessToken = account.access_token;
			cacheAccount.AccountType = type;
			cacheAccount.UserID = account.userId;
			cacheAccount.UserPassword = account.userPass;
			cacheAccount.IdToken = account.id_token;

			if(DataProviderAccessor.GetCacheDataProvider().RegisterSyvoTorAccount(cacheAccount))
			{
				//SyvoTorユーザー情報をデータベースに登録した
				//サイコンとの情報の連携イベント
				if( ChangedAccountListener != null && type != ACCOUNT_TYPE.CLIENT_CREDENTIALS)
				{
					//SyvoTorアカウントの通知
					ERROR_CODE code = await ChangedAccountListener.ChangedAccountAsync(account);
					if (ERROR_CODE.NO_ERROR == code)
					{
                        if (WizardManage.IsWizardRunning)
						{
							//ウィザード中である
							WizardManage.CompleteSyvoTorLoginSetting = true;

						}
					}
					else if (ERROR_CODE.CONNECTION_FAILED == code)
                    {
						// サイコンの接続失敗
						throw new CycleComputerWifiException();
                    }
				}
			}

			// The profile fetch passes true, so ChangedRider fires when the profile is stored. Any
			// failure is swallowed and the cached nickname stays as it was.
			if(type != ACCOUNT_TYPE.CLIENT_CREDENTIALS)
            {
				try
				{
					//ユーザー情報を取りに行く
					var users = await GetUsersAsync(true);
					if (null != users)
					{
						cacheAccount.NickName = users.Nickname;

						DataProviderAccessor.GetCacheDataProvider().RegisterSyvoTorAccount(cacheAccount);
					}
				}
				catch (Exception)
				{
				}

			}

			// Returns true even when RegisterSyvoTorAccount fails, so callers treat every
			// completed run as success.
			return true;
		}
		#endregion

		#region publicMethods(for syvotor accessor upload log)
		/// <summary>
		/// ログをアップロードする
		/// </summary>
		/// <param name="log">アップするログ</param>
		/// <returns>結果</returns>
		public async Task<ResultLogJson> UploadLogAsync(CycleComputerLog log)
		{
			// Config更新の抑止設定を確認する
			var deviceAppConfigAccessor = App.GetDeviceAppConfigAccessor();
			// Returns status codes instead of throwing: NetworkUnavailable when the config blocks
			// downloads or the device is offline, NotLogin when there is no user token.
			if ( !deviceAppConfigAccessor.CanDownload() ||
				!IsAvailableNetwork() ) 
			{
				//通信できない
				return new ResultLogJson() { NetworkStatus = NetworkUnavailable };
			}
			if (AccessToken.Length == 0)
			{
				//ログアウト中
				return new ResultLogJson() { NetworkStatus = NotLogin };
			}

			var uri = new UriBuilder(CYCLO_SPHERE_URI + CYCLO_SPHERE_LOG_UPLOAD);
			var query = HttpUtility.ParseQueryString(string.Empty);
			// The user token is sent in the query string; this request does not go through
			// CraeteRequest.
			query["access_token"] = AccessToken;
			uri.Query = query.ToString();

			try
			{
				// WebClient is used here; its UploadProgressChanged event drives the progress
				// reporting below.
				using (WebClient LogClient = new WebClient())
				{
					// Highest percentage reported so far, shared by the callbacks and guarded by
					// the lock on LogClient.
					int percentage = 0;
					LogClient.UploadProgressChanged += (sender, e) =>
					{
						lock (LogClient)
						{
							//ログ転送率が1%増えた時
							int per = (int)Math.Round((double)e.BytesSent / log.LogFileSize * 100);

							if (per > percentage)
							{
								percentage = per;

								Logger.D(string.Format("Uploading to Cyclo-Sphere...[{0}%]", per));
								LogUploadProgress?.Invoke(this, new LogUploadProgressEventArgs(log, per));

							}
						}
					};
					LogClient.Headers.Add(HttpRequestHeader.UserAgent, UserAgent);
					Logger.I("Start Upload to Cyclo-Sphere : " + log.Filename);
					// Sends the file at log.FullPath with WebClient's file upload (a multipart
					// POST) and waits for the response body as bytes.
					var responsebyte = await LogClient.UploadFileTaskAsync(uri.Uri, log.FullPath);
					var res = LogClient.Encoding.GetString(responsebyte);

					Logger.D("Response = " + res);

					// The body is decoded with the client's encoding and parsed into the result. A
					// parse failure lands in the general catch below and returns OtherError.
					return Newtonsoft.Json.JsonConvert.DeserializeObject<ResultLogJson>(res);
				}
			}
			catch (WebException e)
			{
				Logger.LogException(e);
				// Maps failures: 401 to NetworkStatus 200 with Status 102; 400, 404 and 415 to
				// that HTTP code; any other HTTP status to SyvoTorServiceError; no response at all
				// (a connection or name-resolution failure) to OtherError.
				var response = e.Response as HttpWebResponse;
				if (null != response)
				{
					// SyvoTorサーバーにアクセスできているが正常な応答はもらえなかった
					switch (response.StatusCode)
					{
						case HttpStatusCode.Unauthorized:
							//認証失敗
							return new ResultLogJson() { NetworkStatus = 200, Status = 102 };

						case HttpStatusCode.BadRequest:
						case HttpStatusCode.NotFound:
						case HttpStatusCode.UnsupportedMediaType:
							{
								//ネットワークの異常を返却
								return new ResultLogJson() { NetworkStatus = (int)response.StatusCode }; ;
							}

						default:
							{
								//上記のステータスもらえなかった場合
								//SyvoTorの応答エラー＝（ログのデータに問題がある＝SyvoTorサイドの問題）
								return new ResultLogJson() { NetworkStatus = SyvoTorServiceError }; ;
							}

					}

				}
				else
				{
					return new ResultLogJson() { NetworkStatus = OtherError };
				}
			}
			catch (Exception e)
			{
				Logger.LogException(e);
				// Any other failure, including JSON parsing and file errors, becomes OtherError.
				return new ResultLogJson() { NetworkStatus = OtherError };
			}
		}

		/// <summary>
		/// Open Cyclo-SphereWeb Page
		/// </summary>
		public void OpenSyvoTorAppPage()
		{
			// Opens the app page of the normal server through Xamarin.Forms Device.OpenUri.
			Device.OpenUri(new Uri(CYCLO_SPHERE_URI + CYCLO_SPHERE_APP));
		}
        #endregion

	}
}
