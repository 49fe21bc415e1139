/*
 * Contract of the device feature service: two events the caller subscribes to, and async
 * operations that take the device driver on every call, so the shown implementation stores no
 * device. Capabilities decide which request forms RequestFeaturesAsync uses. Execution and state
 * refresh depend on the events: input requests must be answered, and feature changes must have a
 * handler.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Osc.Data;

namespace Telvonex.Osc.Api
{
    public interface IApiService
    {
        event EventHandler<UserInputNeededEventArgs> OnUserInputNeeded;
        event EventHandler<FeatureChangedEventArgs> OnFeatureChanged;

        Task<FeatureGroup> RequestFeaturesAsync(IDeviceDriver deviceDriver, string locale, bool includeDisabledFeatures, CancellationToken ct = default(CancellationToken));
        Task<string> ExecuteFeatureAsync(IDeviceDriver deviceDriver, Feature feature, CancellationToken ct = default(CancellationToken));
        Task<OscCapability> GetCapabilitiesAsync(IDeviceDriver device, CancellationToken ct = default(CancellationToken));
        Task EnableFeatureGroupAsync(IDeviceDriver deviceDriver, FeatureGroup featureGroup, CancellationToken ct = default(CancellationToken));
        Task DisableFeatureGroupAsync(IDeviceDriver deviceDriver, FeatureGroup featureGroup, CancellationToken ct = default(CancellationToken));
        Task AddFeatureGroupAsync(IDeviceDriver deviceDriver, FeatureGroup featureGroup, CancellationToken ct = default(CancellationToken));
        Task RemoveFeatureGroupAsync(IDeviceDriver deviceDriver, FeatureGroup featureGroup, CancellationToken ct = default(CancellationToken));
        /// <summary>
        /// Unlike the other operations, this one takes no cancellation token, so a state refresh
        /// runs to completion once started.
        /// </summary>
        Task UpdateFeatureStatesAsync(IDeviceDriver deviceDriver, FeatureGroup featureGroup);
    }
}
