/*
 * A Xamarin.Forms page that creates its own view model, maps localized section titles to its named
 * elements and scroll view for jump-to navigation, and signals the view model to attach when shown
 * and detach when hidden.
 */
using System.Collections.Generic;
using DeviceApp.ViewModel;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class C053 : ControlAppContentPage
    {
        public C053()
        {
            InitializeComponent();
            // OnAppearing and OnDisappearing read this back with an as-cast, so a different
            // BindingContext type makes those calls throw NullReferenceException.
            BindingContext = new C053ViewModel();
        }

        protected override void RegisteredJumpToDefinition()
        {
            // Keys are resource strings in the current culture; two titles with identical text
            // would make this initializer throw ArgumentException.
            Definitions.JumpToDictionary = new Dictionary<string, Xamarin.Forms.Element>()
            {
                {DeviceApp.Resource.AppResources.AutoLapSettings, AutoLap},
                {DeviceApp.Resource.AppResources.SprintMode, SprintMode},
                {DeviceApp.Resource.AppResources.Message, Message},
                {DeviceApp.Resource.AppResources.Sound, Sound},
                {DeviceApp.Resource.AppResources.AutoPause, AutoPause},
                {DeviceApp.Resource.AppResources.LoggingInterval, LoggingInterval},
                {DeviceApp.Resource.AppResources.Reminder, Reminder},
            };

            Definitions.ScrollViewForJumpTo = scrollView;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            (this.BindingContext as C053ViewModel).OnAttachView();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            (this.BindingContext as C053ViewModel).OnDetachView();
        }
    }
}
