/*
 * Rotation in degrees and sensor resolution read from a camera device.
 */
using System.Drawing;

namespace GarlaLio.Client
{
    internal class VideoStreamInfo
    {
        #region Public properties
        public int Rotation { get; set; }

        public Size SensorResolution { get; set; }
        #endregion
    }
}
