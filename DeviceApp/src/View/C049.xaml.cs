using System.Collections.Generic;
using DeviceApp.Resource;
using DeviceApp.ViewModel;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View
{
    /// <summary>
    /// Training alert settings; every change is synced to the cycle computer by the view model.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class C049 : ControlAppContentPage
    {
        public C049()
        {
            InitializeComponent();
            BindingContext = new C049ViewModel();
        }

        /// <summary>The rows that the settings search scrolls to, under the names it gives them.</summary>
        protected override void RegisteredJumpToDefinition()
        {
            Definitions.JumpToDictionary = new Dictionary<string, Xamarin.Forms.Element>()
            {
                {AppResources.TargetPowerAlert, TargetPower},
                {AppResources.TargetHRAlert, TargetHR},
                {AppResources.TargetCadenceAlert, TargetCadence},
                {AppResources.Threshold + "1", Intensity1},
                {AppResources.Threshold + "2", Intensity2},
                {AppResources.Threshold + "3", Intensity3},
            };
            Definitions.ScrollViewForJumpTo = scrollView;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            (BindingContext as C049ViewModel).OnAttachView();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            (BindingContext as C049ViewModel).OnDetachView();
        }
    }
}
