using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View
{
    /// <summary>
    /// The busy popup: a spinner over the dimmed page, pushed before a wait and removed by the
    /// code that pushed it.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActiveIndicator : PopupPage
    {
        public ActiveIndicator()
        {
            InitializeComponent();
            BackgroundColor = new Color(0, 0, 0, 0.4);
        }

        /// <summary>
        /// Returning false keeps a tap on the background from closing it.
        /// </summary>
        protected override bool OnBackgroundClicked()
        {
            return false;
        }
    }
}
