using DeviceApp.View.Controls;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View
{
    public partial class G003 : ControlAppContentPage
    {
        private StackLayout noDeviceLabel;
        private ListView list;

#if G003_OTHER_VERSION // another product's constructor: G003.xaml.cs and G003.Handlers hold this version's
        public G003()
        {
            InitializeComponent();
            // Overrides the title set inside InitializeComponent.
            Title = Translate.G003NoDevice.Device;
        }
#endif

        private void InitializeComponent()
        {
            Title = Localize("Device");

            var content = new StackLayout
            {
                Spacing = 0,
                BackgroundColor = Color.White
            };

            noDeviceLabel = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Spacing = 0
            };
            noDeviceLabel.Children.Add(new CustomLabel
            {
                Margin = new Thickness(16, 0, 16, 0),
                LineHeight = 10,
                Style = (Style)Application.Current.Resources["Label3Style"],
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = Localize("G003NoDevice")
            });
            content.Children.Add(noDeviceLabel);

            list = new ListView
            {
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.None,
                IsVisible = false,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White
            };
            list.SetBinding(ListView.ItemsSourceProperty, new Binding("."));
            list.ItemTapped += List_ItemTapped;

            list.ItemTemplate = new DataTemplate(new DeviceCellTemplate(this).LoadDataTemplate);
            content.Children.Add(list);

            var footer = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.End,
                Spacing = 0
            };
            footer.Children.Add(new BoxView
            {
                Style = (Style)Application.Current.Resources["Border2Style"]
            });

            var buttonGrid = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                Padding = new Thickness(0)
            };
            buttonGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var newDeviceButton = new CustomButton
            {
                Margin = new Thickness(11, 8, 11, 7),
                Text = Localize("G003AddNewDevice")
            };
            Grid.SetRow(newDeviceButton, 0);
            newDeviceButton.Clicked += NewDeviceButton_Clicked;
            buttonGrid.Children.Add(newDeviceButton);

            footer.Children.Add(buttonGrid);
            content.Children.Add(footer);

            Content = content;
        }

        private static string Localize(string key)
        {
            // ProvideValue is given a null service provider; the result is cast to string.
            return (string)((IMarkupExtension)new TranslateExtension { Key = key }).ProvideValue(null);
        }

#if G003_OTHER_VERSION // another product's handlers and list template: G003.xaml.cs and G003.Handlers hold this version's
        async void List_ItemTapped(object sender, ItemTappedEventArgs e)
        {

            if (e == null)
            {
                return;
            }

            if (e.Item == null)
            {
                return;
            }
            // Taps that leave no selected item in the list are ignored.
            if (list.SelectedItem == null)
            {
                return;
            }

            var item = ((Models.DeviceListCellModel)e.Item).Device;
            var appContext = MainAppContext.GetInstance();
            var deviceDataProvider = new DeviceDataProvider(appContext.SecurityContext);

            // Connecting and re-sending the profile only happens when a different device is
            // tapped; tapping the already selected device does nothing.
            if (appContext.SelectedDeviceIdentifier != item.DeviceIdentifier)
            {
                //Test Bluetooth Device Connection
                var bleDevice = await (appContext as MainAppContext).GetBleDevice(AppDomainUtility.DeviceBleReferenceName(item.DeviceIdentifier),
                    AppDomainUtility.DeviceBleServiceGuid(item.DeviceIdentifier), false, true);
                // A null BLE device means the connection test failed; selection stays on the
                // previous device.
                if (bleDevice == null)
                {
                    await DisplayAlert(Translate.G012ConnectionProblem.ConnectionFailure, Translate.G012ConnectionProblem.ChooseTryAgain, Translate.G012ConnectionProblem.Close);
                    return;
                }

                var configDataProvider = new ConfigurationDataProvider();

                // While a resume, activation or update is in progress, the device is only selected
                // and the loading popup shown; its stored details and profile are not sent.
                if ((appContext as MainAppContext).DeviceResuming ||
                    (appContext as MainAppContext).DeviceActivating ||
                    (appContext as MainAppContext).DeviceUpdating)
                {
                    (appContext as MainAppContext).DisconnectBleDevice();
                    appContext.SelectedDeviceIdentifier = item.DeviceIdentifier;

                    /*added for delay issue of profile screen*/
                    (appContext as MainAppContext).DeviceInfoLoads = true;
                    (appContext as MainAppContext).DeviceConnected = true;

                    await PopupNavigation.Instance.PushAsync(new Popups.LoadingPopup(), true);

                    (appContext as MainAppContext).DeviceInfoLoaded = false;
                }
                else
                {

                    // Only the first MAC address returned is passed on; a null list passes null.
                    List<MACAddress> macAddress = await configDataProvider.GetDeviceWifiMacAddress(bleDevice);

                    var domainDevice = await DeviceDataFactory.UpdateDeviceFromBleDevice(bleDevice, item, deviceDataProvider,
                        macAddress?.FirstOrDefault());
                    // A null result from the factory leaves the stored device unchanged.
                    if (domainDevice != null)
                    {
                        await deviceDataProvider.AddDevice(domainDevice);
                    }

                    // The selected identifier is set before the profile is sent through the same
                    // bleDevice reference; the BLE device is disconnected after the send.
                    appContext.SelectedDeviceIdentifier = item.DeviceIdentifier;

                    /*added for delay issue of profile screen*/
                    (appContext as MainAppContext).DeviceInfoLoads = true;

                    // The loading popup is pushed before the profile request, so it is already on
                    // screen while the configuration is fetched and sent.
                    await PopupNavigation.Instance.PushAsync(new Popups.LoadingPopup(), true);

                    (appContext as MainAppContext).DeviceInfoLoaded = false;

                    try
                    {
                        var devSdkSer = new DeviceSdkService(appContext.SecurityContext);
                        var configuration = await devSdkSer.GetDeviceConfigurationForServerSync(item.DeviceIdentifier, MessageCodes.SetManageProfileReq);

                        var devConResponse = await configDataProvider.SetManageProfile(bleDevice, configuration);
                    }
                    finally
                    {
                        (appContext as MainAppContext).DisconnectBleDevice();
                    }
                }
            }
        }
        async void NewDeviceButton_Clicked(object sender, System.EventArgs e)
        {
            try
            {
                // A pending popup message is dismissed and cleared before leaving, so it does not
                // stay over the add-device screen.
                if ((MainAppContext.GetInstance() as MainAppContext).MessageForMainViewModel?.MessageType == MainViewModel.MessageType.PopupMsg)
                {
                    var messagePopup = PopupNavigation.Instance.PopupStack.OfType<Popups.GenericMessagePopup>().FirstOrDefault();
                    if (messagePopup != null)
                    {
                        await PopupNavigation.Instance.RemovePageAsync(messagePopup, false);
                    }
                    (MainAppContext.GetInstance() as MainAppContext).MessageForMainViewModel = null;
                }
                // Any exception from dismissing the popup or navigating is logged as a warning
                // instead of being shown.
                await Navigation.PushAsync(new G004());
            }
            catch(Exception ex)
            {
                //No need to pop any error 
                ExceptionUtility.ShowWarning(exception: ex, tag: "NewDeviceButton_Clicked");
            }
        }

        private sealed partial class DeviceListTemplate
        {
            internal object[] parentValues;
            internal G003 root;
        }
#endif
    }
}
