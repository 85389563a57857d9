/*
 * Applies the CustomLabel look to the native Android TextView: its typeface from FontStyle, no
 * padding or extra font padding, a font size given in dp and converted to px, and added line
 * spacing. Label line-break modes that do not wrap are turned into a single line with TextView
 * ellipsizing, using ConvertTo to choose where the text is cut. Styling runs only when both the
 * native control and a new element exist, so detaching an element leaves the control unchanged.
 */
using Android.Content;
using Android.Text;
using Android.Util;
using DeviceApp.View.Controls;
using DeviceApp.Droid.Common;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(DeviceApp.View.Controls.CustomLabel), typeof(DeviceApp.Droid.CustomLabelRenderer))]
namespace DeviceApp.Droid
{
    public class CustomLabelRenderer : LabelRenderer
    {
        public CustomLabelRenderer(Context context) : base(context) { }
        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Label> e)
        {
            base.OnElementChanged(e);
            // Without this guard, detaching an element (NewElement null) would dereference a
            // missing label.
            if (Control != null && e.NewElement != null)
            {
                // This assumes the element is a CustomLabel. Any other Label would give null here.
                CustomLabel l = e.NewElement as CustomLabel;
                CustomLabel.FONT_STYLE fontStyle = l.FontStyle;
                /// フォント
                Control.Typeface = Utility.ToTypeface(l.FontStyle);
                /// ラベルの上下左右の余白を無くす
                Control.SetPadding(0, 0, 0, 0);
                /// ラベルの上下の見えない余白を無くす
                Control.SetIncludeFontPadding(false);

                /// フォントサイズ
                Control.SetTextSize(ComplexUnitType.Px, Utility.ConvertDp2Px(l.FontSize, Context));
                /// 行間
                Control.SetLineSpacing(10, 1);
                
                /// １行で上限を超えていたら末尾を省略する
                switch (l.LineBreakMode)
                {
                    // All four modes force a single line. WordWrap and CharacterWrap fall through
                    // and keep the default multiline wrapping.
                    case Xamarin.Forms.LineBreakMode.NoWrap:
                    case Xamarin.Forms.LineBreakMode.HeadTruncation:
                    case Xamarin.Forms.LineBreakMode.MiddleTruncation:
                    case Xamarin.Forms.LineBreakMode.TailTruncation:
                        // SetSingleLine runs before Ellipsize so the truncation applies to a
                        // one-line layout.
                        Control.SetSingleLine();
                        // For example, TailTruncation maps to TruncateAt.End, so text that is too
                        // long loses its tail behind an ellipsis.
                        Control.Ellipsize = ConvertTo(l.LineBreakMode);
                        break;
                }
            }
        }

        private static TextUtils.TruncateAt ConvertTo(Xamarin.Forms.LineBreakMode mode)
        {
            switch (mode)
            {
                case Xamarin.Forms.LineBreakMode.HeadTruncation:
                    return TextUtils.TruncateAt.Start;
                case Xamarin.Forms.LineBreakMode.TailTruncation:
                    return TextUtils.TruncateAt.End;
                case Xamarin.Forms.LineBreakMode.MiddleTruncation:
                    return TextUtils.TruncateAt.Middle;
                case Xamarin.Forms.LineBreakMode.NoWrap:
                    // NoWrap cuts the text off without an ellipsis.
                    return null;
                // Only WordWrap and CharacterWrap reach here, and OnElementChanged never passes
                // them, so this End result is not used by the renderer.
                default:
                    return TextUtils.TruncateAt.End;
            }
        }
    }
}
