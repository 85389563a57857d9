/*
 * Draws a single-text header with two stacked SkiaSharp canvases over a hidden Label that is kept
 * only for its measured width. Changing LabelText or FontSize updates the hidden Label and
 * requests a new measure, and LayoutChildren then gives the Label its natural width. Both paint
 * handlers call CalcTextScaleX, so the slanted dark background and the text drawn on top of it
 * shrink horizontally by the same factor when the text would overflow the cell.
 */
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace DeviceApp.View.DataFieldLayouts
{
    /// <summary>
    /// SKCanvasViewによってタイトルラベルをカスタム表示する
    /// </summary>
    class DataFieldLayoutCellHeader : AbsoluteLayout
    {
        public static readonly BindableProperty LabelTextProperty =
            BindableProperty.Create(nameof(LabelText), typeof(string), typeof(DataFieldLayoutCellHeader), default(string), BindingMode.TwoWay, null, (bindable, oldValue, newValue) =>
            {
                var self = (DataFieldLayoutCellHeader)bindable;
                // The hidden Label gets the raw text so its laid-out width follows the header
                // text; the measure request makes LayoutChildren run again.
                self.label.Text = (string)newValue;
                self.InvalidateMeasure();
            });

        public static readonly BindableProperty FontSizeProperty =
            BindableProperty.Create(nameof(FontSize), typeof(double), typeof(DataFieldLayoutCellHeader), 14d, BindingMode.TwoWay, null, (bindable, oldValue, newValue) =>
            {
                var self = (DataFieldLayoutCellHeader)bindable;
                self.label.FontSize = (double)newValue;
                self.InvalidateMeasure();
            });

        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(DataFieldLayoutCellHeader), Color.White, BindingMode.TwoWay, null, (bindable, oldValue, newValue) =>
            {
                var self = (DataFieldLayoutCellHeader)bindable;
                // Colour does not affect width, so only the two surfaces are repainted.
                self.sKCanvasBgView.InvalidateSurface();
                self.sKCanvasView.InvalidateSurface();
            });

        /// <summary>
        /// Always 1 here, so the 2-pixel offsets used in drawing are not scaled.
        /// </summary>
        private readonly float deviceDensity = 1.0f;
        private readonly Label label = null;
        private readonly SKCanvasView sKCanvasView = null;
        private readonly SKCanvasView sKCanvasBgView = null;
        private readonly SKTypeface skTypeface = null;

        public DataFieldLayoutCellHeader()
        {
            // The hidden Label only measures the text; the canvases draw it.
            label = new Label { IsVisible = false, FontSize = FontSize };
            // The background canvas goes into Children first so the text canvas paints over it.
            sKCanvasBgView = new SKCanvasView();
            sKCanvasBgView.PaintSurface += SKCanvasView_Bg_PaintSurface;
            sKCanvasView = new SKCanvasView();
            sKCanvasView.PaintSurface += SKCanvasView_PaintSurface;
            Children.Add(label);
            Children.Add(sKCanvasBgView);
            Children.Add(sKCanvasView);
        }

        /// <summary>
        /// 取得用のTextプロパティ
        /// </summary>
        public string Text => LabelText;

        /// <summary>
        /// Canvasで表示したいテキスト
        /// </summary>
        public string LabelText
        {
            get
            {
                return (string)GetValue(LabelTextProperty);
            }
            set
            {
                SetValue(LabelTextProperty, value);
            }
        }

        /// <summary>
        /// Canvas上のテキスト表示のサイズ
        /// </summary>
        [TypeConverter(typeof(FontSizeConverter))]
        public double FontSize
        {
            get
            {
                return (double)GetValue(FontSizeProperty);
            }
            set
            {
                SetValue(FontSizeProperty, value);
            }
        }

        /// <summary>
        /// TextColor
        /// </summary>
        public Color TextColor
        {
            get
            {
                return (Color)GetValue(TextColorProperty);
            }
            set
            {
                SetValue(TextColorProperty, value);
            }
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // The hidden Label is laid out at its natural width; CalcTextScaleX reads that width,
            // and both canvases fill the cell.
            SizeRequest size = label.Measure(-1, height);
            label.Layout(new Rectangle(0, 0, size.Request.Width, height));
            sKCanvasView.Layout(new Rectangle(0, 0, width, height));
            sKCanvasBgView.Layout(new Rectangle(0, 0, width, height));
        }

        /// <summary>
        /// xスケールを計算してを返却する
        /// </summary>
        private float CalcTextScaleX()
        {
            //　描画領域計算
            float clientWidth = (float)this.Width;
            // The measured text width gets 9.5 added, plus 3 more on Android, and the scale drops
            // below 1 only when this total is wider than the cell. With a Label width of 120 in a
            // 100-wide cell, the scale is 100 / 129.5 ≈ 0.772 on iOS and 100 / 132.5 ≈ 0.755 on
            // Android; a 50-wide Label keeps 1.
            float option_symbol_width = 9.5f;
            float labelTextWidth = (float)label.Width + option_symbol_width;

            // Androidでは右にける余白を空ける
            if (Device.RuntimePlatform == Device.Android)
            {
                labelTextWidth = labelTextWidth + 3;
            }

            // スケール値計算
            float textScaleX = 1.0f;
            if (labelTextWidth > clientWidth)
            {
                textScaleX = clientWidth / labelTextWidth;
            }
            return textScaleX;
        }

        private void SKCanvasView_Bg_PaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            SKImageInfo info = e.Info;
            SKCanvas canvas = e.Surface.Canvas;
            canvas.Clear();

            // Unlike the compound header, this handler has no check for empty text: a null or
            // empty LabelText measures 0 wide, so a small slanted tab is still drawn.
            float textScaleX = CalcTextScaleX();

            using (var bgpaint = CreateBgPaint())
            using (var textPaint = CreateLabelPaint(textScaleX))
            using (var path = new SKPath())
            {
                // Measuring with the same scaled paint as the front canvas keeps the shape's edge
                // matched to the drawn text.
                float textWidth = textPaint.MeasureText(LabelText ?? "");

                path.MoveTo(0, 0);
                // A trapezoid whose top edge runs half the surface height past the bottom edge.
                // With a text width of 0 and a height of 20, the top ends at 12 and the bottom at
                // 2.
                path.LineTo(2 * deviceDensity + textWidth + info.Height / 2, 0);
                path.LineTo(2 * deviceDensity + textWidth, info.Height);
                path.LineTo(0, info.Height);
                path.Close();
                canvas.DrawPath(path, bgpaint);
            }
        }

        private void SKCanvasView_PaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            SKImageInfo info = e.Info;
            SKCanvas canvas = e.Surface.Canvas;
            canvas.Clear();

            float textScaleX = CalcTextScaleX();

            using (var paint = CreateLabelPaint(textScaleX))
            {
                // This fixed colour replaces TextColor from CreateLabelPaint, so TextColor changes
                // only cause a repaint.
                paint.Color = Xamarin.Forms.Color.FromHex("#FFFFFF").ToSKColor();
                paint.TextAlign = SKTextAlign.Left;

                float xText = 2 * deviceDensity;
                // The baseline is raised by the descent so descenders stay inside the surface.
                float yText = info.Height - paint.FontMetrics.Descent;
                canvas.DrawText(LabelText ?? "", xText, yText, paint);
            }
        }

        /// <summary>
        /// No TextAlign is set, so SkiaSharp's default alignment applies until a caller sets one.
        /// </summary>
        private SKPaint CreateLabelPaint(float textScaleX)
        {
            return new SKPaint
            {
                TextSize = (float)FontSize * deviceDensity,
                TextScaleX = textScaleX,
                Color = TextColor.ToSKColor(),
                IsAntialias = true,
                Typeface = skTypeface
            };
        }

        private SKPaint CreateBgPaint()
        {
            return new SKPaint
            {
                Style = SKPaintStyle.StrokeAndFill,
                Color = Xamarin.Forms.Color.FromHex("444444").ToSKColor(),
                StrokeWidth = 1
            };
        }
    }
}
