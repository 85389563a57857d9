using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class C034 : ControlAppContentPage
    {
        /// <summary>
        /// Identifies the screen that opened C034.
        /// </summary>
        public enum C034TransitionSource
        {
            C033,
            C035,
        }
    }
}
