using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telvonex.OptimizerCommon.UI.Wpf
{
    /// <summary>
    /// Turns Windows Forms images into images that WPF controls can show.
    /// </summary>
    internal static class ImageHelper
    {
        /// <summary>
        /// A frozen copy of the image (through PNG, so transparency is kept); null for null.
        /// </summary>
        public static BitmapImage ToBitmapImage(Image image)
        {
            if (image == null)
            {
                return null;
            }

            var stream = new MemoryStream();
            image.Save(stream, ImageFormat.Png);
            stream.Position = 0;

            var bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
            bitmapImage.StreamSource = stream;
            bitmapImage.EndInit();
            bitmapImage.Freeze();
            return bitmapImage;
        }

        public static ImageSource ToImageSource(this Image image)
        {
            return ToBitmapImage(image);
        }
    }
}
