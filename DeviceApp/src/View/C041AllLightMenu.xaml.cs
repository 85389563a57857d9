/*
 * Builds a view model from the given bike light sensor, forwards the page's appear and disappear
 * events and the app's sleep and resume calls to it, and registers the page with App only while it
 * is shown.
 */
using DeviceApp.Model.CycleComputer.Config.Bikes;
using DeviceApp.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class C041AllLightMenu : ControlAppContentPage
    {
        public C041AllLightMenu(BikeLightsSensor bikeLightSensor)
        {
            InitializeComponent();
            // The view model receives this page's Navigation, so it can push or pop pages itself.
            BindingContext = new C041ViewModelAllLight(Navigation,bikeLightSensor);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Paired with the unregister in OnDisappearing.
            App.RegisterLifeCycle(this);
            (BindingContext as C041ViewModelAllLight).OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            App.UnregisterLifeCycle(this);
            (BindingContext as C041ViewModelAllLight)?.OnDisappearing();
        }

        public override void OnResume()
        {
            base.OnResume();
            (BindingContext as C041ViewModelAllLight)?.OnResume();
        }

        public override void OnSleep()
        {
            base.OnSleep();
            (BindingContext as C041ViewModelAllLight)?.OnSleep();
        }
    }
}
