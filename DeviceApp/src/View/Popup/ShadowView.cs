/*
 * Draws a white rectangle with a soft drop shadow onto a SkiaSharp canvas when its paint event
 * fires. The insets and the shadow's vertical offset are multiplied by deviceDensity.
 */
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace DeviceApp.View.Popup
{
    public class ShadowView : ContentView
    {
        private readonly float deviceDensity;

        private void SKCanvasView_PaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            var canvas = e.Surface.Canvas;

            var info = e.Info;

            // The canvas is cleared first so pixels from the previous paint do not stay behind the
            // new shape.
            canvas.Clear();

            // define a lovely shadow effect
            var shadowBlack = new SKColor(0, 0, 0, 255);
            // Shadow offset is 0 horizontally and 5 × density downward, blurred with sigma 35 both
            // ways, and the shape is drawn over it.
            var imageFilter = SKImageFilter.CreateDropShadow(0, 5 * deviceDensity, 35, 35, shadowBlack, SKDropShadowImageFilterShadowMode.DrawShadowAndForeground);

            // create a paint object for filling our shape
            var paint = new SKColor(255, 255, 255, 255);
            var cornerPaint = new SKPaint
            {
                Style = SKPaintStyle.Fill,
                Color = paint,
                BlendMode = SKBlendMode.SrcOver,
                IsAntialias = true,
                ImageFilter = imageFilter
            };

            // The inset leaves room for the blur: with density 2 on a 400×300 surface the
            // rectangle is (70, 80, 330, 210).
            canvas.DrawRect(new SKRect(35 * deviceDensity, 35 * deviceDensity + 5 * deviceDensity, info.Width - 35 * deviceDensity, info.Height - (35 * deviceDensity) - (10 * deviceDensity)), cornerPaint);
        }
    }
}
