/*
 * Renders TailEllipsizeLabel as a single-line Android TextView that ends with an ellipsis when
 * cut. It uses the element's font style, zero padding and a FontSize converted from dp to pixels
 * and set in the Px unit. On property changes, a Width change caps the native width at
 * MaximumWidth. Each Text change sets the view's width to the measured width of the new text.
 */
using System.ComponentModel;
using Android.Content;
using Android.Runtime;
using Xamarin.Forms.Platform.Android;

using Xamarin.Forms;
using DeviceApp.View.Controls;
using DeviceApp.ViewModel;
using DeviceApp.Droid.Common;
using Android.Text;

[assembly: ExportRenderer(typeof(DeviceApp.View.Controls.TailEllipsizeLabel), typeof(DeviceApp.Droid.Renderer.TailEllipsizeLabelRenderer))]
namespace DeviceApp.Droid.Renderer
{
    public class TailEllipsizeLabelRenderer : LabelRenderer
    {
        // コンストラクタ
        public TailEllipsizeLabelRenderer (Context context) : base (context)
        {
        }

        protected override void OnElementChanged (ElementChangedEventArgs<Xamarin.Forms.Label> e)
        {
            base.OnElementChanged (e);
            // 省略表示処理
            if (null != this.Control && null != e.NewElement) 
            {
                // This relies on the element being a TailEllipsizeLabel, which the export
                // attribute guarantees for this renderer; otherwise label would be null.
                TailEllipsizeLabel label = e.NewElement as TailEllipsizeLabel;

                // フォントスタイルを適用

                this.Control.Typeface = Utility.ToTypeface(label.FontStyle);

                // 行間を詰める
                this.Control.SetPadding(0, 0, 0, 0);

                // フォントの行間を詰める
                this.Control.SetIncludeFontPadding(false);

                // ellipsizeを設定
                this.Control.Ellipsize = TextUtils.TruncateAt.End;

                // 行数を1行に設定
                this.Control.SetSingleLine();

                // 文字サイズを設定
                Control.SetTextSize(Android.Util.ComplexUnitType.Px, Utility.ConvertDp2Px((float)label.FontSize, this.Context));
            }
        }
        
        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged (sender, e);

            /* Bug対策 2019/12/20
             * ReIn4010で、"00:00:00"という文字が"00"に変わるという不具合への対応。
             * 文字列変更時に、MeasureText(string text)で文字列の幅を測り、ラベルの幅に設定する。
             */

            TailEllipsizeLabel label = sender as TailEllipsizeLabel;

            // A MaximumWidth of 0 means no cap; when set, the cap is reapplied each time the Forms
            // Width property changes.
            if (label.MaximumWidth != 0 && e.PropertyName == "Width")
            {
                // 複数行に切り替わるFormsの機能でのラベル枠調整を抑止
                Control.SetMaxWidth((int)Utility.ConvertDp2Px((float)label.MaximumWidth, this.Context));
            }

            if (e.PropertyName == "Text")
            {
                // ラベルに文字列がセットされたら実行する。
                var text = label.Text ?? string.Empty;
                // The measurement uses the view's own paint, so it reflects the typeface and pixel
                // size set in OnElementChanged; null or empty text measures 0.
                var width = Control.Paint.MeasureText(text);
                // TextView.SetWidth sets both the minimum and the maximum width, so whichever of
                // this call and SetMaxWidth runs last decides the limit.
                Control.SetWidth((int)width);
            }

        }
    }
}
