/*
 * Navigation page that, given a root page, sets white bar text and background and clears that
 * page's back-button title.
 */
using Xamarin.Forms;

namespace DeviceApp.View
{
    public class ControlAppNavigationPage : NavigationPage
    {
        public ControlAppNavigationPage() : base()
        {
        }

        public ControlAppNavigationPage(Page page) : base(page)
        {
            BarTextColor = Color.White;
            BackgroundColor = Color.White;
            NavigationPage.SetBackButtonTitle(page, "");
        }
    }
}
