/*
 * Wraps the device autotracking configuration so that setting the target, reading the on/off state
 * and setting the state each forward to the injected configuration and log a caught exception
 * instead of surfacing it. The state read falls back to false when it fails, so a caller cannot
 * tell an off state from a failed read.
 */
namespace GarlaLio.PtzAutotracking
{
    using System;
    using System.ComponentModel;
    using System.Threading;
    using System.Threading.Tasks;

    using Telvonex.LoggerRegistryConfig;
    using Telvonex.OptimizerCommon.Network;
    using Telvonex.OptimizerCommon.Vapix.PtzAutotracking;

    [Localizable(false)]
    internal class AutotrackingService : IAutotrackingService
    {
        private readonly IAutotrackingConfiguration autoTrackingConfiguration;

        public AutotrackingService(IAutotrackingConfiguration autotrackingConfiguration)
        {
            this.autoTrackingConfiguration = autotrackingConfiguration;
        }

        /// <summary>
        /// Only DeviceDriverException is caught here. Any other exception from SetTargetAsync
        /// reaches the awaiting caller, unlike the two state methods, which catch every exception.
        /// </summary>
        public async Task SetAutotrackingTargetAsync(int targetId)
        {
            try
            {
                await this.autoTrackingConfiguration.SetTargetAsync(targetId);
            }
            catch (DeviceDriverException e)
            {
                Log.Error($"Set autotracking target failed: {e.Message}");
            }
        }

        public async Task<bool> GetAutotrackingStateAsync(CancellationToken ct)
        {
            bool trackingStateOn;

            try
            {
                trackingStateOn = await this.autoTrackingConfiguration.GetStateAsync(ct);
            }
            catch (Exception e)
            {
                Log.Error($"Get autotracking state failed: {e.Message}");
                return false;
            }

            return trackingStateOn;
        }

        public async Task SetAutotrackingStateAsync(bool trackingStateOn)
        {
            try
            {
                await this.autoTrackingConfiguration.SetStateAsync(trackingStateOn);
            }
            catch (Exception e)
            {
                Log.Error("DriverCommand setAutotrackingState failed", e);
            }
        }
    }
}
