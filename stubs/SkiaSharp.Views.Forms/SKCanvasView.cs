// Stand-in for SkiaSharp.Views.Forms, which is not served here: when the view gets a size (and on
// InvalidateSurface) it makes a real SkiaSharp raster surface of its pixel size and raises PaintSurface.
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

        public SKImageInfo Info { get; }
    }

    public class SKCanvasView : View
    {
        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

        public void InvalidateSurface()
        {
            var info = new SKImageInfo((int)(Width * Device.Info.ScalingFactor), (int)(Height * Device.Info.ScalingFactor));
            if (info.Width <= 0 || info.Height <= 0)
                return;

            using (var surface = SKSurface.Create(info))
            {
                surface.Canvas.Clear(SKColors.White);
                PaintSurface?.Invoke(this, new SKPaintSurfaceEventArgs(surface, info));
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            InvalidateSurface();
        }
    }
}
