/*
 * Code-behind for a page whose view model is created once, attached each time the page appears and
 * detached each time it disappears. It also registers named elements so the page can scroll to a
 * chosen section.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DeviceApp.Resource;


namespace DeviceApp.View
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class C052 : ControlAppContentPage
	{
		public C052 ()
		{
			InitializeComponent ();
            // Both lifecycle overrides cast this context back to C052ViewModel, so a context of
            // another type would make those calls fail.
            this.BindingContext = new ViewModel.C052ViewModel();
		}

        protected override void RegisteredJumpToDefinition()
        {
            // The keys are localized strings, and duplicate translations would make this
            // initializer throw.
            Definitions.JumpToDictionary = new Dictionary<string, Element>()
            {
                {DeviceApp.Resource.AppResources.Status, Status},
                {DeviceApp.Resource.AppResources.LowEnergyMode, LowEnergyMode},
                {DeviceApp.Resource.AppResources.AutoSleep, AutoSleep},
                {DeviceApp.Resource.AppResources.AutoPowerOff, AutoPowerOff},
                {DeviceApp.Resource.AppResources.AutoGPSAltitude, AutoGPSAltitude},
            };
            Definitions.ScrollViewForJumpTo = scrollView;
        }


        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Because the override is async void, the page lifecycle does not wait for the attach
            // to finish.
            await (this.BindingContext as ViewModel.C052ViewModel).OnAttachView();
        }


        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            (this.BindingContext as ViewModel.C052ViewModel).OnDetachView();
        }
	}
}
