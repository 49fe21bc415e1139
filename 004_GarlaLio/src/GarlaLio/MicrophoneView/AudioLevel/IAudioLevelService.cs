/*
 * Contract for asynchronously reading a device's audio alarm threshold.
 */
using System.Threading.Tasks;
using VideoOS.Platform;

namespace GarlaLio.MicrophoneView.AudioLevel
{
    internal interface IAudioLevelService
    {
        Task<double> GetThresholdValueAsync(FQID deviceFqid);
    }
}
