/*
 * Tabbed page subclass with only the base constructor.
 */
using Xamarin.Forms;

namespace DeviceApp.View
{
    public class ControlAppTabbedPage : TabbedPage
    {
        public ControlAppTabbedPage() : base()
        {
        }
    }
}
