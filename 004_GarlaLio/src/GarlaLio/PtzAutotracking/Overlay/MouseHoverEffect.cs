/*
 * Value type for a shape's mouse-hover look: stroke thickness plus overlay and default colours and
 * bitmaps.
 */
using Bitmap = System.Drawing.Bitmap;
using System.Windows.Media;

namespace GarlaLio.PtzAutotracking.Overlay
{
    public struct MouseHoverEffect
    {
        public MouseHoverEffect(double stroke = 1, Color color = new Color(), Bitmap overlayBitmap = null)
        {
            StrokeThickness = stroke;
            OverlayColor = color;
            // The constructor sets the defaults to opaque black and no bitmap; only the overlay
            // values come from the arguments.
            DefaultColor = Color.FromRgb(0, 0, 0);
            OverlayBitmap = overlayBitmap;
            DefaultBitmap = null;
        }

        public double StrokeThickness { get; set; }
        public Color OverlayColor { get; set; }
        public Color DefaultColor { get; set; }
        public Bitmap OverlayBitmap { get; set; }
        public Bitmap DefaultBitmap { get; set; }
    }
}
