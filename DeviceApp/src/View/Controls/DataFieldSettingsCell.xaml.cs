/*
 * Code-behind for a Xamarin.Forms view whose layout is compiled from XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DataFieldSettingsCell : ContentView
    {
        public DataFieldSettingsCell()
        {
            // Builds the XAML-declared children; without this call the view stays empty.
            InitializeComponent();
        }
    }
}
