/*
 * Backs a XAML resource dictionary that is compiled at build time and filled when constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.Resource
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppTheme : ResourceDictionary
    {
        public AppTheme()
        {
            // Without this call, the dictionary stays empty.
            InitializeComponent();
        }
    }
}
