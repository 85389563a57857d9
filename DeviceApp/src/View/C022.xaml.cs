using DeviceApp.ViewModel;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View
{
    /// <summary>
    /// Setup step after the bike: set up the sensors now (C023) or go on to the data fields
    /// (C059).
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class C022 : CycleComputerWizardPage
    {
        public C022()
        {
            InitializeComponent();
            BindingContext = new C022ViewModel(Navigation);
        }
    }
}
