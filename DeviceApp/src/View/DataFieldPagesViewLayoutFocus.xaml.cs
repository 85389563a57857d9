/*
 * Code-behind for a XAML content view, compiled at build time, with no logic of its own.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DataFieldPagesViewLayoutFocus : ContentView
    {
        public DataFieldPagesViewLayoutFocus()
        {
            // Builds the children declared in the XAML; skipping this leaves the view empty.
            InitializeComponent();
        }
    }
}
