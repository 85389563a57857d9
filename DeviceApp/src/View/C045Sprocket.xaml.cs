/*
 * Builds the page from compiled XAML, then binds it to a view model created from the passed gear
 * config.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class C045Sprocket : ControlAppContentPage
    {
        public C045Sprocket(Model.CycleComputer.Config.Bikes.BikeGearConfig c)
        {
            InitializeComponent();

            BindingContext = new ViewModel.C045SprocketViewModel(c);
        }
    }
}
