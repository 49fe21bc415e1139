/*
 * Recolors images pixel by pixel with GetPixel and SetPixel, changing only pixels whose alpha is
 * above zero and keeping each pixel's own alpha. AdjustBrightness works on a new Bitmap copy,
 * while both Colorize overloads cast the given Image to Bitmap, change it in place and return that
 * same object.
 */
using System;
using System.Drawing;

namespace Telvonex.OptimizerCommon.UI.Util
{
    internal static class ImageManipulator
    {
        /// <summary>
        /// Scales R, G and B by factor and caps each at 255; e.g. factor 1.5 on (200, 100, 40)
        /// gives (255, 150, 60). The int cast truncates, so factor 0.5 on 101 gives 50.
        /// </summary>
        public static Image AdjustBrightness(Image image, double factor)
        {
            Bitmap bitmap = new Bitmap(image); // Original bmp
            for (int j = 0; j < bitmap.Width; j++)
            {
                for (int i = 0; i < bitmap.Height; i++)
                {
                    Color pixel = bitmap.GetPixel(j, i);
                    if (pixel.A > 0)
                    {
                        int red = (int)(factor * (double)pixel.R);
                        int green = (int)(factor * (double)pixel.G);
                        int blue = (int)(factor * (double)pixel.B);

                        // Make sure value is not above 255
                        if (red > 255) {
                            red = 255;
                        }
                        if (green > 255) {
                            green = 255;
                        }
                        if (blue > 255) {
                            blue = 255;
                        }

                        Color newPixel = Color.FromArgb(pixel.A, red, green, blue);
                        bitmap.SetPixel(j, i, newPixel);
                    }
                }
            }

            return bitmap;
        }

        public static Image Colorize(Image image, Color color)
        {
            // The cast means image must already be a Bitmap, and the caller's image itself is
            // recolored.
            Bitmap bmp = (Bitmap)image; // Loaded bmp
            for (int j = 0; j < bmp.Width; j++)
            {
                for (int i = 0; i < bmp.Height; i++)
                {
                    // Leave pixels with alpha = 0 alone
                    Color pixel = bmp.GetPixel(j, i);
                    if (pixel.A > 0)
                    {
                        // Replace their color
                        Color new_color = Color.FromArgb(
                            pixel.A,
                            color.R,
                            color.G,
                            color.B);
                        bmp.SetPixel(j, i, new_color);
                    }    
                }
            }

            return bmp;
        }

        /// <summary>
        /// Distance is the sum of absolute channel differences divided by 765, the largest possible
        /// sum, so it runs from 0 to 1; e.g. pixel (100, 100, 100) against srcColor (110, 90, 100)
        /// gives 20/765 ≈ 0.026, which is replaced when treshold is 0.05.
        /// </summary>
        public static Image Colorize(Image image, Color srcColor, Color destColor, float treshold)
        {
            Bitmap bmp = (Bitmap)image; // Loaded bmp
            for (int j = 0; j < bmp.Width; j++)
            {
                for (int i = 0; i < bmp.Height; i++)
                {
                    Color pixel = bmp.GetPixel(j, i);

                    // Replace only non-transparent pixels whose normalized color
                    // distance from srcColor is below the threshold
                    if (pixel.A > 0 &&
                        ((Math.Abs(pixel.R - srcColor.R) + Math.Abs(pixel.G - srcColor.G) + Math.Abs(pixel.B - srcColor.B)) / 765f) < treshold)
                    {
                        Color new_color = Color.FromArgb(pixel.A, destColor.R, destColor.G, destColor.B);
                        bmp.SetPixel(j, i, new_color);
                    }
                }
            }

            return bmp;
        }

    }
}
