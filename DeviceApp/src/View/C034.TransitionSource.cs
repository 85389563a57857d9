using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View
{
    public partial class C034 : ControlAppContentPage
    {
        /// <summary>
        /// Identifies the screen that opened C034.
        /// </summary>
        public enum C034TransitionSource
        {
            C033,
            C035,
            // The multi-select sample-pattern choice opened from C033, as C034ViewModel names it.
            C018 = C033,
        }
    }
}
