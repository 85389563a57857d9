/*
 * Wizard page that builds its view model from the page's own Navigation and passes each appearing
 * and disappearing on to that view model's attach and detach calls.
 */
using DeviceApp.Common;
using DeviceApp.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class C024 : CycleComputerWizardPage
    {
        public C024()
        {
            InitializeComponent();
            // OnAppearing and OnDisappearing cast BindingContext back to C024ViewModel, so it must
            // stay this object.
            BindingContext = new C024ViewModel(Navigation);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            (BindingContext as C024ViewModel).OnAttachView();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            (BindingContext as C024ViewModel).OnDetachView();
        }
    }
}
