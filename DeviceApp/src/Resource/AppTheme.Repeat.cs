/*
 * A XAML resource dictionary, compiled ahead of time, whose constructor loads the resources
 * declared in its markup.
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
            InitializeComponent();
        }
    }
}
