// Stand-in for the SkiaSharp.Views.Forms package, which NuGet does not serve here: only the members this app calls.
// SKCanvasView is used from View/CustomSkiaSharp.xaml (PaintSurface="Handle_PaintSurface"),
// the DataFieldLayoutCell* views and Popup/ShadowView. It draws on a real SkiaSharp raster
// surface, as the phone's renderer draws on a bitmap of the view's size in pixels.
using System;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    public class SKPaintSurfaceEventArgs : EventArgs
    {
        public SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info)
        {
            Surface = surface;
            Info = info;
        }

        public SKSurface Surface { get; }

        /// <summary>The surface's size in pixels and its colour format.</summary>
        public SKImageInfo Info { get; }
    }

    public class SKCanvasView : View
    {
        readonly object gate = new object();
        SKSurface surface;
        SKImageInfo surfaceInfo;
        bool painting;
        bool repaint;

        /// <summary>Raised on every draw with a surface of the view's size in pixels.</summary>
        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

        /// <summary>Draws the view again now (on the main thread, when a platform is set up).</summary>
        public void InvalidateSurface()
        {
            bool invokeRequired;
            try
            {
                invokeRequired = Device.IsInvokeRequired;
            }
            catch (InvalidOperationException)
            {
                invokeRequired = false; // no Xamarin.Forms platform set up: draw here
            }
            if (invokeRequired)
                Device.BeginInvokeOnMainThread(Paint);
            else
                Paint();
        }

        /// <summary>A view draws itself when it is first laid out and whenever its size changes.</summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            InvalidateSurface();
        }

        void Paint()
        {
            // A handler that asks for another draw gets it after the current one ends.
            if (painting)
            {
                repaint = true;
                return;
            }
            painting = true;
            try
            {
                do
                {
                    repaint = false;
                    PaintOnce();
                } while (repaint);
            }
            finally
            {
                painting = false;
            }
        }

        void PaintOnce()
        {
            double scale = PixelsPerUnit();
            int width = (int)Math.Ceiling(Width * scale);
            int height = (int)Math.Ceiling(Height * scale);
            if (width <= 0 || height <= 0)
                return; // not laid out yet: nothing to draw on

            SKSurface target;
            SKImageInfo info;
            lock (gate)
            {
                if (surface == null || surfaceInfo.Width != width || surfaceInfo.Height != height)
                {
                    surface?.Dispose();
                    surfaceInfo = new SKImageInfo(width, height, SKImageInfo.PlatformColorType, SKAlphaType.Premul);
                    surface = SKSurface.Create(surfaceInfo);
                    if (surface == null)
                        throw new InvalidOperationException($"SkiaSharp could not create a {width}x{height} raster surface.");
                }
                target = surface;
                info = surfaceInfo;
            }

            PaintSurface?.Invoke(this, new SKPaintSurfaceEventArgs(target, info));
            target.Canvas.Flush();
        }

        static double PixelsPerUnit()
        {
            try
            {
                double factor = Device.Info?.ScalingFactor ?? 1;
                return factor > 0 ? factor : 1;
            }
            catch (InvalidOperationException)
            {
                return 1; // no device info set up
            }
        }
    }

    public static class Extensions
    {
        /// <summary>The same colour as Skia's 8-bit RGBA; out-of-range parts (Color.Default's -1) are clamped.</summary>
        public static SKColor ToSKColor(this Color color)
        {
            return new SKColor(ToByte(color.R), ToByte(color.G), ToByte(color.B), ToByte(color.A));
        }

        static byte ToByte(double component)
        {
            if (double.IsNaN(component) || component <= 0)
                return 0;
            if (component >= 1)
                return 255;
            return (byte)Math.Round(component * 255);
        }
    }
}
