/*
 * Code-behind for a compiled XAML wizard page that builds its view model from the page's
 * navigation and hands the page's show and hide events to it.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.BLE.Abstractions.EventArgs;
using Plugin.BLE.Abstractions.Contracts;

namespace DeviceApp.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class C021 : CycleComputerWizardPage
    {
        public C021()
        {
            InitializeComponent();
            BindingContext = new ViewModel.C021ViewModel(this.Navigation);
        }

        /// <summary>
        /// Assumes BindingContext still holds the view model set in the constructor.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            (this.BindingContext as ViewModel.C021ViewModel).OnAttachView();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            (this.BindingContext as ViewModel.C021ViewModel).OnDetachView();
        }
    }
}
