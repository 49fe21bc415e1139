/*
 * Contract for filling camera properties from a selected platform item and exposing model, frame
 * rate, date and time flags, resolution and a dynamic FPS flag.
 */
using System;
using System.Drawing;
using VideoOS.Platform;

namespace PelreTro.Utility
{
    public interface ICameraService
    {
        Boolean PopulateCameraProperties(Item selectedCamera);

        string ModelName { get; }

        double Framerate { get; }

        Boolean IncludeDate { get; }

        Boolean IncludeTime { get; }

        Size Resolution { get; }

        bool ZipstreamDynamicFPS { get; }

        bool IsFasettCamera();
    }
}
