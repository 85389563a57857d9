using DeviceApp.ViewModel;
using DeviceApp.Resource;
using DeviceApp.View.Controls;
using DeviceApp.View.MenuItems;
using Rg.Plugins.Popup.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View
{
    public partial class C001 : ControlAppContentPage, TabBarPage.IPageChangeListener
    {
#if C001_2_OTHER_VERSION // another version's constructor and OnPageChanged: C001.xaml.cs holds this version's
        public C001()
        {
            // Registers before the UI is built, so OnPageChanged may be called while these
            // controls are still unassigned.
            ControllerPool.GetScanController().SetPageChangeListenr(this);
            // An empty back title makes pages pushed from here show no back text.
            BackButtonTitle = "";
            InitializeComponent();
            Title = Resx.AppResource.C001Title;
        }

        /// <summary>
        /// Called when the tab selection changes; oldIndex and index are not used, so every change
        /// records the screen and may show the how-to popup.
        /// </summary>
        public async System.Threading.Tasks.Task OnPageChanged(int oldIndex, int index)
        {
            DeviceApp.Model.Analytics.SetCurrentScreen(Resx.AppResource.C001Title);

            // 遷移が出来たら下記のダイアログを表示。
            if (App.IsAppContentPageStatusForHowToUse(LocalSettings.FIRST_TIME_STATUS_CYCLE_COMPUTER_SETTINGS))
            {
                var howtoUsePage = new HowToUsePage();
                var skipFooter = HowToUsePage.CreateDefaultSkipFooter(howtoUsePage);
                var nextFooter = HowToUsePage.CreateDefaultNextFooter(howtoUsePage);
                // Next and Skip both close the popup first and then clear the first-visit flag, so
                // the how-to page shows only until one of them is tapped.
                nextFooter.Command = new Command(async () =>
                {
                    await Navigation.PopPopupAsync();
                    App.SetAppContentPageStatusForHowToUse(LocalSettings.FIRST_TIME_STATUS_CYCLE_COMPUTER_SETTINGS, false);
                });
                skipFooter.Command = new Command(async () =>
                {
                    await Navigation.PopPopupAsync();
                    App.SetAppContentPageStatusForHowToUse(LocalSettings.FIRST_TIME_STATUS_CYCLE_COMPUTER_SETTINGS, false);
                });
                await Navigation.PushPopupAsync(howtoUsePage);
            }
        }

#endif
        /// <summary>
        /// Builds the whole layout in code and assigns the controls; it must run before
        /// anything reads them.
        /// </summary>
        private void InitializeComponent()
        {
            NavigationPage.SetBackButtonTitle(this, "");
            Title = AppResources.C001Title;

            var resources = Application.Current.Resources;

            var rootLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0
            };

            // Header: model name, device id, status and battery
            var headerLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(16, 16, 16, 7),
                Spacing = 0
            };

            var deviceInfoLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Margin = new Thickness(0),
                Spacing = 0,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center
            };

            modelName = new CustomLabel
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontSize = 20
            };
            modelName.SetValue(CustomLabel.FontStyleProperty, CustomLabel.FONT_STYLE.Bold);
            modelName.TextColor = (Color)resources["Text001Color"];
            modelName.Text = " ";
            deviceInfoLayout.Children.Add(modelName);

            deviceId = new CustomLabel
            {
                FontSize = 13,
                VerticalOptions = LayoutOptions.Center
            };
            deviceId.TextColor = (Color)resources["Text002Color"];
            deviceId.SetValue(CustomLabel.FontStyleProperty, CustomLabel.FONT_STYLE.Bold);
            deviceId.Margin = new Thickness(0, 10, 0, 0);
            deviceId.HorizontalOptions = LayoutOptions.StartAndExpand;
            deviceId.Text = " ";
            deviceInfoLayout.Children.Add(deviceId);

            var statusLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                HorizontalOptions = LayoutOptions.Start,
                Margin = new Thickness(0, 7, 0, 0)
            };

            var indicatorScale = new OnPlatform<double>
            {
                iOS = 0.6,
                Android = 1d
            };
            deviceStatusIndicator = new ActivityIndicator
            {
                HeightRequest = 12,
                WidthRequest = 12,
                IsRunning = true,
                Scale = indicatorScale
            };
            statusLayout.Children.Add(deviceStatusIndicator);

            deviceStatus = new Image
            {
                WidthRequest = 12,
                HeightRequest = 12
            };
            statusLayout.Children.Add(deviceStatus);

            deviceStatusText = new CustomLabel
            {
                FontSize = 13
            };
            deviceStatusText.TextColor = (Color)resources["Text002Color"];
            deviceStatusText.VerticalOptions = LayoutOptions.Center;
            deviceStatusText.Margin = new Thickness(5, 0, 0, 0);
            deviceStatusText.Text = " ";
            statusLayout.Children.Add(deviceStatusText);

            deviceInfoLayout.Children.Add(statusLayout);
            headerLayout.Children.Add(deviceInfoLayout);

            BatteryViewId = new BatteryView
            {
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.End
            };
            headerLayout.Children.Add(BatteryViewId);

            rootLayout.Children.Add(headerLayout);

            rootLayout.Children.Add(new BoxView { Style = (Style)resources["Border1Style"] });

            // Menu list
            var scrollView = new ScrollView
            {
                VerticalOptions = LayoutOptions.StartAndExpand
            };

            var menuLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0
            };

            connectSwitch = new SwitchMenu();
            connectSwitch.Title = AppResources.C001ConnectToCycleComputer;
            connectSwitch.Toggled += OnToggled;
            menuLayout.Children.Add(connectSwitch);

            menuLayout.Children.Add(new BoxView { Style = (Style)resources["Border1Style"] });

            var searchBarLayout = new StackLayout
            {
                Spacing = 0,
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Color.White
            };

            var searchFrame = new Frame
            {
                Margin = new Thickness(11, 9, 11, 10),
                Padding = new Thickness(0),
                CornerRadius = 0f
            };
            searchFrame.BackgroundColor = (Color)resources["c003"];
            searchFrame.HasShadow = false;
            searchFrame.VerticalOptions = LayoutOptions.Center;
            searchFrame.HorizontalOptions = LayoutOptions.FillAndExpand;

            SearchLayout = new StackLayout
            {
                Margin = new Thickness(0, 3, 0, 3),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                Orientation = StackOrientation.Horizontal
            };

            var searchIcon = new TintImage();
            searchIcon.TintColor = (Color)resources["Text002Color"];
            searchIcon.Source = ImageSource.FromFile("baseline_search_black");
            searchIcon.WidthRequest = 24;
            searchIcon.HeightRequest = 24;
            searchIcon.VerticalOptions = LayoutOptions.Center;
            searchIcon.Margin = new Thickness(5, 0, 5, 0);
            SearchLayout.Children.Add(searchIcon);

            var searchLabel = new CustomLabel();
            searchLabel.TextColor = (Color)resources["Text002Color"];
            searchLabel.FontSize = 17;
            searchLabel.Text = AppResources.Search;
            searchLabel.VerticalOptions = LayoutOptions.Center;
            SearchLayout.Children.Add(searchLabel);

            searchFrame.Content = SearchLayout;
            searchBarLayout.Children.Add(searchFrame);
            menuLayout.Children.Add(searchBarLayout);

            borderForSearchBar = new BoxView { Style = (Style)resources["Border1Style"] };
            menuLayout.Children.Add(borderForSearchBar);

            cycleComputerSettings = new LinkMenu();
            cycleComputerSettings.Title = AppResources.C001CycleComputerSettings;
            menuLayout.Children.Add(cycleComputerSettings);

            borderForCycleComputerSettings = new BoxView { Style = (Style)resources["Border1Style"] };
            menuLayout.Children.Add(borderForCycleComputerSettings);

            logUploadSettings = new LinkMenu();
            logUploadSettings.Title = AppResources.C001LogDataUpdateSettings;
            menuLayout.Children.Add(logUploadSettings);

            menuLayout.Children.Add(new BoxView { Style = (Style)resources["Border1Style"] });

            DataFeildSettingsId = new LinkMenu();
            DataFeildSettingsId.Title = AppResources.C001DataFieldSettings;
            menuLayout.Children.Add(DataFeildSettingsId);

            menuLayout.Children.Add(new BoxView { Style = (Style)resources["Border1Style"] });

            livePartnerSettings = new LinkMenu();
            livePartnerSettings.Title = AppResources.C001LivePartnerSettings;
            menuLayout.Children.Add(livePartnerSettings);

            borderForLivePartnerSettings = new BoxView { Style = (Style)resources["Border1Style"] };
            menuLayout.Children.Add(borderForLivePartnerSettings);

            wiFiSettings = new LinkMenu();
            wiFiSettings.Title = AppResources.WiFiSettings;
            menuLayout.Children.Add(wiFiSettings);

            borderForWiFiSettings = new BoxView { Style = (Style)resources["Border1Style"] };
            menuLayout.Children.Add(borderForWiFiSettings);

            MapManagement = new LinkMenu();
            MapManagement.Title = AppResources.C001MapControl;
            menuLayout.Children.Add(MapManagement);

            menuLayout.Children.Add(new BoxView { Style = (Style)resources["Border1Style"] });

            agpsSetting = new LinkWithValue1LineMenu();
            agpsSetting.Title = AppResources.C001AgpsSettings;
            menuLayout.Children.Add(agpsSetting);

            menuLayout.Children.Add(new BoxView { Style = (Style)resources["Border1Style"] });

            getWindInformation = new LinkWithValue1LineMenu();
            getWindInformation.Title = AppResources.C061Title;
            menuLayout.Children.Add(getWindInformation);

            menuLayout.Children.Add(new BoxView { Style = (Style)resources["Border1Style"] });

            deviceNotification = new LinkWithValue1LineMenu();
            deviceNotification.Title = AppResources.C001DeviceNotificationSettings;
            menuLayout.Children.Add(deviceNotification);

            menuLayout.Children.Add(new BoxView { Style = (Style)resources["Border1Style"] });

            updateFirmware = new LinkMenu();
            updateFirmware.Title = AppResources.C001FirmwareUpdate;
            menuLayout.Children.Add(updateFirmware);

            menuLayout.Children.Add(new BoxView { Style = (Style)resources["Border1Style"] });

            dateTimeUnit = new LinkMenu();
            dateTimeUnit.Title = AppResources.C020Title;
            menuLayout.Children.Add(dateTimeUnit);

            borderForDateTimeUnit = new BoxView { Style = (Style)resources["Border1Style"] };
            menuLayout.Children.Add(borderForDateTimeUnit);

            deviceInfo = new LinkMenu();
            deviceInfo.Title = AppResources.C001DeviceInformation;
            menuLayout.Children.Add(deviceInfo);

            menuLayout.Children.Add(new BoxView { Style = (Style)resources["Border1Style"] });

            SetupWizard = new LinkMenu();
            SetupWizard.Title = AppResources.C001SetupWizard;
            menuLayout.Children.Add(SetupWizard);

            menuLayout.Children.Add(new BoxView { Style = (Style)resources["Border1Style"] });

            Manual = new LinkMenu();
            Manual.Title = AppResources.C001Manual;
            menuLayout.Children.Add(Manual);

            scrollView.Content = menuLayout;
            rootLayout.Children.Add(scrollView);

            // Footer: delete device button
            var footerLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.End,
                Spacing = 0
            };

            footerLayout.Children.Add(new BoxView { Style = (Style)resources["Border2Style"] });

            var footerGrid = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                Padding = new Thickness(0)
            };
            footerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var deleteDeviceButton = new CustomButton();
            Grid.SetRow(deleteDeviceButton, 0);
            deleteDeviceButton.Clicked += DeleteDeviceButton_Clicked;
            deleteDeviceButton.Margin = new Thickness(11, 8, 11, 7);
            deleteDeviceButton.Text = AppResources.C001DeleteDevice;
            footerGrid.Children.Add(deleteDeviceButton);

            footerLayout.Children.Add(footerGrid);
            rootLayout.Children.Add(footerLayout);

            Content = rootLayout;
        }

        private CustomLabel modelName;
        private CustomLabel deviceId;
        private ActivityIndicator deviceStatusIndicator;
        private Image deviceStatus;
        private CustomLabel deviceStatusText;
        private BatteryView BatteryViewId;
        private SwitchMenu connectSwitch;
        private StackLayout SearchLayout;
        private BoxView borderForSearchBar;
        private LinkMenu cycleComputerSettings;
        private BoxView borderForCycleComputerSettings;
        private LinkMenu logUploadSettings;
        private LinkMenu DataFeildSettingsId;
        private LinkMenu livePartnerSettings;
        private BoxView borderForLivePartnerSettings;
        private LinkMenu wiFiSettings;
        private BoxView borderForWiFiSettings;
        private LinkMenu MapManagement;
        private LinkWithValue1LineMenu agpsSetting;
        private LinkWithValue1LineMenu getWindInformation;
        private LinkWithValue1LineMenu deviceNotification;
        private LinkMenu updateFirmware;
        private LinkMenu dateTimeUnit;
        private BoxView borderForDateTimeUnit;
        private LinkMenu deviceInfo;
        private LinkMenu SetupWizard;
        private LinkMenu Manual;
    }
}
