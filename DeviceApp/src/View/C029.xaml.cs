/*
 * Code-behind page that creates a C029ViewModel with this page's Navigation, binds it as
 * BindingContext, then calls its OnAttachView each time the page appears.
 */
using DeviceApp.ViewModel;
using Xamarin.Auth;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class C029 : CycleComputerWizardPage
	{
		public C029 ()
		{
			InitializeComponent ();

            C029ViewModel viewModel = new C029ViewModel(this.Navigation);
            this.BindingContext = viewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            var pagedown_model = BindingContext as C029ViewModel;
            // This relies on BindingContext still holding the C029ViewModel set in the
            // constructor.
            pagedown_model.OnAttachView();
        }

    }
}
