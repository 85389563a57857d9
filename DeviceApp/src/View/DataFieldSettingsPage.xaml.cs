/*
 * Gives settings pages helpers that scroll a shared list view to an item and clear its selection;
 * subclasses must assign listView before calling them.
 */
using DeviceApp.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View
{
    public class DataFieldSettingsPage : ControlAppContentPage
    {
        protected ListView listView;

        protected void ScrollTo(object item, ScrollToPosition position, bool animated)
        {
            listView.ScrollTo(item, position, animated);
        }

        protected void ListViewSelectedItemNull()
        {
            listView.SelectedItem = null;
        }
    }
}
