/*
 * Displays one pedalling monitor sensor's detail page by binding it to a view model built in the
 * constructor and forwarding appearance, disappearance, resume and sleep events to it.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using DeviceApp.Model.CycleComputer.Config.Bikes;
using DeviceApp.ViewModel;

namespace DeviceApp.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class C041PmsDetailMenu : ControlAppContentPage
    {
        private readonly C041ViewModelBase viewModel;

        public C041PmsDetailMenu(BikePedallingMonitorSensor pedalingMonitorSensor)
        {
            InitializeComponent();
            // The view model gets this page's Navigation along with the sensor.
            viewModel = new C041ViewModelPms(Navigation, pedalingMonitorSensor);
            BindingContext = viewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // App registration lasts only while the page is shown, and is paired with the
            // unregister in OnDisappearing.
            App.RegisterLifeCycle(this);
            viewModel.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            App.UnregisterLifeCycle(this);
            viewModel.OnDisappearing();
        }

        public override void OnResume()
        {
            base.OnResume();
            viewModel.OnResume();
        }

        public override void OnSleep()
        {
            base.OnSleep();
            viewModel.OnSleep();
        }
    }
}
