/*
 * Backs the C-018 choice screen: start setup from scratch, which opens C020, or take over settings
 * from another registered cycle computer, which opens C019. IsIncluded is true only when the
 * registered list, deleted entries included, holds more than one device.
 */
using DeviceApp.Common;
using DeviceApp.Model.CycleComputer;
using DeviceApp.Resource;
using DeviceApp.View;
using DeviceApp.View.Popup;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using When = System.Windows.Input.ICommand;
using Xamarin.Forms;
using System.Windows.Input;

namespace DeviceApp.ViewModel
{
    public class C018ViewModel
    {
        private INavigation Navigation { get; }
        public When BeginningCommand { get; set; }
        public When TakeOverCommand{ get; set; }
        public bool IsIncluded { get; set; }

        public C018ViewModel(INavigation navigation)
        {
            this.Navigation = navigation;
            BeginningCommand = new Command(() => Beginning_Tapped());
            TakeOverCommand = new Command(()=> TakeOver_Tapped());
            IList<CycleComputer> list = App.GetCycleComputerAccessor().GetRegisteredCycleComputerIncludeDeleted();
            // Example: two registered entries give true; one or none give false.
            IsIncluded = list.Count > 1;
        }

        /// <summary>
        /// 「はじめから」を選択。
        /// </summary>
        private async void Beginning_Tapped()
        {
            await NavigationU.SafePushAsync(Navigation, new C020(), true); 
        }

        /// <summary>
        /// 「引き継ぐ」を選択。
        /// </summary>
        private async void TakeOver_Tapped()
        {
            await NavigationU.SafePushAsync(Navigation, new C019(), true); 
        }
    }
}
