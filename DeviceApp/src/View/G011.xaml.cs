/*
 * Code-behind for a wizard page that gives itself a G011ViewModel and forwards its appearing,
 * disappearing and resume events to it, each after the base handler has run.
 */
using DeviceApp.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class G011 : CycleComputerWizardPage
    {
        public G011()
        {
            InitializeComponent();

            // The view model gets a reference to this page, and the lifecycle overrides below rely
            // on BindingContext staying a G011ViewModel.
            this.BindingContext = new G011ViewModel(this);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            (BindingContext as G011ViewModel).OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            (BindingContext as G011ViewModel).OnDisappearing();
        }

        public override void OnResume()
        {
            base.OnResume();

            (BindingContext as G011ViewModel).OnResume();
        }
    }
}
