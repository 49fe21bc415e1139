/*
 * Async contract to set an autotracking target by numeric id, switch tracking on or off, and read
 * whether it is on.
 */
using System.Threading;
using System.Threading.Tasks;

namespace GarlaLio.PtzAutotracking
{
    internal interface IAutotrackingService
    {
        Task SetAutotrackingTargetAsync(int targetId);
        Task SetAutotrackingStateAsync(bool trackingStateOn);
        Task<bool> GetAutotrackingStateAsync(CancellationToken ct = default);
    }
}
