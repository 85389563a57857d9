/*
 * Styles the navigation bar and keeps its title readable: on each element change it looks up the
 * toolbar, applies the custom background drawable and listens for child views being added. Any
 * text view added to the toolbar gets a text-changed handler, which squeezes the title
 * horizontally until it fits within 65% of the renderer width. Every layout pass reapplies the
 * background and recentres each text child on the toolbar. The toolbar field links element
 * changes, so the handler attached to one toolbar can be removed before the next is found.
 */
using Android.Content;
using AndroidX.AppCompat.Widget;
using Android.Text;
using Android.Views;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.AppCompat;

[assembly: ExportRenderer(typeof(DeviceApp.View.ControlAppNavigationPage), typeof(DeviceApp.Droid.Renderer.ControlAppNavigationPageRenderer))]
namespace DeviceApp.Droid.Renderer
{
    public class ControlAppNavigationPageRenderer : NavigationPageRenderer
    {
        /// <summary>
        /// Toolbar found on the latest element change, kept so its ChildViewAdded handler can be
        /// detached when the element is replaced.
        /// </summary>
        private AndroidX.AppCompat.Widget.Toolbar toolbar;

        public ControlAppNavigationPageRenderer(Context context) : base(context)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<NavigationPage> e)
        {
            base.OnElementChanged(e);

            if (e.OldElement != null)
            {
                // Detaches from the old toolbar's event before finding the new one.
                toolbar.ChildViewAdded -= ToolbarChildAdded;
            }

            if (e.NewElement != null)
            {
                string title = e.NewElement.Title;


                toolbar = this.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
                // The same background is set again in OnLayout on every layout pass.
                toolbar.Background = this.Context.GetDrawable(Resource.Drawable.toolbar_back);

                // Toolbarに子Viewが追加された時
                toolbar.ChildViewAdded += ToolbarChildAdded;

            }
        }

        /// <summary>
        /// Runs for each view the toolbar adds; only text views get the handler, so later title
        /// changes are refitted.
        /// </summary>
        private void ToolbarChildAdded(object sender, ViewGroup.ChildViewAddedEventArgs e)
        {
            if (e.Child is AppCompatTextView)
            {
                ((AppCompatTextView)e.Child).TextChanged += TextView_TextChanged;
            }
            if (e.Child is TextView)
            {
                ((TextView)e.Child).TextChanged += TextView_TextChanged;
            }
        }

        private void TextView_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            var renderer = sender as TextView;
            // The new text is measured directly, because the view may not yet show it.
            var text = e.Text.ToString();
            AdjustTextScaleX(renderer, text);
        }

        private void AdjustTextScaleX(TextView title, string text)
        {
            // Width 0 means layout has not run; scaling is skipped.
            if (Width == 0) return;

            // The title may use up to 65% of the bar width. Each pass lowers the text scale by
            // 0.04, for example 1.0 to 0.96 to 0.92.
            double w = Width * 0.65;
            // Starts from full scale on each change, so a shorter title can grow back.
            title.ScaleX = 1;

            float scale = title.ScaleX;
            float textWidth = title.Paint.MeasureText(text);
            // Empty text measures 0 and never loops. Extreme widths could push the scale to zero
            // or below.
            while (textWidth >= w)
            {
                scale -= 0.04f;
                title.Paint.TextScaleX = scale;
                textWidth = (int)title.Paint.MeasureText(text);
            }
            // MeasureText honours the paint's TextScaleX but not the view's ScaleX, so the loop
            // measures with the paint and then moves the final scale onto the view. For example,
            // with w = 650 and a 700 px title, the loop passes 0.96 and stops near 0.92, when the
            // measured width first drops below 650.
            title.Paint.TextScaleX = 1;
            title.ScaleX = scale;

        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            base.OnLayout(changed, l, t, r, b);

            // Runs after base layout, so the measured widths used below are already final.
            var toolbar = this.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            toolbar.Background = this.Context.GetDrawable(Resource.Drawable.toolbar_back);

            for (int i = 0; i < toolbar.ChildCount; i++)
            {
                // タイトル
                if (toolbar.GetChildAt(i) is AppCompatTextView)
                {
                    var title = toolbar.GetChildAt(i) as AppCompatTextView;
                    // ずれ補正
                    int titleWidth = title.MeasuredWidth;
                    // For example, a toolbar 1080 wide and a title 301 wide give 540 - 150, so the
                    // title starts at x = 390.
                    float toolbarX = toolbar.MeasuredWidth / 2;
                    float titleWidthH = titleWidth / 2;
                    // Centres the title on the toolbar; integer halving drops odd pixels.
                    title.SetX(toolbarX - titleWidthH);

                }

                // タイトル
                if (toolbar.GetChildAt(i) is TextView)
                {
                    var title = toolbar.GetChildAt(i) as TextView;

                    int titleWidth = title.MeasuredWidth;
                    float toolbarX = toolbar.MeasuredWidth / 2;
                    float titleWidthH = titleWidth / 2;
                    title.SetX(toolbarX - titleWidthH);

                }
            }

        }
    }
}
