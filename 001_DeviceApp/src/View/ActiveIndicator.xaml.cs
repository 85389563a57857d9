using DeviceApp.View.Popup;
using Xamarin.Forms;

namespace DeviceApp.View
{
    /// <summary>
    /// The busy popup: ProcessingPopup's spinner over the dimmed page, with no message and no
    /// cancel button, pushed before a wait and removed by the code that pushed it.
    /// </summary>
    public class ActiveIndicator : ProcessingPopup
    {
        public ActiveIndicator() : base(string.Empty, true, false)
        {
            BackgroundColor = new Color(0, 0, 0, 0.4);
        }
    }
}
