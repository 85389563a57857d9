using DeviceApp.ViewModel;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View
{
    /// <summary>
    /// Training alert settings; every change is synced to the cycle computer by the view model.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class C049 : ControlAppContentPage
    {
        public C049()
        {
            InitializeComponent();
            BindingContext = new C049ViewModel();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            (BindingContext as C049ViewModel).OnAttachView();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            (BindingContext as C049ViewModel).OnDetachView();
        }
    }
}
