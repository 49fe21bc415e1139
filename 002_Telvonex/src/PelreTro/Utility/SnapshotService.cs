/*
 * Saves and loads camera snapshots and thumbnail JPEGs under a root folder, and builds bitmaps
 * from raw DIB bytes. The constructor creates the root and deletes month-old files in its
 * subfolders. Thumbnail paths are joined as root + cameraFolder + "\" + name by plain
 * concatenation, so the root path must end with a separator. SaveSnapshot, SaveThumbnail and
 * GetThumbnail keep a copy in the bitmap field, and GetBitmap returns a fresh copy of it.
 */
using Telvonex.OptimizerCommon.Tracking;
using System.IO;
using System.Linq;
using System.Drawing;
using System.Drawing.Imaging;
using System;
using VideoOS.Platform.Live;
using VideoOS.Platform;

namespace PelreTro.Utility
{
    public class SnapshotService : ISnapshotService
    {
        private string thumbnailFolder;
        /// <summary>
        /// Holds the last bitmap copied by a save or load; GetBitmap copies from it.
        /// </summary>
        private Bitmap bitmap; 
        private ImageAttributes iaPicture;
        private ColorMatrix cmPicture;
        private Graphics gfxPicture;
        private Rectangle rctPicture;
        /// <summary>
        /// Appended after viewId and homePosition; for example, view "v1" and position "home" give
        /// "v1home_thumbnail.jpeg".
        /// </summary>
        private readonly string thumbnailName = "_thumbnail.jpeg";
        private readonly string overviewThumbnailName = "overview_thumbnail.jpeg";

        public SnapshotService(string path)
        {
            thumbnailFolder = path;
            // CreateDirectory does nothing when the folder exists, so constructing the service
            // again is harmless.
            Directory.CreateDirectory(thumbnailFolder);
            DeleteOldFiles();
        }

        public bool SaveSnapshot(Bitmap bm, string path, string fileName)
        {
            Directory.CreateDirectory(path);
            // Copied before bm is disposed below, so the field stays usable for GetBitmap. The
            // file is written as PNG whatever extension fileName has.
            this.bitmap = new Bitmap(bm);
            this.bitmap.Save(Path.Combine(path, fileName), ImageFormat.Png);
            bm.Dispose();
            return true;
        }

        public bool SaveThumbnail(Bitmap bm, string cameraFolder, string viewId, string homePosition)
        {
            this.bitmap = new Bitmap(bm);
            Directory.CreateDirectory(thumbnailFolder + cameraFolder);
            // For example, root "C:\thumbs\" with camera folder "cam1" gives
            // "C:\thumbs\cam1\v1home_thumbnail.jpeg".
            string thumbnailPath = thumbnailFolder + cameraFolder + @"\" + viewId + homePosition + thumbnailName;
            // The old file is deleted first so the save replaces it.
            if (File.Exists(thumbnailPath))
            {
                File.Delete(thumbnailPath);
            }
            bm.Save(thumbnailPath, ImageFormat.Jpeg);
            bm.Dispose();
            return true;
        }

        public void DarkenImage(Bitmap bm)
        {
            iaPicture = new ImageAttributes();
            // GDI+ multiplies each pixel's [R G B A 1] row by this matrix, and the fourth row
            // subtracts 0.2 times alpha from each colour channel. An opaque pixel of 200,150,40
            // becomes about 149,99,0, with results clamped at zero.
            float[][] nPoints = {
                        new float[] {1.0f, 0, 0, 0, 0},
                        new float[] {0, 1.0f, 0, 0, 0},
                        new float[] {0, 0, 1.0f, 0, 0},
                        new float[] {-0.2f, -0.2f, -0.2f, 1.0f, 0},
                        new float[]    {0, 0, 0, 0, 1.0f}
                        };
            cmPicture = new ColorMatrix(nPoints);
            iaPicture.SetColorMatrix(cmPicture);
            gfxPicture = Graphics.FromImage(bm);
            rctPicture = new Rectangle(0, 0, bm.Width, bm.Height);
            // Draws bm onto itself through the matrix, so the caller's bitmap is darkened in
            // place.
            gfxPicture.DrawImage(bm, rctPicture, 0, 0, bm.Width, bm.Height, GraphicsUnit.Pixel, iaPicture);
        }

