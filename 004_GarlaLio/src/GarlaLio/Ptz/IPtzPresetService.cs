/*
 * Async contract to load a camera's PTZ presets by camera number, with cancellation, and to move
 * the camera to one of them.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace GarlaLio.Ptz
{
    internal interface IPtzPresetService
    {
        Task<IList<PtzPreset>> LoadPresetsAsync(int cameraNumber, CancellationToken ct);
        Task GoToPresetAsync(PtzPreset ptzPreset);
    }
}
