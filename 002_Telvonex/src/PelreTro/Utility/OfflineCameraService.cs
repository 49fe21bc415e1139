/*
 * Implements ICameraService with fixed empty answers: no model name, zero frame rate, empty
 * resolution and every flag false, while PopulateCameraProperties reports failure without reading
 * the camera.
 */
using System.Drawing;
using VideoOS.Platform;

namespace PelreTro.Utility
{
    class OfflineCameraService : ICameraService
    {
        public string ModelName => string.Empty;

        public double Framerate => 0.0;

        public bool IncludeDate => false;

        public bool IncludeTime => false;

        public Size Resolution => Size.Empty;

        public bool ZipstreamDynamicFPS => false;

        public bool IsFasettCamera()
        {
            return false;
        }

        public bool PopulateCameraProperties(Item selectedCamera)
        {
            // cannot access - just mute
            return false;
        }
    }
}