        public bool SaveOverviewThumbnail(LiveSourceBitmapContent bitmapContent, string cameraFolder)
        {
            Directory.CreateDirectory(thumbnailFolder + cameraFolder);
            string thumbnailPath = thumbnailFolder + cameraFolder + @"\" + overviewThumbnailName;
            // Defaults to 32-bit RGB; any format other than BGR_24 or BGR_32 is reported and then
            // read as 32-bit.
            PixelFormat pf = PixelFormat.Format32bppRgb;
            switch (bitmapContent.Format)
            {
                case BitmapFormat.BGR_24:
                    pf = PixelFormat.Format24bppRgb;
                    break;

                case BitmapFormat.BGR_32:
                    pf = PixelFormat.Format32bppRgb;
                    break;

                default:
                    Tracker.Instance.TrackError("Unsupported Bitmap Format", null, "Format: {0}", bitmapContent.Format.ToString());
                    break;
            }

            // This constructor wraps the first plane's memory with its stride instead of copying
            // it, so the pixels are read from bitmapContent when saving.
            Bitmap overviewBitmap = new Bitmap(bitmapContent.GetPlaneWidth(0), bitmapContent.GetPlaneHeight(0), bitmapContent.GetPlaneStride(0), pf, bitmapContent.GetPlanePointer(0));
            if (File.Exists(thumbnailPath))
            {
                File.Delete(thumbnailPath);
            }
            overviewBitmap.Save(thumbnailPath, ImageFormat.Jpeg);
            return true;
        }

        public Bitmap GetBitmap()
        {
            if (bitmap == null)
            {
                return null;
            }
            return new Bitmap(bitmap);
        }

        public Bitmap GetThumbnail(string cameraFolder, string viewId, bool isOverview, string homePosition)
        {
            string thumbnailPath = thumbnailFolder;

            if (isOverview)
            {
                // The overview name matches the one SaveOverviewThumbnail writes, which does not
                // include homePosition.
                thumbnailPath += cameraFolder + @"\" + overviewThumbnailName;
            }
            else
            {
                thumbnailPath += cameraFolder + @"\" + viewId + homePosition + thumbnailName;
            }

            if (File.Exists(thumbnailPath))
            {
                // Reading the bytes first and copying the decoded image leaves neither the file
                // nor the stream open, so the thumbnail can later be deleted or overwritten.
                using (var ms = new MemoryStream(File.ReadAllBytes(thumbnailPath)))
                using (var loaded = new Bitmap(ms))
                {
                    bitmap = new Bitmap(loaded);
                }
                // The caller gets its own copy, while the field keeps another.
                return new Bitmap(bitmap);
            }
            return null;
        }

        // Create bitmap from byte array
        public Bitmap CreateBitmap(byte[] data)
        {
            using (MemoryStream mem = new MemoryStream())
            using (BinaryWriter bw = new BinaryWriter(mem))
            {
                // data must be a DIB, a header followed by pixels. A 14-byte BMP file header is
                // written in front of it: "BM", the total size, two reserved zeros and the pixel
                // offset.
                const int fileHeaderSize = 14;
                // Write(char) emits one byte for these ASCII letters under the default UTF-8
                // encoding.
                bw.Write('B');
                bw.Write('M');
                // For example, 1000 bytes of data give a size field of 1014.
                bw.Write(fileHeaderSize + data.Length);
                bw.Write((Int16)0);
                bw.Write((Int16)0);
                int bmpHeaderSize = BitConverter.ToInt32(data, 0);
                // The pixel offset is 14 plus the DIB header size read from data's first four
                // bytes; for example, a 40-byte header gives 54.
                bw.Write(fileHeaderSize + bmpHeaderSize);
                bw.Write(data);

                // Rewinds so decoding starts at the "BM" header.
                mem.Position = 0;
                using (Image image = Image.FromStream(mem))
                {
                    // Copied because an Image loaded from a stream needs that stream kept open;
                    // the copy outlives the using blocks.
                    return new Bitmap(image);
                }
            }
        }

        private void DeleteOldFiles()
        {
            foreach (string subdirectory in Directory.GetDirectories(thumbnailFolder))
            {
                // Only files directly inside each subfolder are checked, so files in the root or
                // deeper are kept. Files last written more than a month ago are deleted; for
                // example, on 15 March anything written before 15 February goes.
                Directory.GetFiles(subdirectory).
                    Select(f => new FileInfo(f)).
                    Where(f => f.LastWriteTime < DateTime.Now.AddMonths(-1)).
                    ToList().
                    ForEach(f => f.Delete());
            }
        }
    }
}
