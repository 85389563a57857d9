/*
 * Code-behind for a page that builds its view, binds it to a new C006LivePartnerSettingsViewModel,
 * registers named elements as jump targets inside its scroll view, and passes appearing and
 * disappearing to the view model's attach and detach calls.
 */
using System;
using System.Collections.Generic;
using DeviceApp.Resource;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class C006 : ControlAppContentPage
    {
        public C006()
        {
            InitializeComponent();
            BindingContext = new ViewModel.C006LivePartnerSettingsViewModel(Navigation);
        }

        protected override void RegisteredJumpToDefinition()
        {
            // Keys are localized resource strings, so two resources with the same text would throw
            // in this initializer.
            Definitions.JumpToDictionary = new Dictionary<string, Element>()
            {
                {AppResources.CH1, CH1},
                {AppResources.CH2, CH2},
                {AppResources.CH3, CH3},
                {AppResources.DistanceAlert, DistanceAlert},
                {AppResources.IntensityAlert90, IntensityAlert90},
                {AppResources.IntensityAlert80, IntensityAlert80},
                {AppResources.IntensityAlert70, IntensityAlert70},
            };
            Definitions.ScrollViewForJumpTo = scrollView;

            // Throws if the toolbar has no items at this point.
            ToolbarItems.RemoveAt(0);
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Relies on BindingContext still being the view model set in the constructor.
            await (BindingContext as ViewModel.C006LivePartnerSettingsViewModel).OnAttachView();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            (BindingContext as ViewModel.C006LivePartnerSettingsViewModel).OnDetachView();
        }
    }
}
