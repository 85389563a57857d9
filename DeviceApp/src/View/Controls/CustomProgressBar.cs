/*
 * A Xamarin.Forms ProgressBar subclass that adds nothing beyond the base constructor.
 */
using Xamarin.Forms;

namespace DeviceApp.View.Controls
{
    public class CustomProgressBar : ProgressBar
    {
        public CustomProgressBar() : base()
        {
        }
    }
}
