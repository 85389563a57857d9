/*
 * Renders MenuItemView as a plain Android View whose tap and long press both call the element's
 * OnLongPress. The native view is created only when no control exists yet, but the handlers are
 * attached on every OnElementChanged call.
 */
using Android.Content;
using Android.Views;
using DeviceApp.View.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(DeviceApp.View.Controls.MenuItemView), typeof(DeviceApp.Droid.MenuItemViewRenderer))]
namespace DeviceApp.Droid
{
    class MenuItemViewRenderer : ViewRenderer<MenuItemView, Android.Views.View>
    {
        private Android.Views.View menuView;

        public MenuItemViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<MenuItemView> e)
        {
            base.OnElementChanged(e);

            if (this.Control == null)
            {
                menuView = new Android.Views.View(base.Context);
                SetNativeControl(menuView);
            }

            MenuItemView menuItems = Element;
            // Both events share MenuView_Click, so a short tap also triggers OnLongPress.
            menuView.LongClick += MenuView_Click;
            menuView.Click += MenuView_Click;
        }

        private void MenuView_Click(object sender, System.EventArgs e)
        {
            MenuItemView menuItems = Element;
            menuItems.OnLongPress();
        }
    }
}
