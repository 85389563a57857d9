/*
 * A CustomLabel preset to center its text both ways, fill and expand vertically, and cut
 * overflowing text at the end.
 */
using Xamarin.Forms;

namespace DeviceApp.View.Controls
{
    public class TailEllipsizeLabel : CustomLabel
    {
        /// <summary>
        /// Bindable int that defaults to 0 and is exposed through MaximumWidth.
        /// </summary>
        public static readonly BindableProperty MaximumWidthProperty = BindableProperty.Create("MaximumWidth", typeof(int), typeof(TailEllipsizeLabel), 0);

        public int MaximumWidth
        {
            get { return (int)GetValue(MaximumWidthProperty); }
            set { SetValue(MaximumWidthProperty, value); }
        }

        public TailEllipsizeLabel()
        {
            FontStyle = FONT_STYLE.Regular;
            HorizontalOptions = LayoutOptions.CenterAndExpand;
            HorizontalTextAlignment = TextAlignment.Center;
            VerticalOptions = LayoutOptions.FillAndExpand;
            VerticalTextAlignment = TextAlignment.Center;
            // TailTruncation keeps the text on one line and ends it with an ellipsis when it
            // overflows the available width.
            LineBreakMode = LineBreakMode.TailTruncation;
        }
    }
}
