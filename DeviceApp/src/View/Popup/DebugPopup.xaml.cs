/*
 * Shows connection and version details of the current cycle computer, and lets the user switch the
 * credential server, PW530 visibility and debug mode. Each switch handler writes its value
 * straight into a static setting or into the loaded config object. The OK button saves the config,
 * deletes debug logs when debugging is off, closes the popup and, after that, notifies the
 * credential accessor only if the server choice differs from its value at opening.
 */
using DeviceApp.Model.CycleComputer;
using DeviceApp.Model.SyvoTor;
using DeviceApp.Model.DeviceApp;
using DeviceApp.View.MenuItems;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DebugPopup : PopupPage
    {
        readonly SyvoTorAccessor syvoTorAccessor;

        readonly DeviceAppConfig deviceAppConfig;
        /// <summary>
        /// Holds the server choice at opening, so toggling the switch on and back off counts as no
        /// change.
        /// </summary>
        readonly bool ConnectToVeriSwitchInitialValue;

        public DebugPopup()
        {
            InitializeComponent();

            ConnectToVeriSwitch.Toggled += OnToggledConnectToVeriSwitch;
            EnablePW530Switch.Toggled += OnToggledEnablePW530Switch;
            EnableDebugSwitch.Toggled += OnToggledAGPSSwitch;
            OKButton.Clicked += OnTappedOKButton;
            syvoTorAccessor = App.GetSyvoTorAccessor();

            deviceAppConfig = App.GetDeviceAppConfigAccessor().GetDeviceAppConfig();

            // The handlers are already attached, so setting these may raise Toggled. Each handler
            // then writes back the value it was just read from.
            ConnectToVeriSwitch.IsToggled =
                ConnectToVeriSwitchInitialValue = SyvoTorAccessor.ServerForCredentialFunctions == SyvoTorAccessor.SOURSE_SERVER.VERI;
            EnablePW530Switch.IsToggled = PW530Utility.IsVisiblePW530InG004;
            EnableDebugSwitch.IsToggled = deviceAppConfig.EnableDebug;
            LatestProtocol.Text = DeviceApp.Properties.ProtocolVersionProperties.LatestProtocolVersion;

            var derrentCC = App.GetCycleComputerAccessor().GetCurrentCycleComputer();
            if (derrentCC != null)
            {
                AbountCA600Label.Text += $" [{derrentCC.DeviceID}]";
                ConnectionStatus.Text = derrentCC.IsConnected ? "CONNECT" : "DISCONNECT";
                CurrentProtocol.Text = derrentCC.Value.ProtocolVersion;
                FWVersion.Text = derrentCC.Value.FirmwareVersion;
                DBVersion.Text = derrentCC.Value.DBVersion.ToString();
                // A zero count leaves the label with its XAML text.
                if (derrentCC.GetCharacteristicCount() != 0)
                {
                    Count.Text = derrentCC.GetCharacteristicCount().ToString();
                }
            }
        }

        async void OnTappedOKButton(object sender, EventArgs e)
        {
            // The config is saved on every OK, even if no switch changed.
            App.GetDeviceAppConfigAccessor().RegisteredDeviceAppConfig(deviceAppConfig);

            if (!deviceAppConfig.EnableDebug)
            {
                Common.DebugModeUtility.DeleteAllDebugLogs();
            }

            await PopupNavigation.Instance.PopAsync();

            if (ConnectToVeriSwitch.IsToggled != ConnectToVeriSwitchInitialValue)
            {
                syvoTorAccessor.OnChangedCredentialServer();
            }
        }

        void OnToggledConnectToVeriSwitch(object sender, ToggledEventArgs e)
        {
            // Applies as soon as the switch is toggled, not on OK.
            SyvoTorAccessor.ServerForCredentialFunctions = e.Value ? SyvoTorAccessor.SOURSE_SERVER.VERI : SyvoTorAccessor.SOURSE_SERVER.NORMAL;
        }

        void OnToggledEnablePW530Switch(object sender, ToggledEventArgs e)
        {
            PW530Utility.IsVisiblePW530InG004 = e.Value;
        }

        void OnToggledAGPSSwitch(object sender, ToggledEventArgs e)
        {
            deviceAppConfig.EnableDebug = e.Value;
        }
    }
}
