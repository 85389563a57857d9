/*
 * Checks a connected cycle computer's state each time this wizard page appears, then either loads
 * local data through the view model or shows a popup saying why changes are blocked. On appearing
 * it subscribes to the device's connection-state event and reads the device status in a
 * continuation, passing the outcome back to the main thread. OnDisappearing removes that
 * subscription. A disconnect, whether found by the up-front check or raised by the event, shows an
 * alert and pops this modal page. Static flags shared with other code decide which of these steps
 * run and which buttons are shown.
 */
using CacheDataProvider;
using DeviceApp.Model;
using DeviceApp.Model.CycleComputer;
using DeviceApp.Model.SyvoTor;
using DeviceApp.Resource;
using DeviceApp.View.Popup;
using DeviceApp.ViewModel;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static DeviceApp.View.Controls.CustomLabel;

namespace DeviceApp.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class C010 : CycleComputerWizardPage
    {
        /// <summary>
        /// When true, OnAppearing only refreshes the title and skips the disconnect check, the
        /// event subscription and the status read.
        /// </summary>
        public static bool IgnoreOnAppearing;

        /// <summary>
        /// Stays true until InitializeLocalDataAsync returns no error message, so a failed load is
        /// retried on the next appearance.
        /// </summary>
        private bool InitialAppearing { get; set; }

        /// <summary>
        /// Read and reset by the constructor, so it affects only the next page that is built.
        /// </summary>
        public static bool TransitFromC013 { get; set; }

        public C010()
        {
            InitializeComponent();

            ToolbarItem close = new ToolbarItem
            {
                Text = AppResources.Close,
                Priority = 1
            };
            // While a wizard is running, this marks notification setting as complete and stops
            // configuration on the device. Any exception from those device calls is swallowed so
            // the page still closes.
            close.Clicked += async (s, e) =>
            {
                if (WizardManage.IsWizardRunning)
                {
                    WizardManage.CompleteNotificationSetting = true;
                    try
                    {
                        var cycom = (Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer] as CycleComputer);
                        await cycom?.StopConfigAsync();
                        await cycom?.SendFinishInitializedAsync();
                    }
                    catch(Exception)
                    {
                    }
                }

                WizardManage.BackToG003 = true;

                await NavigationU.SafePopModalAsync(Navigation, typeof(C010));

                // Fake the call of the Appearing event of G003
                WizardManage.FakeCallG003OnAppearing();
            };
            // Inserted at index 0 so that RemoveAt(0) in RegisteredJumpToDefinition removes
            // exactly this Close item.
            ToolbarItems.Insert(0, close);

            if (WizardManage.IsWizardRunning)
            {
                BtnToNextStepLayout.IsVisible = true;
            }

            // Runs after the wizard check, so it overrides that visibility: the Next layout is
            // shown and the wizard step button is hidden.
            if(TransitFromC013)
            {
                TransitFromC013 = false;
                NextButtonLayout.IsVisible = true;
                BtnToNextStepLayout.IsVisible = false;
            }

            var vm = new C010ViewModel(this.Navigation);
            BindingContext = vm;

            InitialAppearing = true;
            SetTitle();
        }

        /// <summary>
        /// Assumes the Close item inserted by the constructor is still first in ToolbarItems.
        /// </summary>
        protected override void RegisteredJumpToDefinition()
        {
            ToolbarItems.RemoveAt(0);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            SetTitle();

            if(IgnoreOnAppearing)
            {
                return;
            }

            if (ViewCloseIfDisconnected())
            { // already closed
                return;
            }

            // Subscribes only after the disconnect check passes, so a page that is already closing
            // does not register the handler.
            var cycom = (Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer] as CycleComputer);
            cycom.ChangeConnectionStateEvent += ChangeConnectionStateCycleComputer;
            // The continuation runs off the UI thread. If the read faults, task.Result throws
            // there, and neither the popup nor OnAppearingSecond runs. The first matching status
            // wins: firmware download, then map download, then logging. For example, a device that
            // is downloading firmware while logging shows only the firmware message.
            cycom.ReadDeviceStatusAsync()
                 .ContinueWith((task) => {
                     string message = null;
                     if(task.Result.DownloadingStatus == DOWNLOADING_STATUS.FIRMWARE_DOWNLOADING)
                     {
                        message = AppResources.C001FwDownloading;
                    }
                     else if(task.Result.DownloadingStatus == DOWNLOADING_STATUS.MAP_DOWNLOADING)
                     {
                        message = AppResources.C001MapDownloading;
                    }
                     else if(task.Result.IsLogging)
                     {
                        message = AppResources.CannotChangeInLogging;
                    }

                   // Popups and navigation must run on the main thread, so the result is passed
                   // back here.
                   Device.BeginInvokeOnMainThread(()=> {
                     if(message != null)
                     {
                        ShowInvalidStatusPopup(message);
                     }
                     else
                     {
                        OnAppearingSecond();
                     }
                   });

                 return task.Result;
                 });
        }

        /// <summary>
        /// On later appearances it does not reload data. During a wizard it only relabels the
        /// next-step button.
        /// </summary>
        protected async void OnAppearingSecond() {
            if(InitialAppearing)
            {
                var errorMessage = await (this.BindingContext as C010ViewModel).InitializeLocalDataAsync(false);
                if (errorMessage != null)
                {
                    ShowInvalidStatusPopup(errorMessage);
                }
                else
                {
                    InitialAppearing = false;
                }
            }
            else if(WizardManage.IsWizardRunning)
            {
                BtnToNextStep.Text = AppResources.InitNext;
            }
        }

        private void ShowInvalidStatusPopup(string message)
        {
            // Dismissing the popup moves the wizard on to C015, or closes this page when no wizard
            // is running.
            PopupUtility.PushAndRemovePage(message, async () => {
                if (WizardManage.IsWizardRunning)
                {
                    await NavigationU.SafePushAsync(Navigation, new C015());
                }
                else
                {
                    await CloseThisView();
                }
            });
        }

        protected override void OnDisappearing()
        {
            // The handler is removed even if OnAppearing returned early and never added it.
            // Removing a handler that was not added has no effect.
            base.OnDisappearing();
            (Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer] as CycleComputer).ChangeConnectionStateEvent -= ChangeConnectionStateCycleComputer;
        }

        public override void OnResume()
        {
            base.OnResume();
            SetTitle();
        }


        private void ChangeConnectionStateCycleComputer(object sender, CycleComputerEventArgs e )
        {
            // While this flag is set, connection changes are ignored and the page stays open.
            if (WizardManage.IsWizardRunningDelayedClear)
            {
                return;
            }

            ViewCloseIfDisconnected();
        }

        /// <summary>
        /// Returns true at once, before the alert is shown and the page is closed on the main
        /// thread. OnAppearing relies on this to stop further setup.
        /// </summary>
        private bool ViewCloseIfDisconnected()
        {
            if ((Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer] as CycleComputer).GetConnectionStatus() != DEVICE_STATUS.CONNECTED)
            {
                Device.BeginInvokeOnMainThread(async () => 
                {
                    if(WizardManage.IsWizardRunning)
                    {
                        await DisplayAlert(string.Empty, AppResources.CA600DisconnectWizardEnds, AppResources.OK);
                    }
                    else
                    {
                        await DisplayAlert(string.Empty, AppResources.CycleComputerConnectionCut, AppResources.OK);
                    }
                    await CloseThisView();

                });
                return true;
            }
            return false;
        }

        private async Task CloseThisView()
        {
            await NavigationU.SafePopModalAsync(Navigation, typeof(C010));
        }

        /// <summary>
        /// Called from the constructor, OnAppearing and OnResume, so the suffix follows any change
        /// of credential server.
        /// </summary>
        private void SetTitle()
        {
            if (SyvoTorAccessor.ServerForCredentialFunctions == SyvoTorAccessor.SOURSE_SERVER.VERI)
            {
                Title = AppResources.C001MapControl + " (veri)";
            }
            else
            {
                Title = AppResources.C001MapControl;
            }
        }
    }
}
