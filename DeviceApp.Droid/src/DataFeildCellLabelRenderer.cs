/*
 * Renders DataFeildCellLabel as an Android text view with a bold font from assets, no padding and
 * a font size converted from dp to pixels. OnElementChanged applies the full style once both a
 * native control and a new element exist. OnElementPropertyChanged then reapplies only the size
 * when FontSize changes. Truncating line-break modes force a single line, and ConvertTo picks
 * where the ellipsis goes.
 */
using System.ComponentModel;
using Android.Content;
using Android.Text;
using DeviceApp.Droid.Common;
using DeviceApp.View.DataFieldLayouts;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(DeviceApp.View.DataFieldLayouts.DataFeildCellLabel), typeof(DeviceApp.Droid.DataFeildCellLabelRenderer))]
namespace DeviceApp.Droid
{
    public class DataFeildCellLabelRenderer : LabelRenderer
    {
        public DataFeildCellLabelRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);

            // When the element is detached, NewElement is null, so the control keeps its current
            // style.
            if (this.Control != null && e.NewElement != null)
            {
                DataFeildCellLabel formsLabel = e.NewElement as DataFeildCellLabel;
                // The font is loaded from assets each time the element changes.
                this.Control.Typeface = Android.Graphics.Typeface.CreateFromAsset(Context.Assets, "Roboto-Bold.ttf");

                // Padding Setting
                this.Control.SetPadding(0, 0, 0, 0);
                // Turning off font padding as well as view padding lets the text box fit the
                // glyphs tightly.
                this.Control.SetIncludeFontPadding(false);

                // FontSize Setting
                this.Control.SetTextSize(Android.Util.ComplexUnitType.Px, (float)Utility.ConvertDp2Px(formsLabel.FontSize, Context));
                // Adds 10 extra pixels between lines, while the multiplier of 1 keeps the normal
                // line height.
                this.Control.SetLineSpacing(10, 1);

                // Ellipsize
                if (formsLabel.LineBreakMode == LineBreakMode.NoWrap || formsLabel.LineBreakMode == LineBreakMode.HeadTruncation ||
                    formsLabel.LineBreakMode == LineBreakMode.MiddleTruncation || formsLabel.LineBreakMode == LineBreakMode.TailTruncation)
                {
                    // Word and character wrap skip this block, so the control's line settings stay
                    // as they are.
                    this.Control.SetSingleLine();
                    this.Control.Ellipsize = ConvertTo(formsLabel.LineBreakMode);
                }
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == nameof(Label.FontSize))
            {
                var formsLabel = sender as DataFeildCellLabel;

                // Uses the same dp-to-pixel conversion as OnElementChanged, so a later size change
                // matches the first render.
                this.Control.SetTextSize(Android.Util.ComplexUnitType.Px, (float)Utility.ConvertDp2Px(formsLabel.FontSize, Context));
            }
        }

        private static TextUtils.TruncateAt ConvertTo(LineBreakMode mode)
        {
            switch (mode)
            {
                case LineBreakMode.HeadTruncation:
                    return TextUtils.TruncateAt.Start;
                case LineBreakMode.TailTruncation:
                    return TextUtils.TruncateAt.End;
                case LineBreakMode.MiddleTruncation:
                    return TextUtils.TruncateAt.Middle;
                default:
                    // NoWrap and any other mode are cut at the end.
                    return TextUtils.TruncateAt.End;
            }
        }
    }
}
