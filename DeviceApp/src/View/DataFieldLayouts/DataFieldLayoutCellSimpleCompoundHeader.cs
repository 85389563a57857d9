/*
 * Draws a one-line header cell. A label part goes at the left, then optional option and sub-label
 * parts, and a unit part sits flush at the right edge. Each text property change rebuilds the text
 * of a hidden Label and requests a new measure. LayoutChildren then sizes that Label to its
 * natural width. When the canvas paints, it compares that width with the cell width to pick a
 * horizontal text squeeze. TextColor and alignment changes only repaint the canvas.
 */
using System;
using Xamarin.Forms;
using SkiaSharp;
using SkiaSharp.Views.Forms;

namespace DeviceApp.View.DataFieldLayouts
{
    /// <summary>
    /// 計測モード ヘッダセル
    /// </summary>
    class DataFieldLayoutCellSimpleCompoundHeader : AbsoluteLayout
    {
        /// <summary>
        /// Joins the four parts in display order; string.Format writes null arguments as empty, so
        /// "A", "B", null, "C" gives "ABC".
        /// </summary>
        public string Text
        {
            get
            {
                return string.Format("{0}{1}{2}{3}", LabelText, OptionLabelText, SubLabelText, UnitText);
            }
        }


        /// <summary>
        /// Each change rebuilds the hidden label's text from all four parts, taking the incoming
        /// value for this one. InvalidateMeasure makes LayoutChildren run again, so the label width
        /// read by CalcTextScaleX follows the new text.
        /// </summary>
        public static readonly BindableProperty LabelTextProperty =
            BindableProperty.Create(
                "LabelText",
                typeof(string),
                typeof(DataFieldLayoutCellSimpleCompoundHeader),
                (string)null,
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    var ctrl = (DataFieldLayoutCellSimpleCompoundHeader)bindable;
                    ctrl.label.Text = string.Format("{0}{1}{2}{3}", (string)newValue, ctrl.OptionLabelText, ctrl.SubLabelText, ctrl.UnitText);
                    ctrl.InvalidateMeasure();
                });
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
        /// Same pattern as LabelTextProperty, with the new value placed in the second position.
        /// </summary>
        public static readonly BindableProperty OptionLabelTextProperty =
            BindableProperty.Create(
                "OptionLabelText",
                typeof(string),
                typeof(DataFieldLayoutCellSimpleCompoundHeader),
                (string)null,
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    var ctrl = (DataFieldLayoutCellSimpleCompoundHeader)bindable;
                    ctrl.label.Text = string.Format("{0}{1}{2}{3}", ctrl.LabelText, (string)newValue, ctrl.SubLabelText, ctrl.UnitText);
                    ctrl.InvalidateMeasure();
                });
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
        /// Same pattern, with the new value placed in the third position.
        /// </summary>
        public static readonly BindableProperty SubLabelTextProperty =
            BindableProperty.Create(
                "SubLabelText",
                typeof(string),
                typeof(DataFieldLayoutCellSimpleCompoundHeader),
                (string)null,
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    var ctrl = (DataFieldLayoutCellSimpleCompoundHeader)bindable;
                    ctrl.label.Text = string.Format("{0}{1}{2}{3}", ctrl.LabelText, ctrl.OptionLabelText, (string)newValue, ctrl.UnitText);
                    ctrl.InvalidateMeasure();
                });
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
        /// Same pattern, with the new value placed in the fourth position.
        /// </summary>
        public static readonly BindableProperty UnitTextProperty =
            BindableProperty.Create(
                "UnitText",
                typeof(string),
                typeof(DataFieldLayoutCellSimpleCompoundHeader),
                (string)null,
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    var ctrl = (DataFieldLayoutCellSimpleCompoundHeader)bindable;
                    ctrl.label.Text = string.Format("{0}{1}{2}{3}", ctrl.LabelText, ctrl.OptionLabelText, ctrl.SubLabelText, (string)newValue);
                    ctrl.InvalidateMeasure();
                });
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
        /// Defaults to 14. Changes are copied into the hidden label so its measured width matches
        /// the drawn size, and CreateLabelPaint reads the value directly.
        /// </summary>
        public static readonly BindableProperty FontSizeProperty =
            BindableProperty.Create(
                "FontSize",
                typeof(double),
                typeof(DataFieldLayoutCellSimpleCompoundHeader),
                14d,
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    var ctrl = (DataFieldLayoutCellSimpleCompoundHeader)bindable;
                    ctrl.label.FontSize = (double)newValue;
                    ctrl.InvalidateMeasure();
                });

        /// <summary>
        /// Lets XAML give a named font size as well as a number.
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
        /// A colour change cannot alter the text width, so this handler only repaints the canvas
        /// and does not remeasure.
        /// </summary>
        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(
                "TextColor",
                typeof( Color ),
                typeof(DataFieldLayoutCellSimpleCompoundHeader),
                Color.White,
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    var ctrl = (DataFieldLayoutCellSimpleCompoundHeader)bindable;
                    ctrl.sKCanvasView.InvalidateSurface();
                });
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
        /// Only repaints; the value reaches the paint through ToSKTextAlign in CreateLabelPaint.
        /// </summary>
        public static readonly BindableProperty HorizontalTextAlignmentProperty =
            BindableProperty.Create(
                "HorizontalTextAlignment",
                typeof(TextAlignment),
                typeof(DataFieldLayoutCellSimpleCompoundHeader),
                TextAlignment.Start,
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    var ctrl = (DataFieldLayoutCellSimpleCompoundHeader)bindable;
                    ctrl.sKCanvasView.InvalidateSurface();
                });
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


        /// <summary>
        /// Multiplies the font size and every drawing offset. The constructor sets it to 1, so
        /// those values are used unchanged.
        /// </summary>
        private readonly float deviceDensity;

        /// <summary>
        /// Never shown. Its laid-out Width is the text width estimate that CalcTextScaleX scales
        /// against.
        /// </summary>
        private readonly Label label;
        private readonly SKCanvasView sKCanvasView;
        private readonly SKTypeface skTypeface;

        public DataFieldLayoutCellSimpleCompoundHeader()
        {
            // The hidden Label only measures the text; the canvas draws it.
            deviceDensity = 1.0f;
            // No change handler runs for a property that stays at its default, so the label's font
            // size is copied here from FontSize (14 unless already set).
            label = new Label { IsVisible = false, FontSize = FontSize };
            sKCanvasView = new SKCanvasView();
            sKCanvasView.PaintSurface += SKCanvasView_PaintSurface;
            Children.Add(label);
            Children.Add(sKCanvasView);
        }


        /// <summary>
        /// Lays out the hidden label first so its Width is current before the canvas, which spans
        /// the whole cell, paints.
        /// </summary>
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // A width constraint of -1 with the full cell height asks for the label's natural
            // width for the joined text.
            var labelSizeRequestResult = label.Measure(-1d, height);
            var labelWidth = labelSizeRequestResult.Request.Width;
            // Placing the label at exactly that width makes label.Width equal to the text width
            // that CalcTextScaleX reads.
            label.Layout(new Rectangle(0, 0, labelWidth, height));

            sKCanvasView.Layout(new Rectangle(0, 0, width, height));
        }


        /// <summary>
        /// Returns the cell width divided by the text width plus 23, capped at 1, so text only ever
        /// shrinks. With Width 79 and a label width of 100, the result is 79 / 123 ≈ 0.64. With a
        /// label width of 50, 79 / 73 exceeds 1 and gives 1.
        /// </summary>
        private float CalcTextScaleX()
        {
            float viewWidth = (float)Width;
            float textSpace = 16f;
            float textWidth = (float)label.Width + textSpace + 7f;

            return Math.Min(1, viewWidth / textWidth);
        }


        /// <summary>
        /// Repaints the whole cell on each pass and places every part on one shared baseline.
        /// </summary>
        private void SKCanvasView_PaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            var info = e.Info;
            SKCanvas canvas = e.Surface.Canvas;
            // Clearing first removes the previous text. A blank LabelText then leaves the cell
            // empty, and the option, sub-label and unit parts are skipped too.
            canvas.Clear();

            if ( string.IsNullOrWhiteSpace(LabelText) )
            {
                return;
            }

            // A single scale applies to every part, so they shrink together.
            float textScaleX = CalcTextScaleX();

            using (var paint = CreateLabelPaint(textScaleX))
            {
                paint.Color = Color.FromHex("#000000").ToSKColor();
                paint.TextAlign = SKTextAlign.Left;

                float labelX = 2f * deviceDensity;
                // Skia reports Descent as a positive distance below the baseline, so subtracting
                // it from the surface height makes descenders end at the bottom edge.
                float labelY = info.Height - paint.FontMetrics.Descent;
                canvas.DrawText(LabelText ?? "", labelX, labelY, paint);

                // オプションテキスト
                if (string.IsNullOrWhiteSpace(OptionLabelText) == false )
                {
                    paint.TextAlign = SKTextAlign.Left;
                    // Moves past the label width plus a 4-unit gap; a label measuring 50 puts the
                    // option text at 2 + 50 + 4 = 56.
                    labelX += paint.MeasureText(LabelText) + 4f * deviceDensity;
                    canvas.DrawText(OptionLabelText, labelX, labelY, paint);
                }

                // サブラベルテキスト
                if (string.IsNullOrWhiteSpace(SubLabelText) == false )
                {
                    paint.TextAlign = SKTextAlign.Left;
                    // If an option part was drawn, labelX already sits past the label, so only the
                    // option width is added (56 + 30 + 4 = 90 for a 30-wide option). Otherwise the
                    // label width is added to the starting x.
                    if (string.IsNullOrWhiteSpace(OptionLabelText) == false )
                    {
                        labelX += paint.MeasureText(OptionLabelText) + 4f * deviceDensity;
                    }
                    else
                    {
                        labelX += paint.MeasureText(LabelText) + 4f * deviceDensity;
                    }
                    canvas.DrawText(SubLabelText, labelX, labelY, paint);
                }

                // 単位
                if (string.IsNullOrWhiteSpace(UnitText) == false)
                {
                    // The unit is anchored 2 units in from the right edge with right alignment,
                    // independent of where the earlier parts ended.
                    paint.TextAlign = SKTextAlign.Right;
                    labelX = info.Width - 2f * deviceDensity;
                    canvas.DrawText(UnitText, labelX, labelY, paint);
                }

            }
        }

        /// <summary>
        /// Any TextAlignment value other than Start, Center or End falls through to Left.
        /// </summary>
        private SKTextAlign ToSKTextAlign()
        {
            switch (HorizontalTextAlignment)
            {
                case TextAlignment.Start:
                    return SKTextAlign.Left;
                case TextAlignment.Center:
                    return SKTextAlign.Center;
                case TextAlignment.End:
                    return SKTextAlign.Right;
            }
            return SKTextAlign.Left;
        }

        /// <summary>
        /// Returns a new paint that the caller must dispose, as the using block in the paint
        /// handler does. The text size is the font size times deviceDensity.
        /// </summary>
        private SKPaint CreateLabelPaint(float textScaleX)
        {
            return new SKPaint()
            {
                TextSize = (float)FontSize * deviceDensity,
                TextScaleX = textScaleX,
                Color = TextColor.ToSKColor(),
                IsAntialias = true,
                TextAlign = ToSKTextAlign(),
                Typeface = skTypeface
            };
        }

        private SKPaint CreateBgPaint()
        {
            return new SKPaint()
            {
                Style = SKPaintStyle.StrokeAndFill,
                Color = Color.FromHex("444444").ToSKColor(),
                StrokeWidth = 1
            };
        }

    }
}
