/*
 * A Label subclass that adds nothing to the base Label.
 */
using Xamarin.Forms;

namespace DeviceApp.View.Controls
{
    public class L001Label : Label
    {
        public L001Label()
        {
        }
    }
}
