/*
 * Implements a Xamarin.Forms settings page for a cycle computer's page sets, custom pages, data
 * fields and display theme. The constructor gives the view model callbacks that show pickers,
 * alerts or push other pages. Picker results go back to the view model, or into a system config
 * that is synced to the device. On iOS the XAML loads in the constructor and the view model
 * attaches on every appearance. Elsewhere Init loads the XAML on first appearance and attaches
 * only while detached, and OnDisappearing detaches again.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DeviceApp.Common;
using DeviceApp.Model;
using DeviceApp.Model.DataField;
using DeviceApp.Resource;
using DeviceApp.ViewModel;
using DeviceApp.ViewModel.Types;
using DeviceApp.Model.CycleComputer;

using Plugin.Connectivity;
using DeviceApp.View.Controls;
using DeviceApp.View.MenuItems;

using CacheDataProvider;
using DeviceApp.View.ValueConverters;
using DeviceApp.Model.CycleComputer.Config.System;


namespace DeviceApp.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class C005 : ControlAppContentPage
    {
        /// <summary>
        /// Order matters: picker index 0 maps to LABEL_PATTERN value 1 and index 1 to value 2, as
        /// converted in the theme callback.
        /// </summary>
        static readonly List<string> themeList = new List<string>()
        {
            AppResources.Simple,
            AppResources.Traditional
        };
        /// <summary>
        /// Set after Init first runs InitializeComponent, so later non-iOS appearances do not load
        /// the XAML twice.
        /// </summary>
        bool IsInit;

        /// <summary>
        /// 初期化後の接続していないタイミングかどうか
        /// </summary>
        bool IsAttach;

        public C005(CycleComputer cycleComputer)
        {
            BindingContext = new C005ViewModel(cycleComputer,
                async () =>
                {
                    // BindingContext is read when the callback runs, after the constructor has
                    // assigned the view model.
                    var vm = BindingContext as C005ViewModel;
                    var title = AppResources.C005ChangePageSetTitle;
                    var list = new List<string>();
                    foreach (var name in vm.PageSetNames) list.Add(name);
                    await ShowPickerPopupAsync(title, list, vm.SelectedPageSetIndex,
                        async (sender, arg) =>
                        {
                            if (arg.Update)
                            {
                                // The firmware warning is only informational; the selection below
                                // is applied whether or not it appears.
                                if (PageSetManager.IsExistLimitedDataFieldPartsInPageSet(arg.SelectedIndex, cycleComputer, cycleComputer.DeviceID))
                                    await DisplayAlert(string.Empty, AppResources.C001FwUpdateRequired, AppResources.OK);
                                vm.SelectedPageSetIndex = arg.SelectedIndex;
                            }
                        });
                },
                async () =>
                {
                    // The push is animated only on iOS.
                    await Navigation.SafePushAsync(new C032(cycleComputer), Device.RuntimePlatform == Device.iOS);
                },
                async () =>
                {
                    Console.WriteLine("C035に遷移");
                    var vm = BindingContext as C005ViewModel;
                    // The current custom page index goes into the application property bag before
                    // C035 is pushed.
                    Application.Current.Properties[PropertiesKey.SelectCustomPageIndex] = vm.SelectedPageIndex;
                    await Navigation.SafePushAsync(new C035());
                },
                async () =>
                {
                    await DisplayAlert(
                        "",
                        AppResources.C005InitPageSet,
                        AppResources.Initialize,
                        AppResources.Cancel);
                },
                // テーマボタン
                async () =>
                {
                    // On older firmware the theme picker is never shown; C016 opens only if the
                    // user confirms the alert.
                    if (FirmwareVersionChecker.IsOlder(cycleComputer.Value.FirmwareVersion, FirmwareVersionChecker.CA600Version.V_20190326_03))
                    {
                        if (await DisplayAlert(
                        "",
                        AppResources.C001FwUpdateRequired,
                        AppResources.OK,
                        AppResources.Cancel))
                            await Navigation.SafePushModalAsync(new C016(), true);
                        return;
                    }

                    var vm = BindingContext as C005ViewModel;
                    var system2Config = cycleComputer.CreateSystemConfig2();
                    // LabelPattern is 1-based and the picker is 0-based, so pattern 2 preselects
                    // index 1.
                    await ShowPickerPopupAsync(AppResources.Theme, themeList, (int)system2Config.Value.LabelPattern - 1,
                        async (sender, arg) =>
                        {
                            if (arg.Update)
                            {
                                // Choosing index 0 writes pattern 1; the config is synced to the
                                // device before Refresh so the view model reloads the written
                                // value.
                                system2Config.Value.LabelPattern = (LABEL_PATTERN)(arg.SelectedIndex + 1);
                                await system2Config.SyncToCycleComputerAsync();
                                await vm.Refresh();
                            }
                        });
                });
            // On other platforms InitializeComponent runs later, from Init on first appearance.
            if (Device.RuntimePlatform == Device.iOS)
            {
                InitializeComponent();
            }

            // 閉じるボタン
            var closeItem = new ToolbarItem()
            {
                Text = AppResources.Close,
                Priority = 1
            };
            closeItem.Clicked += async (s, e) =>
            {
                await Navigation.SafePopModalAsync(typeof(C005));
            };
            // Inserted at index 0 so RegisteredJumpToDefinition can remove this same item with
            // RemoveAt(0).
            ToolbarItems.Insert(0, closeItem);
        }

        protected override void RegisteredJumpToDefinition()
        {
            // Maps resource label text to XAML elements so a jump-to lookup can scroll scrollView
            // to the matching section.
            Definitions.JumpToDictionary = new Dictionary<string, Element>
            {
                { AppResources.C005SelectPageSetDesc, SelectPageSet },
                { AppResources.C005SelectSamplePage, SelectSamplePage },
                { AppResources.C005CustomDataField, CustomDataField },
                { AppResources.Theme, SelectTheme }
            };
            Definitions.ScrollViewForJumpTo = scrollView;
            ToolbarItems.RemoveAt(0);
        }

        /// <summary>
        /// 変数の初期化
        /// </summary>
        public async void Init()
        {
            // IsAttach is false on first use and after OnDisappearing, so attachment happens once
            // per appearance.
            if (!IsAttach)
            {
                await (BindingContext as C005ViewModel).OnAttachView();
            }

            if (!IsInit)
            {
                InitializeComponent();
            }

            IsInit = true;
            IsAttach = true;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (Device.RuntimePlatform == Device.iOS)
            {
                // iOS skips Init because its XAML is already loaded, and it attaches on every
                // appearance.
                await (BindingContext as C005ViewModel).OnAttachView();
            }
            else
            {
                Init();
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            (BindingContext as C005ViewModel).OnDetachView();
            // Cleared so the next non-iOS Init attaches the view model again.
            IsAttach = false;
        }
    }
}
