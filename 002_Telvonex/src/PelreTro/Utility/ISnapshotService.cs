/*
 * Contract for turning decoded bytes into bitmaps, darkening them, saving snapshots and per-camera
 * thumbnails, including an overview thumbnail from live content, and reading back a bitmap or
 * thumbnail.
 */
using System;
using System.Drawing;
using VideoOS.Platform.Live;

namespace PelreTro.Utility
{
    public interface ISnapshotService
    {
        //snapshot and thumbnail
        Bitmap CreateBitmap(byte[] decodedData);

        void DarkenImage(Bitmap bm);

        Boolean SaveSnapshot(Bitmap decodedData, string path, string filename);
        Boolean SaveThumbnail(Bitmap decodedData, string cameraFolder, string viewId, string homePosition);

        Boolean SaveOverviewThumbnail(LiveSourceBitmapContent decodedData, string cameraFolder);

        //snapshot and thumbnail
        Bitmap GetBitmap();
        Bitmap GetThumbnail(string cameraFolder, string viewId, bool isOverview, string homePosition);
    }
}
