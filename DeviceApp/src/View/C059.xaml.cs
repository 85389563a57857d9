/*
 * Wizard page that binds its compiled XAML to a C059ViewModel given this page's navigation.
 */
using DeviceApp.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class C059 : CycleComputerWizardPage
    {
        public C059()
        {
            InitializeComponent();
            // Navigation is passed in so the view model can push or pop pages itself.
            BindingContext = new C059ViewModel(Navigation);
        }
    }
}
