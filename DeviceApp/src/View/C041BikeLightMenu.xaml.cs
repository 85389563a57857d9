/*
 * Page for a bike light sensor. It builds a C041ViewModelBikeLight from the given details and
 * forwards appearing, disappearing, resume and sleep events to it, each after the base handler.
 * While shown, it is registered with App through RegisterLifeCycle.
 */
using DeviceApp.Model.CycleComputer.Config.Bikes;
using DeviceApp.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class C041BikeLightMenu : ControlAppContentPage
	{
		public C041BikeLightMenu (BikeLightDetailsSensor detailsTable)
		{
			InitializeComponent ();
			// The view model gets this page's Navigation and the sensor details. Every override
			// below casts BindingContext back to this view model type.
			this.BindingContext = new C041ViewModelBikeLight(this.Navigation, detailsTable);
		}

        protected override void OnAppearing()
        {
            base.OnAppearing();
            App.RegisterLifeCycle(this);
            (this.BindingContext as C041ViewModelBikeLight).OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Pairs with the RegisterLifeCycle call in OnAppearing.
            App.UnregisterLifeCycle(this);
            (this.BindingContext as C041ViewModelBikeLight).OnDisappearing();
        }

        public override void OnResume()
        {
            base.OnResume();
            (this.BindingContext as C041ViewModelBikeLight).OnResume();
        }

        public override void OnSleep()
        {
            base.OnSleep();
            (this.BindingContext as C041ViewModelBikeLight).OnSleep();
        }
    }
}
