/*
 * A ListView preset with uneven row heights, a white background, no margin, and empty header and
 * footer stacks; separators appear in a resource color on iOS and are hidden on other platforms.
 */
using Xamarin.Forms;

namespace DeviceApp.View.Controls
{
    public class MyListView : ListView
    {
        public MyListView()
        {
            SeparatorVisibility = Device.RuntimePlatform == Device.iOS ? SeparatorVisibility.Default : SeparatorVisibility.None;
            HasUnevenRows = true;
            SeparatorColor = Device.RuntimePlatform == Device.iOS ? App.MyResources.Color("c004") : Color.Transparent;
            Header = new StackLayout() { Spacing = 0 };
            Footer = new StackLayout() { Spacing = 0 };
            Margin = 0;
            BackgroundColor = Color.White;
        }
    }
}
