/*
 * Button with a fixed default size, font and flat square look. It adds three bindable properties
 * for text colour, background colour and line break mode.
 */
using Xamarin.Forms;

namespace DeviceApp.View.Controls
{
    public class CustomButton : Button
    {
        /// <summary>
        /// These three properties have no change callbacks, so setting one only stores its value.
        /// The defaults are dark grey text (80, 80, 80) on a light grey background (240, 240, 240).
        /// </summary>
        public static readonly BindableProperty CustomTextColorProperty =
            BindableProperty.Create("CustomTextColor",
            typeof(Color), typeof(CustomButton),
            defaultValue: Color.FromRgb(80, 80, 80));

        public Color CustomTextColor
        {
            get => (Color)base.GetValue(CustomTextColorProperty);
            set => base.SetValue(CustomTextColorProperty, value);
        }

        public static readonly BindableProperty CustomBackgroundColorProperty =
           BindableProperty.Create("CustomBackgroundColor",
           typeof(Color), typeof(CustomButton),
           defaultValue: Color.FromRgb(240, 240, 240));

        public Color CustomBackgroundColor
        {
            get => (Color)base.GetValue(CustomBackgroundColorProperty);
            set => base.SetValue(CustomBackgroundColorProperty, value);
        }

        public static readonly BindableProperty CustomLineBreakModeProperty =
           BindableProperty.Create("CustomLineBreakMode",
           typeof(LineBreakMode), typeof(CustomButton),
           defaultValue: LineBreakMode.TailTruncation);

        public LineBreakMode CustomLineBreakMode
        {
            get => (LineBreakMode)base.GetValue(CustomLineBreakModeProperty);
            set => base.SetValue(CustomLineBreakModeProperty, value);
        }

        public CustomButton()
        {
            // Fixed 353 by 29 size, 13-point font, no corner rounding and no border.
            WidthRequest = 353;
            HeightRequest = 29;
            FontSize = 13;
            CornerRadius = 0;
            BorderWidth = 0;
        }
    }
}
