/*
 * Gives CustomMenuButton a plain, empty native Android view; this renderer sets up no drawing and
 * no touch or click handling.
 */
using System;
using Android.Views;
using DeviceApp.View.Controls;
using DeviceApp.Droid.Common;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = Xamarin.Forms.Color;

[assembly: ExportRenderer(typeof(DeviceApp.View.Controls.CustomMenuButton), typeof(DeviceApp.Droid.Renderer.CustomMenuButtonRenderer))]
namespace DeviceApp.Droid.Renderer
{
    class CustomMenuButtonRenderer : ViewRenderer<CustomMenuButton, Android.Views.View>
    {
        private Android.Views.View buttonView;
        public CustomMenuButtonRenderer(Android.Content.Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<CustomMenuButton> e)
        {
            base.OnElementChanged(e);

            // Control is null only on the first element change; later element changes keep using
            // the same native view.
            if (Control == null)
            {
                buttonView = new global::Android.Views.View(Context);
                SetNativeControl(buttonView);
            }
        }

        /// <summary>
        /// Not attached to any event here, so taps do not reach OnButtonTapped.
        /// </summary>
        private void ButtonView_Click(object sender, System.EventArgs e)
		{
            CustomMenuButton element = Element;
            // Reads Element when it runs, so it forwards to the element attached at that moment.
            element.OnButtonTapped();
		}
    }
}
