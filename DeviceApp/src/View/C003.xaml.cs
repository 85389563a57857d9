/*
 * Shows and edits one cycle computer's log-upload setting and the account login state, both in the
 * setup wizard and as a standalone settings page. The constructor takes the target device from the
 * application properties and loads the upload switch from its log configuration. Each appearing
 * refreshes the UI through Handle_LoginResult with null arguments, which runs StateToUi on the
 * main thread to work out IsAuth and update the next button and the account row. In the wizard, a
 * one-second timer watches the wizard login flag. Outside the wizard, the account row follows the
 * device connection state through a subscribed event, and turning the switch writes the config and
 * starts or stops the un-uploaded-log notifications.
 */
using DeviceApp.Model;
using DeviceApp.Model.CycleComputer;
using DeviceApp.Model.CycleComputer.Config.Log;
using DeviceApp.Model.SyvoTor;
using DeviceApp.Resource;
using DeviceApp.View.Controls;
using DeviceApp.View.MenuItems;
using System;
using System.Collections.Generic;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class C003 : CycleComputerWizardPage
    {
        /// <summary>
        /// Set only at the end of StateToUi, so LogUploadSwitch_Toggled ignores every toggle raised
        /// before the first UI refresh, including the constructor's own assignment.
        /// </summary>
        private bool isInitialized = false;
        private bool IsAuth = false;
        private readonly CycleComputer CyCom;
        private readonly LogDownUploader Config;
        /// <summary>
        /// Keeps the activity indicator pushed when a login starts, so that the finish event can
        /// remove that same page.
        /// </summary>
        private Rg.Plugins.Popup.Pages.PopupPage Popup = null;
        /// <summary>
        /// StateToUi runs on every appearing and on each login result, and this flag keeps the
        /// account row's Tapped handler from being attached more than once.
        /// </summary>
        private bool IsRegAuthEvent = false;
        /// <summary>
        /// Takes the same property value as CyCom; this is the reference used for the connection
        /// status and for subscribing to connection-state events.
        /// </summary>
        private CycleComputer Cycom;

        public C003(bool isModal = false)
        {
            InitializeComponent();
            // This lookup leaves Cycom null when the key is absent; Cycom is what the
            // connection-status code reads.
            Cycom = Xamarin.Forms.Application.Current.Properties.TryGetValue(PropertiesKey.ConfigurationTargetCycleComputer, out var target) ? target as CycleComputer : null;

            var properties = Xamarin.Forms.Application.Current.Properties;
            if (properties.ContainsKey(PropertiesKey.ConfigurationTargetCycleComputer))
            {
                CyCom = properties[PropertiesKey.ConfigurationTargetCycleComputer] as CycleComputer;
                Config = CyCom.LogDownUploader;
                // Assigning IsToggled here can raise Toggled, and the handler drops that event
                // because isInitialized is still false.
                logUploadSwitch.IsToggled = Config.Value.ByDeviceApp;
            }

            if (isModal)
            {
                var close_item = new Xamarin.Forms.ToolbarItem() { Text = AppResources.Close, Priority = 1 };
                close_item.Clicked += new EventHandler(async (s, e) => { await NavigationU.SafePopModalAsync(Navigation, typeof(C003), true); });
                ToolbarItems.Insert(0, close_item);
            }
        }

        /// <summary>
        /// Maps the localized section titles to the controls inside scrollView, so a jump to a
        /// title scrolls to that control.
        /// </summary>
        protected override void RegisteredJumpToDefinition()       // override
        {
            Definitions.JumpToDictionary = new Dictionary<string, Xamarin.Forms.Element> {
                { AppResources.C003Upload, logUploadSwitch },
                { AppResources.C003AccountSetting, authState }
            };
            Definitions.ScrollViewForJumpTo = scrollView;
        }

        /// <summary>
        /// Login progress callbacks are posted to the main thread because the work they do updates
        /// controls; a call with null arguments only refreshes the UI.
        /// </summary>
        private void Handle_LoginResult(object sender, SyvoTorAccessor.AccountArgs args)
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                Handle_LoginResultUiThread(sender, args);
            });
        }

        /// <summary>
        /// A null sender skips all popup and error handling and goes straight to StateToUi. A start
        /// event only pushes the indicator and returns. The matching finish event removes it and
        /// unsubscribes from Login, so one subscription serves a single login attempt.
        /// </summary>
        private async void Handle_LoginResultUiThread(object sender, SyvoTorAccessor.AccountArgs args)
        {
            if (sender != null)
            {
                if (args.IsStart)
                {
                    Popup = new ActiveIndicator();
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(Popup, true);
                    return;
                }
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.RemovePageAsync(Popup, true);
                Popup = null;
                App.GetSyvoTorAccessor().Login -= Handle_LoginResult;

                if (args.IsWifiError)
                {
                    // On a Wi-Fi error, the account returned with the result is logged out before
                    // the alert, so the failed login leaves no account behind.
                    await DeviceApp.View.Popup.PopupUtility.ExecuteAsyncTaskWithActiveIndicatiorAsync(async () =>
                    {
                        await App.GetSyvoTorAccessor().LogoutAsync(args.Account);
                    });

                    await DisplayAlert("", AppResources.C004ErrorPopup, AppResources.OK);
                }
                else if (args.Account == null)
                {
                    await DisplayAlert("", AppResources.FailureInvalidAccount, AppResources.OK);
                }
            }

            StateToUi();
        }

        private void StateToUi()
        {
            // In the wizard, authentication comes from the wizard's own completion flag. Otherwise
            // it needs a stored account with a non-empty access token.
            if (WizardManage.IsWizardRunning)
            {
                IsAuth = WizardManage.CompleteSyvoTorLoginSetting;
            }
            else
            {
                var account = App.GetSyvoTorAccessor().GetAccount(false);
                if ((account != null) && !string.IsNullOrEmpty(account.access_token))
                {
                    IsAuth = true;
                }
                else
                {
                    IsAuth = false;
                }
            }

            // In the wizard, the account row is grayed out once authenticated and the next button
            // text changes. Outside the wizard, the graying depends only on whether the device is
            // connected.
            if (WizardManage.IsWizardRunning)
            {
                nextButton.IsVisible = true;
                if (IsAuth)
                {
                    innerNextButton.Text = AppResources.InitNext;
                    authState.IsGrayOut = true;
                }
                else
                {
                    innerNextButton.Text = AppResources.C004NextWithoutLogIn;
                    authState.IsGrayOut = false;
                }
            }
            else
            {
                SetAuthSettingEnable();
            }

            if (!IsRegAuthEvent)
            {
                authState.Tapped += new EventHandler(async (s, e) => { await NavigationU.SafePushAsync(Navigation, new G011()); });
                IsRegAuthEvent = true;
            }

            isInitialized = true;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Browser login is enabled only while this page is visible and is switched off again
            // in OnDisappearing.
            WizardManage.UsingLoginByBrowser = true;
            Handle_LoginResult(null, null);
            if (WizardManage.IsWizardRunning)
            {
                var lastAuthStatus = WizardManage.CompleteSyvoTorLoginSetting;
                // Polls the wizard flag every second and refreshes only when it changes, for
                // example from false to true after a browser login. Returning IsForeground stops
                // the timer once the page leaves the foreground.
                Xamarin.Forms.Device.StartTimer(TimeSpan.FromSeconds(1), () =>
                {
                    if (lastAuthStatus != WizardManage.CompleteSyvoTorLoginSetting)
                    {
                        lastAuthStatus = WizardManage.CompleteSyvoTorLoginSetting;
                        Handle_LoginResult(null, null);
                    }
                    return IsForeground;
                });
            }
            else
            {
                Cycom.ChangeConnectionStateEvent += ChangeConnectionStateCycleComputer;
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            WizardManage.UsingLoginByBrowser = false;
            if (!WizardManage.IsWizardRunning) 
            { 
                // Unsubscribes through CyCom, which holds the same object that OnAppearing
                // subscribed on through Cycom.
                CyCom.ChangeConnectionStateEvent -= ChangeConnectionStateCycleComputer;
            }
        }

        private async void NextButton_Clicked(object sender, EventArgs e)
        {
            bool ok = true;
            // Without authentication the user must confirm going on. If they do, the login step is
            // still marked complete, so the wizard moves past it without an account.
            if (!IsAuth)
            {
                ok = await DisplayAlert("", AppResources.C004PopupExplain, AppResources.Continue, AppResources.Cancel);
            }
            if (ok)
            {
                WizardManage.BackToG003 = true;

                WizardManage.CompleteSyvoTorLoginSetting = true;
                // The wizard flags are set before the modal is popped, so that the simulated G003
                // appearing sees them.
                await NavigationU.SafePopModalAsync(Navigation, typeof(C003), true);
                WizardManage.FakeCallG003OnAppearing();
            }
        }

        private async void LogUploadSwitch_Toggled(object sender, Xamarin.Forms.ToggledEventArgs e)
        {
            if (isInitialized)
            {
                if (e.Value)
                {
                    string osVersion = Xamarin.Forms.DependencyService.Get<IAppVersionAndBuild>().OSVersion;
                    // For example, "Android 8.1.0" becomes "8.1.0" and parses to major version 8.
                    // Because && evaluates the platform check first, int.Parse runs only on
                    // Android.
                    osVersion = osVersion.Replace("Android ", "");
                    if ((Xamarin.Forms.Device.RuntimePlatform == "Android") && (int.Parse(osVersion.Split('.')[0]) >= 6))
                    {
                        INativeNavigateService service = Xamarin.Forms.DependencyService.Get<INativeNavigateService>();
                        if (!service.IsIgnoringBatteryOptimizationsForAndroid)
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(string.Empty,
                                AppResources.CancelBatteryOptimizationMessage, AppResources.OK);
                        }
                        // Runs on Android 6 and above whenever the switch is turned on, whether or
                        // not the alert was shown.
                        service.CheckDozeWhiteList();
                    }
                }
                // The value is written and registered before the notification is started or
                // stopped. Turning it on also refreshes the cycle computer log.
                await DeviceApp.View.Popup.PopupUtility.ExecuteAsyncTaskWithActiveIndicatiorAsync(async () =>
                {
                    var value = e.Value;
                    Config.Value.ByDeviceApp = value;
                    Config.RegisterConfig();
                    if (value)
                    {
                        await Config.StartUnUploadLogNotificationAsync();
                        CycleComputerLog.Refresh();
                    }
                    else
                    {
                        await Config.StopUnUploadLogNotificationAsync();
                    }
                });
            }
        }

        public void ChangeConnectionStateCycleComputer(object sender, CycleComputerEventArgs e)
        {
            SetAuthSettingEnable();
        }

        /// <summary>
        /// Posts to the main thread so it can be called both from the connection-state event and
        /// from StateToUi. The account row is enabled only while the status is CONNECTED.
        /// </summary>
        private void SetAuthSettingEnable()
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                if (Cycom.GetConnectionStatus() == CacheDataProvider.DEVICE_STATUS.CONNECTED)
                {
                    authState.IsGrayOut = false;
                }
                else
                {
                    authState.IsGrayOut = true;
                }
            });
        }
    }
}
