/*
 * Draws on a square canvas a grey circle at the center and a bar that hangs down from the center.
 * The bar's length is proportional to Ratio, and it ends in a point when the length is positive.
 * Callers size the view with Resize, set Ratio and color, then call Update to repaint. The view
 * starts hidden.
 */
using SkiaSharp;
using SkiaSharp.Views.Forms;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeviceApp.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomSkiaSharp : ContentView
    {
        private SKCanvas Canvas;
        private SKCanvasView View;
        private SKPaint rectPaint = new SKPaint
        {
            StrokeWidth = 4,
            IsAntialias = true,
            Color = SKColors.Blue
        };
        private SKPaint circlePaint = new SKPaint
        {
            StrokeWidth = 4,
            IsAntialias = true,
            Color = SKColors.Green
        };
        private SKPaint linePaint = new SKPaint
        {
            StrokeWidth = 4,
            IsAntialias = true,
            Color = new SKColor(0x66, 0x66, 0x66)
        };
        /// <summary>
        /// Percentage of the available length: 0 gives a bar with no length, and 100 places the tip
        /// at the bottom edge.
        /// </summary>
        private float Ratio;
        public CustomSkiaSharp()
        {
            InitializeComponent();
            IsVisible = false;
        }

        void Handle_PaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            // The canvas and view are stored on each paint, so Update works only after the first
            // paint.
            Canvas = e.Surface.Canvas;
            View = (SKCanvasView)sender;
            this.Canvas.Clear();

            // Every coordinate is based on Width alone, so the drawing assumes a square canvas.
            // The integer Width is divided by 2 as an integer, so an odd width rounds the center
            // down.
            float w = e.Info.Width * 0.1f;
            float halfScreen = e.Info.Width / 2;
            float lineWidth = e.Info.Width * 0.035f;
            // Example: Width 400 gives w 40, center 200 and half bar width 14. With Ratio 50, df
            // is (200 - 40) * 0.5 = 80, so the bar spans y 200 to 280 and the tip is at 320.
            float df = (e.Info.Width / 2 - w) * (this.Ratio / 100);

            var path = new SKPath();
            path.MoveTo(new SKPoint(halfScreen - lineWidth, halfScreen));
            path.LineTo(new SKPoint(halfScreen + lineWidth, halfScreen));
            path.LineTo(new SKPoint(halfScreen + lineWidth, halfScreen + df));
            // When df is 0 or less, the end is drawn flat with no tip.
            if (df > 0)
            {
                path.LineTo(new SKPoint(halfScreen, halfScreen + df + w));
            }
            path.LineTo(new SKPoint(halfScreen - lineWidth, halfScreen + df));
            path.LineTo(new SKPoint(halfScreen - lineWidth, halfScreen));
            path.Close();

            // Circle of radius 5% of the width, drawn with the same paint as the bar.
            Canvas.DrawCircle(
                e.Info.Width / 2,
                e.Info.Width / 2,
                e.Info.Width * 0.05f,
                this.linePaint);
            Canvas.DrawPath(path, this.linePaint);
        }

        public void Resize(double size)
        {
            this.canvasView.HeightRequest = size;
            this.canvasView.WidthRequest = size;
        }
        /// <summary>
        /// Does nothing until a first paint has stored the view.
        /// </summary>
        public void Update()
        {
            if (this.View != null)
            {
                this.View.InvalidateSurface();
            }
        }

        /// <summary>
        /// Does not repaint; call Update afterwards.
        /// </summary>
        public void SetRatio(float ratio)
        {
            this.Ratio = ratio;
        }
        /// <summary>
        /// Changes the paint shared by the circle and the bar; it applies at the next paint.
        /// </summary>
        public void SetColor(SKColor color)
        {
            this.linePaint.Color = color;
        }
    }
}
