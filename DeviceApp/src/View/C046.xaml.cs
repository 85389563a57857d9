/*
 * Page that creates its own view model, registers two named elements as jump targets in the shared
 * Definitions object, and hands appearing and disappearing events to the view model's attach and
 * detach methods.
 */
using DeviceApp.Resource;
using DeviceApp.ViewModel;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class C046 : ControlAppContentPage
    {
        public C046()
        {
            InitializeComponent();
            BindingContext = new C046ViewModel();
        }

        protected override void RegisteredJumpToDefinition()
        {
            // Each page replaces the whole dictionary, so only this page's GPS elements, keyed by
            // localized resource text, stay reachable.
            Definitions.JumpToDictionary = new Dictionary<string, Element>
            {
                {AppResources.GPSSpeed,GPSSpeed },
                {AppResources.GPSStatus,GPSStatus },
            };
            Definitions.ScrollViewForJumpTo = scrollView;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Attaching runs only after the base appearing logic has finished.
            await (BindingContext as C046ViewModel).OnAttachView();
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            (BindingContext as C046ViewModel).OnDetachView();
        }
    }
}
