/*
 * Wizard page that builds a new C019ViewModel around its navigation each time it appears and
 * passes appear and disappear events on to it.
 */
namespace DeviceApp.View {
    using Xamarin.Forms;
    
    
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class C019 : CycleComputerWizardPage {
        
        public C019() {
            this.InitializeComponent();
        }
        
        protected override void OnAppearing() {
            base.OnAppearing();
            // Each appearance replaces the earlier view model, so the later OnDisappearing call
            // reaches the instance this call created.
            this.BindingContext = new global::DeviceApp.ViewModel.C019ViewModel(this.Navigation);
            (this.BindingContext as global::DeviceApp.ViewModel.C019ViewModel).OnAppearing();
        }
        
        protected override void OnDisappearing() {
            base.OnDisappearing();
            (this.BindingContext as global::DeviceApp.ViewModel.C019ViewModel).OnDisappearing();
        }
    }
}
