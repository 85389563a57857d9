/*
 * Label that defaults to regular weight, 13-point dark grey text and start alignment, with a
 * FontStyle bindable property holding one of four weights.
 */
using Xamarin.Forms;

namespace DeviceApp.View.Controls
{
    public class CustomLabel : Label
    {
        public enum FONT_STYLE
        {
            Regular,
            Light,
            Medium,
            Bold
        }

        public static readonly BindableProperty FontStyleProperty =
            BindableProperty.Create("FontStyle",
            typeof(FONT_STYLE), typeof(CustomLabel),
            defaultValue: FONT_STYLE.Regular);

        public FONT_STYLE FontStyle
        {
            get => (FONT_STYLE)base.GetValue(FontStyleProperty);
            set => base.SetValue(FontStyleProperty, value);
        }

        /// <summary>
        /// Regular weight, 13-point dark grey text by default. A LineHeight of -1 leaves line
        /// spacing unset.
        /// </summary>
        public CustomLabel()
        {
            FontStyle = FONT_STYLE.Regular;
            HorizontalOptions = LayoutOptions.Start;
            LineHeight = -1;
            FontSize = 13;
            // Alpha FF, then 50 for each colour channel, gives opaque grey (80, 80, 80), the same
            // as CustomButton's default text colour.
            TextColor = Color.FromHex("#FF505050");
        }
    }
}
