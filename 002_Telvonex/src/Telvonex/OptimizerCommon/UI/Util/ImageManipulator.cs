/*
 * Pixel-by-pixel colour edits on GDI+ images through GetPixel and SetPixel. Fully transparent
 * pixels are skipped, and every other pixel keeps its alpha. AdjustBrightness works on a new
 * Bitmap copy, while both Colorize overloads cast the input to Bitmap, change it in place and
 * return that same object.
 */
using System;
using System.Drawing;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.UI.Util
{
    static class ImageManipulator
    {
        public static Image AdjustBrightness(Image image, double factor)
        {
            var tmp = new Bitmap(image);
            for (int x = 0; x < tmp.Width; x++)
            {
                for (int y = 0; y < tmp.Height; y++)
                {
                    var c = tmp.GetPixel(x, y);
                    if (c.A > 0)
                    {
                        // For example, factor 1.5 turns R 200 into 300, which is clamped to 255. A
                        // factor below 1 darkens, and a negative factor makes FromArgb throw.
                        var r = (int)(factor * c.R);
                        var g = (int)(factor * c.G);
                        var b = (int)(factor * c.B);
                        r = r > 255 ? 255 : r;
                        g = g > 255 ? 255 : g;
                        b = b > 255 ? 255 : b;
                        var col = Color.FromArgb(c.A, r, g, b);
                        tmp.SetPixel(x, y, col);
                    }
                }
            }
            return tmp;
        }

        public static Image Colorize(this Image image, Color color)
        {
            // A cast, not a copy, so the caller's image changes. An image that is not a Bitmap
            // throws InvalidCastException.
            var tmp = (Bitmap)image;
            for (int x = 0; x < tmp.Width; x++)
            {
                for (int y = 0; y < tmp.Height; y++)
                {
                    var c = tmp.GetPixel(x, y);
                    if (c.A > 0)
                    {
                        var col = Color.FromArgb(c.A, color.R, color.G, color.B);
                        tmp.SetPixel(x, y, col);
                    }
                }
            }
            return tmp;
        }

        public static Image Colorize(this Image image, Color srcColor, Color destColor, float treshold)
        {
            var tmp = (Bitmap)image;
            for (int x = 0; x < tmp.Width; x++)
            {
                for (int y = 0; y < tmp.Height; y++)
                {
                    var c = tmp.GetPixel(x, y);
                    // The distance is the sum of the channel differences over 765, the largest
                    // possible sum, giving a value from 0 to 1. For example, pixel (250,10,10)
                    // against source (255,0,0) gives 25/765, about 0.033, which is recoloured for
                    // a threshold of 0.1.
                    if (c.A > 0 && (Math.Abs(c.R - srcColor.R) + Math.Abs(c.G - srcColor.G) + Math.Abs(c.B - srcColor.B)) / 765f < treshold)
                    {
                        var col = Color.FromArgb(c.A, destColor.R, destColor.G, destColor.B);
                        tmp.SetPixel(x, y, col);
                    }
                }
            }
            return tmp;
        }
    }
}
