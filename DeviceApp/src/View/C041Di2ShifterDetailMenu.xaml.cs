/*
 * Hosts the detail page for one shifter sensor: the constructor builds a shifter view model from
 * this page's Navigation and the sensor and binds it, and each page lifecycle callback is passed
 * on to that view model after the base handler runs.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DeviceApp.Model;
using DeviceApp.View.Controls;
using DeviceApp.View.MenuItems;
using DeviceApp.Common;
using DeviceApp.ViewModel;
using DeviceApp.Model.CycleComputer.Config.Bikes;

namespace DeviceApp.View {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class C041Di2ShifterDetailMenu : ControlAppContentPage {

        private readonly C041ViewModelBase viewModel;

        public C041Di2ShifterDetailMenu(BikeShifterSensor shifterSensor) {
            InitializeComponent();
            this.viewModel = new C041ViewModelDi2Shifter(this.Navigation, shifterSensor);
            // Set after the view model is built so the XAML bindings resolve against it.
            this.BindingContext = this.viewModel;
        }

        protected override void OnAppearing() {
            base.OnAppearing();
            // Registration lasts only until the matching unregister in OnDisappearing.
            App.RegisterLifeCycle(this);
            this.viewModel.OnAppearing();
        }

        protected override void OnDisappearing() {
            base.OnDisappearing();
            App.UnregisterLifeCycle(this);
            this.viewModel.OnDisappearing();
        }

        public override void OnResume() {
            base.OnResume();
            this.viewModel.OnResume();
        }

        public override void OnSleep() {
            base.OnSleep();
            this.viewModel.OnSleep();
        }

    }

}
