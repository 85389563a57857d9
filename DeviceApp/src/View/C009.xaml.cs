/*
 * Shows and changes the link state of three outside services (Strava, TrainingPeaks and
 * RideWithGPS) and their data features. Stored accounts and a shared CooporationServiceConfig come
 * from the service provider accessor, and a non-empty access token is what marks a service as
 * linked. RefreshToggles rebuilds every switch from those records before the Toggled handlers are
 * attached in OnAppearing, and OnDisappearing detaches them again. Strava and TrainingPeaks link
 * through Xamarin.Auth OAuth and unlink by posting to a deauthorize URL, while RideWithGPS links
 * on a separate login page and unlinks locally. Feature switches write the config, copy it to
 * every registered cycle computer and restart the matching download manager.
 */
using CacheDataProvider;
using DeviceApp.Common;
using DeviceApp.Model;
using DeviceApp.Model.CycleComputer;
using DeviceApp.Model.CycleComputer.Config;
using DeviceApp.Model.CycleComputer.Config.Device;
using DeviceApp.Model.RideWithGps;
using DeviceApp.Model.ServiceProvider;
using DeviceApp.Model.Strava;
using DeviceApp.Model.TrainingPeaks;
using DeviceApp.Resource;
using DeviceApp.View;
using DeviceApp.View.Controls;
using DeviceApp.View.Popup;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Auth;
using Xamarin.Auth.Presenters;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static DeviceApp.Model.ServiceProvider.ServiceProviderAccessor;

