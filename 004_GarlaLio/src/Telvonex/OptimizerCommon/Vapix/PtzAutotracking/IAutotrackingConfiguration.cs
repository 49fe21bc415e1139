using System.Threading;
using System.Threading.Tasks;

namespace Telvonex.OptimizerCommon.Vapix.PtzAutotracking
{
    /// <summary>
    /// The PTZ autotracking application's settings on the device: whether it tracks, and which
    /// object it follows.
    /// </summary>
    internal interface IAutotrackingConfiguration
    {
        Task<bool> IsSupportedAsync(CancellationToken ct = default(CancellationToken));

        Task<bool> GetStateAsync(CancellationToken ct = default(CancellationToken));

        Task SetStateAsync(bool enabled, CancellationToken ct = default(CancellationToken));

        Task SetTargetAsync(int targetId, CancellationToken ct = default(CancellationToken));
    }
}
