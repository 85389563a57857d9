/*
 * Builds the device-notification settings page, binding it to a
 * C015DeviceNotificationSettingViewModel created with the page's Navigation. A Close toolbar item
 * is added only when no wizard is running. RegisteredJumpToDefinition maps section titles to
 * elements for jump-to scrolling. Refresh reloads the existing view model instead of rebuilding
 * the page.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DeviceApp.Resource;
using DeviceApp.View.Controls;
using DeviceApp.Model;
using DeviceApp.Common;

namespace DeviceApp.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class C015 : CycleComputerWizardPage
    {
        ToolbarItem CloseMenu;
        public C015()
        {
            InitializeComponent();

            // Outside a running wizard the page needs its own way to close.
            if (!WizardManage.IsWizardRunning)
            {
                CloseMenu = new ToolbarItem
                {
                    Text = AppResources.Close,
                    Priority = 1,
                };
                CloseMenu.Clicked += async (s, e) =>
                {
                    await Navigation.SafePopModalAsync(typeof(C015));
                };
                // Index 0 puts Close first in the toolbar.
                ToolbarItems.Insert(0, CloseMenu);
            }
            BindingContext = new ViewModel.C015DeviceNotificationSettingViewModel(Navigation);
        }

        protected override void RegisteredJumpToDefinition()
        {
            // Keys are localized section titles, and each maps to the element that jump-to scrolls
            // to inside scrollView.
            Definitions.JumpToDictionary = new Dictionary<string, Element>
            {
                {AppResources.C015DeviceNotify, DeviceNotify},
                {AppResources.C015CategoryCall, Call},
                {AppResources.C015CategoryMessage, Message},
                {AppResources.C015CategorySchedule, Schedule},
                {AppResources.NotificationDisplayTime, DisplayTime},
            };

            Definitions.ScrollViewForJumpTo = scrollView;
            // Removes the first toolbar item, which is CloseMenu whenever the constructor inserted
            // it.
            ToolbarItems.RemoveAt(0);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        /// <summary>
        /// ポップアップから戻った後にオブジェクトを
        /// 生成し直すとコンストラクタが呼び出されて
        /// 時間がかかるため、生成せず維持するメソッドを用意
        /// </summary>
        public void Refresh()
        {
            (this.BindingContext as ViewModel.C015DeviceNotificationSettingViewModel).Refresh();
        }
    }
}
