/*
 * Draws a header strip whose visible text is painted by two stacked SkiaSharp canvases, while a
 * hidden Xamarin.Forms Label holds the joined text only so its laid-out width can be read. Each
 * text property change rebuilds the Label's text from LabelText, OptionLabelText, SubLabelText and
 * UnitText and requests a new measure. LayoutChildren then sizes the Label to its natural width,
 * and both paint handlers call CalcTextScaleX to shrink text horizontally when it would not fit.
 * The back canvas fills a slanted dark shape behind LabelText, and the front canvas writes the
 * four texts left to right, with the unit text pinned to the right edge.
 */
using System;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace DeviceApp.View.DataFieldLayouts
{
    /// <summary>
    /// SKCanvasViewによってタイトルラベルをカスタム表示する
    /// </summary>
    class DataFieldLayoutCellCompoundHeader : AbsoluteLayout
    {
        public static readonly BindableProperty LabelTextProperty =
            BindableProperty.Create(nameof(LabelText), typeof(string), typeof(DataFieldLayoutCellCompoundHeader), default(string), BindingMode.TwoWay, null, (bindable, oldValue, newValue) =>
            {
                // Every text callback rebuilds the whole joined string from the current values of
                // the other three parts, so the hidden Label always holds the full header text; a
                // null part joins as an empty string.
                var self = (DataFieldLayoutCellCompoundHeader)bindable;
                self.label.Text = (string)newValue + self.OptionLabelText + self.SubLabelText + self.UnitText;
                // A new measure leads to LayoutChildren, which re-sizes the hidden Label whose
                // width drives the horizontal text scale.
                self.InvalidateMeasure();
            });

        public static readonly BindableProperty OptionLabelTextProperty =
            BindableProperty.Create(nameof(OptionLabelText), typeof(string), typeof(DataFieldLayoutCellCompoundHeader), default(string), BindingMode.TwoWay, null, (bindable, oldValue, newValue) =>
            {
                var self = (DataFieldLayoutCellCompoundHeader)bindable;
                self.label.Text = self.LabelText + (string)newValue + self.SubLabelText + self.UnitText;
                self.InvalidateMeasure();
            });

        public static readonly BindableProperty SubLabelTextProperty =
            BindableProperty.Create(nameof(SubLabelText), typeof(string), typeof(DataFieldLayoutCellCompoundHeader), default(string), BindingMode.TwoWay, null, (bindable, oldValue, newValue) =>
            {
                var self = (DataFieldLayoutCellCompoundHeader)bindable;
                self.label.Text = self.LabelText + self.OptionLabelText + (string)newValue + self.UnitText;
                self.InvalidateMeasure();
            });

        public static readonly BindableProperty UnitTextProperty =
            BindableProperty.Create(nameof(UnitText), typeof(string), typeof(DataFieldLayoutCellCompoundHeader), default(string), BindingMode.TwoWay, null, (bindable, oldValue, newValue) =>
            {
                var self = (DataFieldLayoutCellCompoundHeader)bindable;
                self.label.Text = self.LabelText + self.OptionLabelText + self.SubLabelText + (string)newValue;
                self.InvalidateMeasure();
            });

        public static readonly BindableProperty FontSizeProperty =
            BindableProperty.Create(nameof(FontSize), typeof(double), typeof(DataFieldLayoutCellCompoundHeader), 14d, BindingMode.TwoWay, null, (bindable, oldValue, newValue) =>
            {
                var self = (DataFieldLayoutCellCompoundHeader)bindable;
                self.label.FontSize = (double)newValue;
                self.InvalidateMeasure();
            });

        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(DataFieldLayoutCellCompoundHeader), Color.White, BindingMode.TwoWay, null, (bindable, oldValue, newValue) =>
            {
                // Colour does not change the text width, so only the two surfaces are repainted
                // and no new measure is needed.
                var self = (DataFieldLayoutCellCompoundHeader)bindable;
                self.sKCanvasBgView.InvalidateSurface();
                self.sKCanvasView.InvalidateSurface();
            });

        public static readonly BindableProperty HorizontalTextAlignmentProperty =
            BindableProperty.Create(nameof(HorizontalTextAlignment), typeof(TextAlignment), typeof(DataFieldLayoutCellCompoundHeader), TextAlignment.Start, BindingMode.TwoWay, null, (bindable, oldValue, newValue) =>
            {
                var self = (DataFieldLayoutCellCompoundHeader)bindable;
                self.sKCanvasBgView.InvalidateSurface();
                self.sKCanvasView.InvalidateSurface();
            });

        /// <summary>
        /// Always 1, so every "* deviceDensity" term in the drawing code leaves its pixel offset
        /// unchanged.
        /// </summary>
        private readonly float deviceDensity = 1.0f;
        private readonly Label label = null;
        private readonly SKCanvasView sKCanvasView = null;
        private readonly SKCanvasView sKCanvasBgView = null;
        private readonly SKTypeface skTypeface = null;

        public DataFieldLayoutCellCompoundHeader()
        {
            // The hidden Label only measures the text; the canvases draw it.
            label = new Label { IsVisible = false, FontSize = FontSize };
            // The background canvas is added to Children before the text canvas, so the text is
            // drawn on top of the slanted shape.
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
        public string Text => LabelText + OptionLabelText + SubLabelText + UnitText;

        /// <summary>
        /// オプションテキスト
        /// </summary>
        public string OptionLabelText
        {
            get
            {
                return (string)GetValue(OptionLabelTextProperty);
            }
            set
            {
                SetValue(OptionLabelTextProperty, value);
            }
        }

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
        /// 警告等のテキスト
        /// </summary>
        public string SubLabelText
        {
            get
            {
                return (string)GetValue(SubLabelTextProperty);
            }

            set
            {
                SetValue(SubLabelTextProperty, value);
            }
        }

        /// <summary>
        /// 単位テキスト
        /// </summary>
        public string UnitText
        {
            get
            {
                return (string)GetValue(UnitTextProperty);
            }
            set
            {
                SetValue(UnitTextProperty, value);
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

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // The hidden Label gets its natural width at the given height, and that Label.Width is
            // what CalcTextScaleX later reads; both canvases cover the whole cell.
            SizeRequest size = label.Measure(-1, height);
            label.Layout(new Rectangle(0, 0, size.Request.Width, height));
            sKCanvasView.Layout(new Rectangle(0, 0, width, height));
            sKCanvasBgView.Layout(new Rectangle(0, 0, width, height));
        }

        /// <summary>
        /// 文字列のxスケールを計算して返す
        /// </summary>
        /// <returns>文字列のxスケール</returns>
        private float CalcTextScaleX()
        {
            // タイトル描画領域計算
            float clientWidth = (float)this.Width;
            // A fixed allowance of 18.5 plus 7 more is added to the joined text width before it is
            // compared with the cell width. For example, a Label width of 100 in a 100-wide cell
            // gives 100 / 125.5 ≈ 0.797; in a 200-wide cell the result is held at 1, so text is
            // only ever compressed, never stretched.
            float option_symbol_width = 18.5f;
            float titleTextWidth = (float)label.Width + option_symbol_width + 7;

            // 描画領域縮小率の計算
            return Math.Min(1.0f, clientWidth / titleTextWidth);
        }

        private void SKCanvasView_Bg_PaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            SKImageInfo info = e.Info;
            SKCanvas canvas = e.Surface.Canvas;
            canvas.Clear();

            // With no visible main label both canvases stay cleared, so any option, warning or
            // unit text is also not drawn.
            if (string.IsNullOrWhiteSpace(LabelText))
            {
                return;
            }

            float textScaleX = CalcTextScaleX();

            using (var bgpaint = CreateBgPaint())
            using (var textPaint = CreateLabelPaint(textScaleX))
            using (var path = new SKPath())
            {
                // The width is measured with the same scaled paint the front canvas uses, so the
                // shape matches the drawn LabelText.
                float textWidth = textPaint.MeasureText(LabelText ?? "");

                path.MoveTo(0, 0);
                // The shape is a trapezoid: the top edge runs half the surface height further
                // right than the bottom edge, which gives a slanted right side. With a text width
                // of 80 and a height of 20, the top ends at x = 93 and the bottom at x = 83.
                path.LineTo(2 * deviceDensity + textWidth + (1 * deviceDensity) + info.Height / 2, 0);
                path.LineTo(2 * deviceDensity + textWidth + (1 * deviceDensity) , info.Height);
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

            if (string.IsNullOrWhiteSpace(LabelText))
            {
                return;
            }

            float textScaleX = CalcTextScaleX();

            using (var paint = CreateLabelPaint(textScaleX))
            {
                // This fixed colour replaces the TextColor set by CreateLabelPaint, and the left
                // alignment replaces the one from HorizontalTextAlignment.
                paint.Color = Xamarin.Forms.Color.FromHex("#FFFFFF").ToSKColor();
                paint.TextAlign = SKTextAlign.Left;

                float xText = 2 * deviceDensity;
                // Placing the baseline one descent above the bottom keeps the descenders inside
                // the surface.
                float yText = info.Height - paint.FontMetrics.Descent;
                canvas.DrawText(LabelText ?? "", xText, yText, paint);
                if (!string.IsNullOrWhiteSpace(OptionLabelText))
                {
                    paint.Color = Xamarin.Forms.Color.FromHex("#000000").ToSKColor();
                    paint.TextAlign = SKTextAlign.Left;
                    // The option text starts past the slanted tip of the background: the LabelText
                    // width, plus half the height, plus 2. With a width of 80 and a height of 20,
                    // it starts at 2 + 80 + 10 + 2 = 94.
                    xText += (paint.MeasureText(LabelText) + info.Height / 2 + 2 * deviceDensity);
                    canvas.DrawText(OptionLabelText, xText, yText, paint);
                }

                if (!string.IsNullOrWhiteSpace(SubLabelText))
                {
                    paint.Color = Xamarin.Forms.Color.FromHex("#EC0000").ToSKColor();
                    paint.TextAlign = SKTextAlign.Left;
                    // The warning text follows the option text when there is one; otherwise it
                    // takes the spot just past the background tip.
                    if (!string.IsNullOrWhiteSpace(OptionLabelText))
                    {
                        xText += (paint.MeasureText(OptionLabelText) + 2 * deviceDensity);
                    }
                    else
                    {
                        xText += (paint.MeasureText(LabelText) + info.Height / 2 + 2 * deviceDensity);
                    }
                    canvas.DrawText(SubLabelText, xText, yText, paint);
                }

                if (!string.IsNullOrWhiteSpace(UnitText))
                {
                    paint.Color = Xamarin.Forms.Color.FromHex("#000000").ToSKColor();
                    // With right alignment, x is the right end of the text, so the unit sits 2
                    // pixels from the right edge whatever its length.
                    paint.TextAlign = SKTextAlign.Right;

                    xText = info.Width - 2 * deviceDensity;
                    canvas.DrawText(UnitText, xText, yText, paint);
                }
            }
        }

        /// <summary>
        /// Maps the Forms alignment onto SkiaSharp's; any value other than Start, Center or End
        /// falls back to Left.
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
        /// Text size is FontSize times deviceDensity, so it is not converted from Forms units to
        /// surface pixels here.
        /// </summary>
        private SKPaint CreateLabelPaint(float textScaleX)
        {
            return new SKPaint
            {
                TextSize = (float)FontSize * deviceDensity,
                TextScaleX = textScaleX,
                Color = TextColor.ToSKColor(),
                IsAntialias = true,
                TextAlign = ToSKTextAlign(),
                Typeface = skTypeface
            };
        }

        /// <summary>
        /// Fill-and-stroke with a width of 1 makes the shape spread slightly past its path edges.
        /// </summary>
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
