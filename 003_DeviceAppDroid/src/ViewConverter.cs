using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace DeviceApp.Droid
{
    class ViewConverter
    {
        public static Android.Views.ViewGroup ConvertFormsToNative(Xamarin.Forms.View view, Rectangle size)
        {
            // Obtains the renderer's native view before laying out the Forms view, so the layout
            // is applied to a view that already has a renderer.
            var nativeView = RendererFactory.GetRenderer(view).View;

            view.Layout(size);

            return (Android.Views.ViewGroup)nativeView;
        }
    }
}
