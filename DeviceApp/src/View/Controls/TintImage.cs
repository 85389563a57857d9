/*
 * An Image with a bindable TintColor that defaults to Color.Default; this class stores the color
 * but does not apply it itself.
 */
using Xamarin.Forms;

namespace DeviceApp.View.Controls
{
    public class TintImage : Image
    {
        public static readonly BindableProperty TintColorProperty = BindableProperty.Create("TintColor", typeof(Color), typeof(TintImage), Color.Default);

        public Color TintColor
        {
            get { return (Color)GetValue(TintColorProperty); }
            set { SetValue(TintColorProperty, value); }
        }
    }
}
