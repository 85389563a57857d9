/*
 * Gets the Android renderer for a Forms view, lays out the Forms view at the given rectangle, and
 * returns its native view sized in pixels for hosting in a native layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace DeviceApp.Droid
{
    class ViewConverter
    {
        public static Android.Views.ViewGroup ConvertFormsToNative(Xamarin.Forms.View view, Rectangle size)
        {
            var renderer = RendererFactory.GetRenderer(view);
            var nativeView = renderer.View;

            view.Layout(size);

            // The size is in Forms units; the native layout parameters take pixels.
            var context = nativeView.Context;
            // ToPixels multiplies by the display density; for example, a width of 100 at density 3
            // becomes 300 px.
            nativeView.LayoutParameters = new Android.Views.ViewGroup.LayoutParams((int)context.ToPixels(size.Width), (int)context.ToPixels(size.Height));
            // The tracker, when present, pushes the new layout to the native view.
            renderer.Tracker?.UpdateLayout();

            // The cast requires the renderer's native view to be a ViewGroup.
            return (Android.Views.ViewGroup)nativeView;
        }
    }
}
