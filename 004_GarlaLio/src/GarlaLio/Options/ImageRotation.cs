/*
 * Rotates an image around its centre into a new bitmap of the same size, using an angle total that
 * builds up across calls.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace GarlaLio.Options
{
    internal class ImageRotation
    {
        /// <summary>
        /// Shared by all calls: two calls with 10 each draw the second image at 20 degrees.
        /// </summary>
        private static float rotation;

        public static Image RotateImage(Image img, float rotationAngle)
        {
            rotation += rotationAngle;
            Bitmap bmp = new Bitmap(img.Width, img.Height);
            Graphics gfx = Graphics.FromImage(bmp);
            // The first translate, rotate and opposite translate together make the rotation pivot
            // on the bitmap centre instead of its top-left corner.
            gfx.TranslateTransform(bmp.Width / 2f, bmp.Height / 2f);
            gfx.RotateTransform(rotation);
            gfx.TranslateTransform(-(float)bmp.Width / 2, -(float)bmp.Height / 2);
            gfx.InterpolationMode = InterpolationMode.HighQualityBicubic;
            gfx.DrawImage(img, new Point(0, 0));
            gfx.Dispose();
            return bmp;
        }
    }
}
