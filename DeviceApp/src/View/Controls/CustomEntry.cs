/*
 * Entry styled as black 13-point text on a light grey field of height 29, with a NoneBorder flag
 * stored as a bindable property that has no change callback.
 */
using Xamarin.Forms;

namespace DeviceApp.View.Controls
{
    public class CustomEntry : Entry
    {
        public static readonly BindableProperty NoneBorderProperty =
            BindableProperty.Create("NoneBorder",
            typeof(bool), typeof(CustomEntry),
            defaultValue: false);

        public bool NoneBorder
        {
            get => (bool)base.GetValue(NoneBorderProperty);
            set => base.SetValue(NoneBorderProperty, value);
        }

        public CustomEntry()
        {
            TextColor = Color.Black;
            BackgroundColor = Color.FromRgb(240, 240, 240);
            FontSize = 13;
            HeightRequest = 29;
            // Centres the field vertically in the space its parent gives it.
            VerticalOptions = LayoutOptions.Center;
        }
    }
}