namespace DeviceApp.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class C009 : CycleComputerWizardPage
    {
        /// <summary>
        /// Used as the redirect URI of the Strava authenticator; TrainingPeaks uses the next
        /// constant instead.
        /// </summary>
        private const String StravaRedirect = "galtavel-control://localhost";
        private const String TrainigPeaksRedirect = "galtavel-control://jp.dorlaren.valronor.devicecontrol";

        /// <summary>
        /// Static, so it is fetched once when the class is first used and shared by every instance
        /// of the page.
        /// </summary>
        private static readonly ServiceProviderAccessor serviceProviderAccessor = App.GetServiceProviderAccessor();

        /// <summary>
        /// Reloaded by RefreshToggles, which the constructor calls, and then changed and
        /// re-registered by the switch handlers. All of them work on this one object, so they
        /// always write back the latest values.
        /// </summary>
        private CooporationServiceConfig? Config;
        /// <summary>
        /// The three tokens cache the stored access tokens. An empty string means "not linked", and
        /// the off-handlers use this to decide whether turning a service off needs a confirmation
        /// and an unlink.
        /// </summary>
        private String? StravaAccessToken = "";
        private String? TrainingPeaksAccessToken = "";
        private String? RideWithGPSAccessToken = "";
        /// <summary>
        /// Shared by the Strava and TrainingPeaks sign-ins. It holds whichever refresh token
        /// arrived last and is only used to build the account that gets saved.
        /// </summary>
        private String? RefreshToken = "";
        /// <summary>
        /// One static client, used only by PostAsync, shared across all instances.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient();
        private readonly Boolean IsiOS;
        /// <summary>
        /// Set only while an unlink is running. Switching the feature off from code during that
        /// time then skips the "are you sure" dialog in the switch handler.
        /// </summary>
        private Boolean IsDeauthTrainingPeaksNow = false;
        private Boolean IsDeauthRideWithGPSNow = false;

        /// <summary>
        /// Set when the user cancels the dialog for turning a feature off. The handler flips the
        /// switch back on, which raises Toggled once more, and this flag makes that second event
        /// return at once instead of applying anything.
        /// </summary>
        private Boolean IsCancelToggledTrainingPeaksCourse = false;
        private Boolean IsCancelToggledRideWithGPSCourse = false;


        public C009(Boolean isWizard) : base()
        {
            InitializeComponent();
            // Chooses between the iOS and Android client credentials and decides whether the
            // Chrome hint is shown.
            IsiOS = Device.RuntimePlatform == Device.iOS;

            this.TrainingPeaksCaption.Value = AppResources.C009TrainingPeaksGuide + AppResources.C009TrainingPeaksGuide2;
            this.StravaCaption.Value = AppResources.C009StravaGuide + Environment.NewLine + AppResources.C009StravaGuide2;

            // In wizard mode this step counts as complete and the back button is hidden. The next
            // button pops to the root, and a Close item pops this page with a callback that sends
            // the finish notice and ends the wizard.
            if (isWizard)
            {
                WizardManage.CompleteOutsideServiceSetting = true;
                nextButtonLayout.IsVisible = true;
                nextButton.IsVisible = true;
                nextButton.Clicked += async (s, e) =>
                {
                    await Navigation.PopToRootAsync();
                };
                NavigationPage.SetHasBackButton(this, false);
                // Priority 1 and Insert at index 0 put the Close item first among the toolbar
                // items.
                var toolbarItem = new ToolbarItem() { Text = AppResources.Close, Priority = 1 };
                toolbarItem.Clicked += async (s, e) =>
                {
                    await this.Navigation.SafePopAsync(typeof(C009), async () =>
                    {
                        await WizardManage.SendFinishInitializedAsync();
                        WizardManage.EndWizard();
                    });
                };
                this.ToolbarItems.Insert(0, toolbarItem);
            }
            else
            {
                nextButtonLayout.IsVisible = false;
                nextButton.IsVisible = false;
            }

            stravaAuth.Tapped += Tapped_StravaAuth;
            // Sets the Strava state early from the stored account; RefreshStravaToggles below sets
            // the same controls again.
            CooporationServiceAccount? account = serviceProviderAccessor.GetAccount(SERVICE_KIND.STRAVA);
            if (account != null && !String.IsNullOrEmpty(account.AccessToken))
            {
                this.StravaAccessToken = account.AccessToken;
                this.stravaSettings.IsVisible = true;
                this.strava.IsToggled = true;
            }
            else
            {
                this.stravaSettings.IsVisible = false;
                this.strava.IsToggled = false;
            }

            this.rideAuth.Tapped += Tapped_RideWithGPSAuth;
            this.trainingPeaksAuth.Tapped += Tapped_TrainingPeaksAuth;

            // Runs before any Toggled handler is attached, so the IsToggled changes made here
            // don't start unlinks or downloads.
            RefreshToggles();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Re-reads accounts and config on every appearance, which is how a link made on the
            // pushed RideWithGPS login page shows up. The refresh comes before the handlers are
            // attached so its own switch changes run no handlers. The handlers are removed again
            // in OnDisappearing, which keeps them from being attached twice.
            this.RefreshToggles();

            this.strava.Toggled += Strava_Toggled;
            this.stravaLiveSegmentSwitch.Toggled += StravaLiveSegmentSwitch_Toggled;
            // The Boolean overloads are called directly with each switch's current state. Each
            // appearance therefore cancels the managers of features that are off and starts
            // DownloadAndTransmit again. The TrainingPeaks and RideWithGPS calls also rewrite the
            // config and every cycle computer's copy.
            this.StravaLiveSegmentSwitch_Toggled(this.stravaLiveSegmentSwitch.IsToggled, false);
            this.stravaRouteSwitch.Toggled += StravaRouteSwitch_Toggled;
            this.StravaRouteSwitch_Toggled(this.stravaRouteSwitch.IsToggled);

            this.trainingPeaks.Toggled += TrainingPeaks_Toggled;
            this.trainingPeaksMenuSwitch.Toggled += TrainingPeaksMenuSwitch_Toggled;
            this.TrainingPeaksMenuSwitch_Toggled(this.trainingPeaksMenuSwitch.IsToggled);

            this.rideGps.Toggled += RideGps_Toggled;
            this.rideWithGpsGetCourseSwitch.Toggled += RideWithGpsGetCourseSwitch_Toggled;
            this.RideWithGpsGetCourseSwitch_Toggled(this.rideWithGpsGetCourseSwitch.IsToggled);

            // The returned task is not awaited, so OnAppearing returns while the payment check is
            // still running.
            this.UpdateStravaPaymentType();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            this.trainingPeaks.Toggled -= TrainingPeaks_Toggled;
            this.strava.Toggled -= Strava_Toggled;
            this.rideGps.Toggled -= RideGps_Toggled;

            this.trainingPeaksMenuSwitch.Toggled -= TrainingPeaksMenuSwitch_Toggled;
            this.stravaLiveSegmentSwitch.Toggled -= StravaLiveSegmentSwitch_Toggled;
            this.stravaRouteSwitch.Toggled -= StravaRouteSwitch_Toggled;
            this.rideWithGpsGetCourseSwitch.Toggled -= RideWithGpsGetCourseSwitch_Toggled;
        }

        private void RefreshToggles()
        {
            this.Config = serviceProviderAccessor.GetConfig();

            RefreshTrainingPeaksToggles();
            RefreshStravaToggles();
            RefreshRideWithGPSToggles();
        }

        /// <summary>
        /// When an account is linked, the link icon is dimmed to about 30% opacity and the tap is
        /// disabled so the user can't sign in again. A stored PaidType of "FREE" adds the
        /// free-member note to the label.
        /// </summary>
        private void UpdateStravaAuthStateText()
        {
            CooporationServiceAccount? stravaAccount = serviceProviderAccessor.GetAccount(SERVICE_KIND.STRAVA);
            String StateText;
            if (stravaAccount != null && !String.IsNullOrEmpty(stravaAccount.AccessToken))
            {
                StateText = AppResources.C003Auth;
                this.LinkIconId.Opacity = 0.30196078431372547;
                this.stravaAuth.IsEnabled = false;

                if (stravaAccount.PaidType != null && stravaAccount.PaidType.Equals("FREE"))
                {
                    StateText += "(" + AppResources.C009StravaFreeMemberPop + ")";
                }
            }
            else
            {
                StateText = AppResources.C003Unauth;
                this.LinkIconId.Opacity = 1;
                this.stravaAuth.IsEnabled = true;
            }
            this.stravaAuthState.Text = StateText;
        }

        /// <summary>
        /// When linked, the menu switch follows the stored Config.TrainingMenu. When not linked,
        /// TrainingMenu is forced to false and saved, so an "on" value can't outlive the link.
        /// </summary>
        private void RefreshTrainingPeaksToggles()
        {
            CooporationServiceAccount? tPeakAccount = serviceProviderAccessor.GetAccount(SERVICE_KIND.TRAINING_PEAKS);
            if (tPeakAccount != null && !String.IsNullOrEmpty(tPeakAccount.AccessToken))
            {
                this.trainingPeaksAuth.Value = AppResources.C003Auth;
                this.trainingPeaksAuth.IsDisableTapped = true;

                this.TrainingPeaksAccessToken = tPeakAccount.AccessToken;
                
                this.trainingPeaks.IsToggled = true;
                
                this.trainingPeaksSettings.IsVisible = true;
                this.trainingPeaksMenuSwitch.IsToggled = Config.TrainingMenu;
                this.trainingPeaksMenuSwitch.IsVisible = this.trainingPeaksMenuBorder.IsVisible = true;
            }
            else
            {
                this.trainingPeaksAuth.Value = AppResources.C003Unauth;
                this.trainingPeaksAuth.IsDisableTapped = false;

                this.trainingPeaks.IsToggled = false;

                this.trainingPeaksSettings.IsVisible = false;
                this.trainingPeaksMenuSwitch.IsToggled = false;
                this.trainingPeaksMenuSwitch.IsVisible = this.trainingPeaksMenuBorder.IsVisible = false;
                this.Config.TrainingMenu = false;
                serviceProviderAccessor.RegisterConfig(this.Config);
            }
        }

        /// <summary>
        /// Unlike the other two services, the live-segment and route switches have no stored
        /// setting: they are forced on whenever Strava is linked and off when it is not.
        /// </summary>
        private void RefreshStravaToggles()
        {
            UpdateStravaAuthStateText();

            CooporationServiceAccount? stravaAccount = serviceProviderAccessor.GetAccount(SERVICE_KIND.STRAVA);
            if (stravaAccount != null && !String.IsNullOrEmpty(stravaAccount.AccessToken))
            {
                this.StravaAccessToken = stravaAccount.AccessToken;
                this.strava.IsToggled = true;
                this.stravaSettings.IsVisible = true;

                this.stravaLiveSegmentSwitch.IsToggled = true;
                this.stravaRouteSwitch.IsToggled = true;
            }
            else
            {
                this.strava.IsToggled = false;
                this.stravaSettings.IsVisible = false;
                this.stravaLiveSegmentSwitch.IsToggled = false;
                this.stravaRouteSwitch.IsToggled = false;
            }
        }

        /// <summary>
        /// Works the same way as the TrainingPeaks refresh, but uses Config.Route and the course
        /// switch.
        /// </summary>
        private void RefreshRideWithGPSToggles()
        {
            CooporationServiceAccount? rideGpsaccount = serviceProviderAccessor.GetAccount(SERVICE_KIND.RIDE_WITH_GPS);
            if (rideGpsaccount != null && !String.IsNullOrEmpty(rideGpsaccount.AccessToken))
            {
                this.rideAuth.Value = AppResources.C003Auth;
                this.rideAuth.IsDisableTapped = true;

                this.RideWithGPSAccessToken = rideGpsaccount.AccessToken;

                this.rideGps.IsToggled = true;

                this.rideWithGPSSettings.IsVisible = true;
                this.rideWithGpsGetCourseSwitch.IsToggled = Config.Route;
                this.rideWithGpsGetCourseSwitch.IsVisible = this.RideWithGPSCourseBorder.IsVisible = true;
            }
            else
            {
                this.rideAuth.Value = AppResources.C003Unauth;
                this.rideAuth.IsDisableTapped = false;

                this.rideGps.IsToggled = false;

                this.rideWithGPSSettings.IsVisible = false;
                this.rideWithGpsGetCourseSwitch.IsToggled = false;
                this.rideWithGpsGetCourseSwitch.IsVisible = this.RideWithGPSCourseBorder.IsVisible = false;
                this.Config.Route = false;
                serviceProviderAccessor.RegisterConfig(this.Config);
            }
        }

        /// <summary>
        /// Shows the guide, plus the Chrome hint on non-iOS, and only then starts sign-in. In the
        /// Xamarin.Auth constructor the trailing null is the username callback and true selects the
        /// native-browser UI.
        /// </summary>
        private async void Tapped_StravaAuth(object sender, EventArgs e)
        {
            String message = AppResources.C009StravaGuide;
            if (!this.IsiOS) message += "\n" + AppResources.C009UseChrome;
            await DisplayAlert("", message, AppResources.OK);


            var authenticator = new OAuth2Authenticator(
                OAuthAccountSignIn.Constants.StravaClientid,
                OAuthAccountSignIn.Constants.StravaClientSecret,
                OAuthAccountSignIn.Constants.StravaScope,
                new System.Uri(OAuthAccountSignIn.Constants.StravaAuthorizeUrl),
                new System.Uri(StravaRedirect),
                new System.Uri(OAuthAccountSignIn.Constants.StravaAccessTokenUrl),
                null,
                true);
            authenticator.AllowCancel = true;
            // The prefix is removed and the major version parsed: "Android 13.0" becomes "13.0",
            // split at the dot gives 13, and cancel is turned off. On iOS the string is still
            // read, but the && check stops before int.Parse runs.
            string androidVersion = Xamarin.Forms.DependencyService.Get<IAppVersionAndBuild>().OSVersion.Replace("Android ", "");
            if (!this.IsiOS && (int.Parse(androidVersion.Split('.')[0]) >= 12 ))
            {
                authenticator.AllowCancel = false;
            }
            authenticator.Completed += OnStravaAuthCompleted;
            authenticator.Error += OnStravaAuthError;
            // Stores the authenticator in AuthenticationState, where it stays reachable after this
            // handler has returned.
            AuthenticationState.Authenticator = authenticator;

            var presenter = new OAuthLoginPresenter();
            presenter.Login(authenticator);
        }

        private async void Tapped_TrainingPeaksAuth(object? s, EventArgs e)
        {
            if (!this.IsiOS)
            {
                await DisplayAlert("", AppResources.C009UseChrome, AppResources.OK);
            }

            // TrainingPeaks uses separate client credentials for each platform, chosen by IsiOS.
            var TrainingPeaksClientid = this.IsiOS ? OAuthAccountSignIn.Constants.TrainingPeaksClientid_iOS : OAuthAccountSignIn.Constants.TrainingPeaksClientid_Android;
            var TrainingPeaksClientCecret = this.IsiOS ? OAuthAccountSignIn.Constants.TrainingPeaksClientCecret_iOS : OAuthAccountSignIn.Constants.TrainingPeaksClientCecret_Android;
            var authenticator = new OAuth2Authenticator(
                TrainingPeaksClientid,
                TrainingPeaksClientCecret,
                OAuthAccountSignIn.Constants.TrainingPeaksScope,
                new System.Uri(OAuthAccountSignIn.Constants.TrainingPeaksAuthorizeUrl),
                new System.Uri(TrainigPeaksRedirect),
                new System.Uri(OAuthAccountSignIn.Constants.TrainingPeaksAccessTokenUrl),
                null,
                true);
            authenticator.AllowCancel = true;
            string androidVersion = Xamarin.Forms.DependencyService.Get<IAppVersionAndBuild>().OSVersion.Replace("Android ", "");
            if (!this.IsiOS && (int.Parse(androidVersion.Split('.')[0]) >= 12))
            {
                authenticator.AllowCancel = false;
            }
            authenticator.Completed += OnTrainingPeaksAuthCompleted;
            authenticator.Error += OnTrainingPeaksAuthError;
            AuthenticationState.Authenticator = authenticator;

            var presenter = new OAuthLoginPresenter();
            presenter.Login(authenticator);
        }

        private async void Tapped_RideWithGPSAuth(object? s, EventArgs e)
        {
            // RideWithGPS sign-in happens on its own page. The new account is picked up by
            // RefreshToggles when this page appears again.
            await Navigation.SafePushAsync(new C009RideWithGPSLogin());
        }

        private void OnTrainingPeaksAuthCompleted(object? sender, AuthenticatorCompletedEventArgs e)
        {
            // Both handlers are removed from this authenticator first, so a later event from it
            // can't run them again.
            if (sender is OAuth2Authenticator authenticator)
            {
                authenticator.Completed -= OnTrainingPeaksAuthCompleted;
                authenticator.Error -= OnTrainingPeaksAuthError;
            }

            if (e.IsAuthenticated)
            {
                // The tokens come from the Xamarin.Auth account properties and are saved as a new
                // TrainingPeaks account.
                this.TrainingPeaksAccessToken = e.Account.Properties["access_token"];
                this.RefreshToken = e.Account.Properties["refresh_token"];

                CooporationServiceAccount? account = new CooporationServiceAccount
                {
                    AccessToken = TrainingPeaksAccessToken,
                    RefreshToken = RefreshToken,
                    ServiceKind = SERVICE_KIND.TRAINING_PEAKS
                };
                serviceProviderAccessor.SaveAccount(account);

                // Setting the switch raises its handler if one is attached. The direct call on the
                // next line applies the menu setting to the config and the devices either way.
                this.trainingPeaksMenuSwitch.IsToggled = true;
                this.TrainingPeaksMenuSwitch_Toggled(true);

                this.trainingPeaksAuth.Value = AppResources.C003Auth;

                // Reads the account that was just saved, so the page shows the linked state and
                // the menu switch follows Config.TrainingMenu, which the call above set to true.
                RefreshTrainingPeaksToggles();
            }
        }

        private void OnTrainingPeaksAuthError(object? sender, AuthenticatorErrorEventArgs e)
        {
            if (sender is OAuth2Authenticator authenticator)
            {
                authenticator.Completed -= OnTrainingPeaksAuthCompleted;
                authenticator.Error -= OnTrainingPeaksAuthError;
            }

            // A sign-in error is only logged; the switches and labels stay as they were.
            Logger.W("Authentication error: " + e.Message);
        }


        /// <summary>
        /// Turning the switch on only shows the settings, because linking starts from the auth row.
        /// Turning it off while linked asks for confirmation. Cancel, or having no network, flips
        /// the switch back on, and that extra Toggled(true) event just shows the settings.
        /// </summary>
        private async void TrainingPeaks_Toggled(object sender, ToggledEventArgs e)
        {
            this.trainingPeaks.IsToggled = e.Value;
            if (e.Value == true)
            {
                this.trainingPeaksSettings.IsVisible = true;
            }
            else
            {
                if (!String.IsNullOrEmpty(this.TrainingPeaksAccessToken))
                {
                    if (await DisplayAlert("", AppResources.C009DeauthWarning, AppResources.Release, AppResources.Cancel))
                    {
                        if (!CrossConnectivity.Current.IsConnected)
                        {
                            await DisplayAlert(String.Empty, AppResources.NetworkUnavailable, AppResources.OK);
                            this.trainingPeaks.IsToggled = true;
                            return;
                        }


                        // The flag is set before the unlink. While it is set, PostAsync can turn
                        // the menu switch off and the switch handler skips its confirmation
                        // dialog.
                        IsDeauthTrainingPeaksNow = true;
                        await TrainingPeaksDeauthAsync();

                        this.Config.TrainingMenu = false;
                        serviceProviderAccessor.RegisterConfig(this.Config);

                        // If the server answered with a status other than OK or Unauthorized, the
                        // account keeps its token, and this refresh turns the service switch back
                        // on with the menu off.
                        RefreshTrainingPeaksToggles();
                        IsDeauthTrainingPeaksNow = false;
                    }
                    else
                    {
                        this.trainingPeaks.IsToggled = true;
                    }
                }
                else
                {
                    this.trainingPeaksSettings.IsVisible = false;
                }
            }
        }

        private async void TrainingPeaksMenuSwitch_Toggled(object? sender, ToggledEventArgs e)
        {
            // Example: the user turns the menu off and presses Cancel. The flag is set and the
            // switch goes back on, which raises Toggled(true). That call lands here, clears the
            // flag and returns, so nothing is asked twice or written.
            if (IsCancelToggledTrainingPeaksCourse)
            {
                IsCancelToggledTrainingPeaksCourse = false;
                return;
            }

            this.trainingPeaksMenuSwitch.IsToggled = e.Value;
            if (e.Value == false && IsDeauthTrainingPeaksNow == false)
            {
                if (!await DisplayAlert("", AppResources.C009Warning, AppResources.OK, AppResources.Cancel))
                {
                    IsCancelToggledTrainingPeaksCourse = true;
                    this.trainingPeaksMenuSwitch.IsToggled = !e.Value;
                    return;
                }
            }

            // Without a linked token only the switch position changes; the config and the devices
            // are left as they are.
            if (!String.IsNullOrEmpty(this.TrainingPeaksAccessToken))
            {
                TrainingPeaksMenuSwitch_Toggled(e.Value);
            }
        }

        /// <summary>
        /// Writes the setting to the shared config and to every registered cycle computer, deleted
        /// ones included. When the setting is off the training manager is cancelled first.
        /// DownloadAndTransmit is called in both cases.
        /// </summary>
        private void TrainingPeaksMenuSwitch_Toggled(Boolean isOn)
        {
            Config.TrainingMenu = isOn;
            serviceProviderAccessor.RegisterConfig(Config);

            foreach (CycleComputer? cc in App.GetCycleComputerAccessor().GetRegisteredCycleComputerIncludeDeleted())
            {
                TrainingPeaksConfig config = cc.CreateTrainingPeaksConfig();
                config.Value.TrainingMenu = isOn;
                config.RegisterConfig();
            }

            if (!isOn)
            {
                TPeaksTrainingManager.Cancel();
            }
            TPeaksTrainingManager.DownloadAndTransmit();
        }

        /// <summary>
        /// After saving the new account, both Strava managers are started directly and the refresh
        /// turns the sub-switches on. The payment check is awaited, and a free account then gets a
        /// notice that live segments are not available.
        /// </summary>
        private async void OnStravaAuthCompleted(object? sender, AuthenticatorCompletedEventArgs e)
        {
            if (sender is OAuth2Authenticator authenticator)
            {
                authenticator.Completed -= OnStravaAuthCompleted;
                authenticator.Error -= OnStravaAuthError;
            }

            if (e.IsAuthenticated)
            {
                this.StravaAccessToken = e.Account.Properties["access_token"];
                this.RefreshToken = e.Account.Properties["refresh_token"];

                CooporationServiceAccount? account = new CooporationServiceAccount
                {
                    AccessToken = StravaAccessToken,
                    RefreshToken = RefreshToken,
                    ServiceKind = SERVICE_KIND.STRAVA
                };
                serviceProviderAccessor.SaveAccount(account);

                this.StravaLiveSegmentSwitch_Toggled(true, isPopup: false);
                this.StravaRouteSwitch_Toggled(true);

                RefreshStravaToggles();

                await UpdateStravaPaymentType();
                CooporationServiceAccount? account2 = App.GetServiceProviderAccessor().GetAccount(SERVICE_KIND.STRAVA);
                if (account2.PaidType != null)
                {
                    if (account2.PaidType.Equals("FREE"))
                    {
                        await DisplayAlert("", AppResources.NotAvailableStravaLiveSegment, AppResources.OK);
                    }
                }
            }
        }

        /// <summary>
        /// Returns at once when Strava is not linked. A Summit result is stored as "SUMMIT" and any
        /// other result except Error as "FREE", then the account is saved and the auth label
        /// redrawn.
        /// </summary>
        private async Task UpdateStravaPaymentType()
        {
            CooporationServiceAccount? stravaAccount = App.GetServiceProviderAccessor().GetAccount(SERVICE_KIND.STRAVA);
            if (stravaAccount == null || String.IsNullOrEmpty(stravaAccount.AccessToken))
                return;
            try
            {
                // Any failure is only logged, and the stored PaidType stays as it was.
                StravaUtility.StravaPaymentType paymentType = await StravaUtility.CheckPayment(new System.Threading.CancellationTokenSource(), false);
                if (paymentType != StravaUtility.StravaPaymentType.Error)
                {
                    stravaAccount.PaidType = paymentType == StravaUtility.StravaPaymentType.StravaPaymentTypeSummit ? "SUMMIT" : "FREE";
                    serviceProviderAccessor.SaveAccount(stravaAccount);
                    UpdateStravaAuthStateText();
                }
            }
            catch (System.Exception e)
            {
                Logger.W("payment type check failure" + e);
            }
        }

        private void OnStravaAuthError(object? sender, AuthenticatorErrorEventArgs e)
        {
            if (sender is OAuth2Authenticator authenticator)
            {
                authenticator.Completed -= OnStravaAuthCompleted;
                authenticator.Error -= OnStravaAuthError;
            }

            Logger.W("Authentication error: " + e.Message);
        }

        /// <summary>
        /// Follows the same confirm, connectivity and revert steps as the TrainingPeaks switch, but
        /// sets no deauth flag and does not refresh afterwards. The settings are hidden before the
        /// unlink, and the sub-switches are turned off after it.
        /// </summary>
        private async void Strava_Toggled(object sender, ToggledEventArgs e)
        {
            this.strava.IsToggled = e.Value;
            if (e.Value == true)
            {
                this.stravaSettings.IsVisible = true;
            }
            else
            {
                if (!String.IsNullOrEmpty(this.StravaAccessToken))
                {
                    if(await this.DisplayAlert("", AppResources.C009DeauthWarning, AppResources.Release, AppResources.Cancel))
                    {
                        if (!CrossConnectivity.Current.IsConnected)
                        {
                            await DisplayAlert(String.Empty, AppResources.NetworkUnavailable, AppResources.OK);
                            this.strava.IsToggled = true;
                            return;
                        }

                        this.stravaSettings.IsVisible = false;
                        await StravaDeauthAsync();
                        // If the switches were on, these lines raise the sub-switch handlers,
                        // which cancel their managers and call DownloadAndTransmit again.
                        this.stravaLiveSegmentSwitch.IsToggled = false;
                        this.stravaRouteSwitch.IsToggled = false;
                    }
                    else
                    {
                        this.strava.IsToggled = true;
                    }

                }
                else
                {
                    this.stravaSettings.IsVisible = false;
                }
            }
        }

        private void StravaRouteSwitch_Toggled(Object? sender,ToggledEventArgs e)
        {
            StravaRouteSwitch_Toggled(e.Value);

        }

        /// <summary>
        /// The route switch stores no setting. It only cancels the course manager when off and then
        /// calls DownloadAndTransmit.
        /// </summary>
        private void StravaRouteSwitch_Toggled(Boolean isOn)
        {
            if (!isOn)
            {
                CourseManager.Cancel();
            }
            CourseManager.DownloadAndTransmit();
        }

        private void StravaLiveSegmentSwitch_Toggled(Object? sender, ToggledEventArgs e)
        {
            StravaLiveSegmentSwitch_Toggled(e.Value);
        }

        /// <summary>
        /// Same pattern as the route switch, but for the live-segment manager.
        /// </summary>
        private void StravaLiveSegmentSwitch_Toggled(Boolean isOn, Boolean isPopup = true)
        {
            if (!isOn)
            {
                LiveSegmentManager.Cancel();
            }

            LiveSegmentManager.DownloadAndTransmit();
        }

        /// <summary>
        /// No connectivity check is needed here because RideDeauth changes only the stored account,
        /// not anything on a server. The flag around it lets the course switch be turned off
        /// without a dialog.
        /// </summary>
        private async void RideGps_Toggled(object sender, ToggledEventArgs e)
        {
            rideGps.IsToggled = e.Value;
            if (e.Value == true)
            {
                this.rideWithGPSSettings.IsVisible = true;
            }
            else
            {
                if (!String.IsNullOrEmpty(this.RideWithGPSAccessToken))
                {
                    if (await DisplayAlert("", AppResources.C009DeauthWarning, AppResources.Release, AppResources.Cancel))
                    {
                        IsDeauthRideWithGPSNow = true;
                        this.RideDeauth();
                        this.Config.Route = false;
                        serviceProviderAccessor.RegisterConfig(this.Config);

                        RefreshRideWithGPSToggles();
                        IsDeauthRideWithGPSNow = false;
                    }
                    else
                    {
                        this.rideGps.IsToggled = true;
                    }
                }
                else
                {
                    this.rideWithGPSSettings.IsVisible = false;
                }
            }
        }

        /// <summary>
        /// Uses the same cancel-flag and confirmation steps as the TrainingPeaks menu switch.
        /// Unlike that switch, it applies the setting whether or not a token is present.
        /// </summary>
        private async void RideWithGpsGetCourseSwitch_Toggled(object? sender, ToggledEventArgs e)
        {
            if (IsCancelToggledRideWithGPSCourse)
            {
                IsCancelToggledRideWithGPSCourse = false;
                return;
            }

            rideWithGpsGetCourseSwitch.IsToggled = e.Value;
            if (e.Value == false && IsDeauthRideWithGPSNow == false)
            {
                if (!await DisplayAlert("", AppResources.C009Warning, AppResources.OK, AppResources.Cancel))
                {
                    IsCancelToggledRideWithGPSCourse = true;
                    rideWithGpsGetCourseSwitch.IsToggled = !e.Value;
                    return;
                }
            }

            RideWithGpsGetCourseSwitch_Toggled(e.Value);
        }

        /// <summary>
        /// Writes Config.Route to the shared config and to every registered cycle computer, deleted
        /// ones included. It cancels the course manager when off and calls DownloadAndTransmit in
        /// both cases.
        /// </summary>
        private void RideWithGpsGetCourseSwitch_Toggled(Boolean isOn)
        {
            Config.Route = isOn;
            serviceProviderAccessor.RegisterConfig(Config);

            foreach (CycleComputer? cc in App.GetCycleComputerAccessor().GetRegisteredCycleComputerIncludeDeleted())
            {
               RideWIthGPSConfig config = cc.CreateRideWIthGPSConfig();
               config.Value.Route = isOn;
               config.RegisterConfig();
            }

            if (!isOn)
            {
                RWGpsCourseManager.Cancel();
            }
            RWGpsCourseManager.DownloadAndTransmit();
        }
    
        /// <summary>
        /// Both Strava managers are cancelled before the network call. The post runs behind the
        /// activity-indicator popup, and the label is then redrawn from whatever account was saved.
        /// </summary>
        private async Task StravaDeauthAsync()
        {
            LiveSegmentManager.Cancel();
            CourseManager.Cancel();

            await PopupUtility.ExecuteAsyncTaskWithActiveIndicatiorAsync(async () =>
            {
                await this.PostAsync(OAuthAccountSignIn.Constants.StravaDeauthorizeUrl, SERVICE_KIND.STRAVA);
            });
            UpdateStravaAuthStateText();
        }
     
        private async Task TrainingPeaksDeauthAsync()
        {
            await PopupUtility.ExecuteAsyncTaskWithActiveIndicatiorAsync(async () =>
            {
                await this.PostAsync(OAuthAccountSignIn.Constants.TrainingPeaksDeauthorizeUrl, SERVICE_KIND.TRAINING_PEAKS);
            });

            // The label is reset whatever the post returned. The caller's
            // RefreshTrainingPeaksToggles then sets it again from the stored account.
            this.trainingPeaksAuth.Value = AppResources.C003Unauth;
            this.trainingPeaksAuth.IsDisableTapped = false;
        }

        /// <summary>
        /// Refreshes the token first, then reads it back from the accessor and sends it as the form
        /// field access_token. Any kind other than Strava or TrainingPeaks is logged and returns
        /// "invalid param" without a request.
        /// </summary>
        private async Task<String?> PostAsync(String url, SERVICE_KIND kind)
        {
            if (kind != SERVICE_KIND.STRAVA && kind != SERVICE_KIND.TRAINING_PEAKS)
            {
                Logger.W("invalid kind:" + kind);
                return "invalid param";
            }

            Dictionary<String, String>? dictionary;

            if (kind == SERVICE_KIND.STRAVA)
            {
                await StravaUtility.TokenRefresh(new System.Threading.CancellationTokenSource());
                CooporationServiceAccount? account = serviceProviderAccessor.GetAccount(kind);
                this.StravaAccessToken = account.AccessToken;
                dictionary = new Dictionary<String, String> { { "access_token", StravaAccessToken } };
            }
            else
            {
                await TPeaksUtility.TokenRefresh(new System.Threading.CancellationTokenSource());
                CooporationServiceAccount? account = serviceProviderAccessor.GetAccount(kind);
                this.TrainingPeaksAccessToken = account.AccessToken;
                dictionary = new Dictionary<String, String> { { "access_token", TrainingPeaksAccessToken } };
            }

            FormUrlEncodedContent? formContent = new FormUrlEncodedContent(dictionary);

            HttpResponseMessage response = await Client.PostAsync(url, formContent);
            String content = await response.Content.ReadAsStringAsync();

            // Unauthorized is handled like OK, so a token the server already rejects is still
            // cleared here. The saved account carries only an empty access token and the kind.
            if (response.StatusCode == HttpStatusCode.OK
                || response.StatusCode == HttpStatusCode.Unauthorized)
            {
                CooporationServiceAccount? account = new CooporationServiceAccount{
                    AccessToken = String.Empty,
                    ServiceKind = kind
                };
                serviceProviderAccessor.SaveAccount(account);

                if (kind == SERVICE_KIND.STRAVA)
                {
                    this.StravaAccessToken = "";

                    // Stops the features through the Boolean overloads and then turns the switches
                    // off. While the handlers are attached, those switch changes run them once
                    // more.
                    this.StravaLiveSegmentSwitch_Toggled(false, isPopup: true);
                    this.stravaLiveSegmentSwitch.IsToggled = false;

                    this.StravaRouteSwitch_Toggled(false);
                    this.stravaRouteSwitch.IsToggled = false;
                }
                else
                {
                    this.TrainingPeaksAccessToken = "";

                    // Turning the menu switch off here raises its handler. With the deauth flag
                    // set and the token now empty, the handler neither asks nor applies anything.
                    TrainingPeaksMenuSwitch_Toggled(false);
                    this.trainingPeaksMenuSwitch.IsToggled = false;
                    this.Config.TrainingMenu = false;
                    serviceProviderAccessor.RegisterConfig(this.Config);
                }
            }

            // The response body is returned, but the callers shown await the call without using
            // it.
            return content;
        }

        /// <summary>
        /// Unlinks RideWithGPS only in local storage: the access token is cleared and the account
        /// saved again.
        /// </summary>
        private void RideDeauth()
        {
            CooporationServiceAccount? account = serviceProviderAccessor.GetAccount(SERVICE_KIND.RIDE_WITH_GPS);
            if (account != null) //RideWithGPSの場合isAuthenticated=Trueが取れないのでaccount取れてる場合は初期化して0で保存
            {
                account.AccessToken = null;
            }

            //完全に削除の場合、auth_keyが取れないと再度login出来ない為、ボタンは初期化する
            this.rideAuth.Value = AppResources.C003Unauth;

            this.RideWithGPSAccessToken = "";
            account.ServiceKind = SERVICE_KIND.RIDE_WITH_GPS;
            serviceProviderAccessor.SaveAccount(account);

            // This raises the course switch handler, which skips its dialog because
            // IsDeauthRideWithGPSNow is set. The direct call after it applies Route = false to the
            // config and the devices.
            this.rideWithGpsGetCourseSwitch.IsToggled = false;
            this.RideWithGpsGetCourseSwitch_Toggled(false);
        }

        private async void next_Clicked(object? sender, EventArgs e)
        {
            // The flag is set before the modal pop, and FakeCallG003OnAppearing runs only after
            // the pop has finished.
            WizardManage.BackToG003 = true;
            await this.Navigation.SafePopModalAsync(typeof(C009));
            WizardManage.FakeCallG003OnAppearing();
        }


    }
}
