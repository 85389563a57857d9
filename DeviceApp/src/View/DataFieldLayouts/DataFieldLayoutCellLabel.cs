/*
 * Draws one line of text on a SkiaSharp canvas, fitted to the cell, with a hidden Label used only
 * to measure it. OnMeasure reports the Label's natural size, so the cell asks for exactly as much
 * room as the text needs. At paint time the font is scaled from layout units to surface pixels,
 * and it is squeezed horizontally by the ratio of the canvas width to the Label width. It is then
 * drawn at the start, centre or end, following HorizontalTextAlignment.
 */
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using Xamarin.Forms;

namespace DeviceApp.View.DataFieldLayouts
{
    /// <summary>
    /// カスタム描画用項目
    /// </summary>
    [ContentProperty("Text")]
    class DataFieldLayoutCellLabel : AbsoluteLayout
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(DataFieldLayoutCellLabel), default(string), BindingMode.TwoWay, null, (bindable, oldValue, newValue) =>
            {
                var self = (DataFieldLayoutCellLabel)bindable;
                // The hidden Label mirrors the text so that its measured size drives both
                // OnMeasure and the horizontal squeeze.
                self.label.Text = (string)newValue;
                self.InvalidateMeasure();
            });

        public static readonly BindableProperty FontSizeProperty =
            BindableProperty.Create(nameof(FontSize), typeof(double), typeof(DataFieldLayoutCellLabel), 14d, BindingMode.TwoWay, null, (bindable, oldValue, newValue) =>
            {
                var self = (DataFieldLayoutCellLabel)bindable;
                self.label.FontSize = (double)newValue;
                self.InvalidateMeasure();
            });

        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(DataFieldLayoutCellLabel), Color.White, BindingMode.TwoWay, null, (bindable, oldValue, newValue) =>
            {
                var self = (DataFieldLayoutCellLabel)bindable;
                // Colour and alignment do not change the size, so these callbacks only repaint.
                self.sKCanvasView.InvalidateSurface();
            });

        public static readonly BindableProperty HorizontalTextAlignmentProperty =
            BindableProperty.Create(nameof(HorizontalTextAlignment), typeof(TextAlignment), typeof(DataFieldLayoutCellLabel), TextAlignment.Start, BindingMode.TwoWay, null, (bindable, oldValue, newValue) =>
            {
                var self = (DataFieldLayoutCellLabel)bindable;
                self.sKCanvasView.InvalidateSurface();
            });

        private readonly Label label = null;
        private readonly SKCanvasView sKCanvasView = null;
        private readonly SKTypeface skTypeface = null;

        public DataFieldLayoutCellLabel()
        {
            // The hidden Label only measures the text; the canvas draws it.
            label = new Label { IsVisible = false, FontSize = FontSize };
            sKCanvasView = new SKCanvasView();
            sKCanvasView.PaintSurface += SKCanvasView_PaintSurface;
            Children.Add(label);
            Children.Add(sKCanvasView);
        }

        /// <summary>
        /// Canvasで表示したいテキスト
        /// </summary>
        public string Text
        {
            get
            {
                return (string)GetValue(TextProperty);
            }
            set
            {
                SetValue(TextProperty, value);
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

        /// <summary>
        /// Canvasで描く文字テキストの水平位置オプション
        /// </summary>
        public TextAlignment HorizontalTextAlignment
        {
            get
            {
                return (TextAlignment)GetValue(HorizontalTextAlignmentProperty);
            }
            set
            {
                SetValue(HorizontalTextAlignmentProperty, value);
            }
        }

        protected override Xamarin.Forms.SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            // The cell requests the natural text size, not the width offered by its parent.
            return label.Measure(-1, heightConstraint);
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            SizeRequest size = label.Measure(-1, height);
            // The hidden Label is never narrower than the cell, so on iOS the squeeze factor is at
            // most 1: text narrower than the cell keeps scale 1, while 150-wide text in a 100-wide
            // cell gets about 0.667.
            label.Layout(new Rectangle(0, 0, Math.Max(size.Request.Width, width), height));
            sKCanvasView.Layout(new Rectangle(0, 0, width, height));
        }

        private void SKCanvasView_PaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            SKImageInfo info = e.Info;
            SKCanvas canvas = e.Surface.Canvas;
            canvas.Clear();

            //  描画用ズームサイズ取得　width(cs) : width(df) = zoom : 1
            float scaleY = info.Height / (float)sKCanvasView.Height;
            // Outside iOS, 3 is added to the Label width, so a 100-wide cell with 150-wide text
            // gives 100 / 153 ≈ 0.654 instead of 0.667.
            float scaleX = (Device.RuntimePlatform == Device.iOS) ? (float)(sKCanvasView.Width / label.Width) : (float)(sKCanvasView.Width / (label.Width + 3));


            using (var paint = CreatePaint(scaleY, scaleX))
            {
                float x = 0;
                // The baseline is raised by the descent so descenders fit inside the surface.
                float y = info.Height - paint.FontMetrics.Descent;

                // The x position is the anchor for the paint's TextAlign from ToSKTextAlign, so
                // Center draws the text centred on the middle and End draws it ending at the right
                // edge.
                switch (HorizontalTextAlignment)
                {
                    case TextAlignment.Start:
                        x = 0;
                        break;
                    case TextAlignment.Center:
                        x = info.Width / 2f;
                        break;
                    case TextAlignment.End:
                        x = info.Width;
                        break;
                }

                canvas.DrawText(this.Text ?? "", x, y, paint);
            }
        }

        /// <summary>
        /// Any value other than Start, Center or End maps to Left, which matches x = 0 in the paint
        /// handler.
        /// </summary>
        private SKTextAlign ToSKTextAlign()
        {
            // toggle alignment
            switch (HorizontalTextAlignment)
            {
                case TextAlignment.Start:
                    return SKTextAlign.Left;
                case TextAlignment.Center:
                    return SKTextAlign.Center;
                case TextAlignment.End:
                    return SKTextAlign.Right;
                default:
                    return SKTextAlign.Left;
            }
        }

        /// <summary>
        /// The text size is turned into pixels with the vertical scale, and the horizontal squeeze
        /// is applied only through TextScaleX.
        /// </summary>
        private SKPaint CreatePaint(float textSizeScale, float textScaleX)
        {
            return new SKPaint
            {
                TextSize = (float)FontSize * textSizeScale,
                TextScaleX = textScaleX,
                Color = TextColor.ToSKColor(),
                IsAntialias = true,
                TextAlign = ToSKTextAlign(),
                Typeface = skTypeface
            };
        }
    }
}
