/*
 * Android renderer for MyListView that, once the platform list exists for a new element, restyles
 * its divider with the line colour resource and a 1 dp height.
 */
using Android.Content;
using DeviceApp.Droid.Common;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(DeviceApp.View.Controls.MyListView), typeof(DeviceApp.Droid.Renderer.MyListViewRenderer))]
namespace DeviceApp.Droid.Renderer
{
    public class MyListViewRenderer : ListViewRenderer
    {
        public MyListViewRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.ListView> e)
        {
            base.OnElementChanged(e);

            Xamarin.Forms.ListView xamarinListView = e.NewElement;

            if (xamarinListView != null)
            {
                Control.Divider = new Android.Graphics.Drawables.ColorDrawable(Context.Resources.GetColor(Resource.Color.line));
                // The int cast truncates, e.g. density 2.625 gives 2 px.
                Control.DividerHeight = (int)(Utility.ConvertDp2Px(1, Context));
            }
        }
    }
}
