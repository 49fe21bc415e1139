/*
 * Sends JSON commands over HTTP POST through an IDeviceDriver to the camera's autotracking
 * settings endpoint, to set the tracked target, read whether tracking is enabled, and switch
 * tracking on or off. Each body is built by string concatenation with apiVersion, context, method
 * and params fields. The last raw reply is kept in a shared field. Error handling differs: the two
 * target and get-state methods catch only DeviceDriverException, so their empty-response exception
 * reaches the caller, while SetAutotrackingStateAsync catches every exception and only logs it.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Network;

namespace GarlaLio.PtzAutotracking
{
    [System.ComponentModel.Localizable(false)]
    internal class AutoTrackingService : IAutoTrackingService
    {
        private readonly IDeviceDriver deviceDriver;
        private string response;

        public AutoTrackingService(IDeviceDriver deviceDriver)
        {
            this.deviceDriver = deviceDriver;
        }

        public async Task SetAutotrackingTargetAsync(int targetId)
        {
            try
            {
                var requestData =
                    "{\"apiVersion\": \"1.0\"," +
                    "\"context\": \"Optimizer\"," +
                    "\"method\": \"setAutotrackingTarget\"," +
                    "\"params\": { " +
                    "\"targetId\": " + targetId +
                    "}}";
                // The integer is concatenated as a bare JSON number. For example, targetId 7 gives
                // "targetId": 7.
                response = await deviceDriver.SendPostCommandAsync("local/telvonex-ptz-autotracking/settings.fcgi", requestData);

                if (string.IsNullOrEmpty(response))
                {
                    throw new Exception("Failed to set the correct tracking state. Response empty.");
                }
            }
            catch (DeviceDriverException e)
            {
                Log.Error("Set autotracking target failed: {0}", e.Message);
            }
        }

        public async Task<bool> GetAutotrackingStateAsync(CancellationToken ct)
        {
            try
            {
                var requestData = 
                    "{\"apiVersion\": \"1.0\"," +
                    "\"context\": \"Optimizer\"," +
                    "\"method\": \"getAutotrackingState\"," +
                    "\"params\": { }}";
                // This is the only call that passes a cancellation token to the driver.
                response = await deviceDriver.SendPostCommandAsync("local/telvonex-ptz-autotracking/settings.fcgi", requestData, ct);

                if (string.IsNullOrEmpty(response))
                {
                    throw new Exception("Failed to get the correct tracking state. Response empty.");
                }

                // The pattern needs this exact spacing around the braces and colons. A reply
                // formatted differently gives an empty capture and so false.
                string enabled = Regex.Match(response, "\"data\": { \"enabled\": (.*?) }").Groups[1].Value;

                // Only the literal true enables tracking. Any other captured text, a missing match
                // or a driver error all return false.
                if (enabled == "true")
                {
                    return true;
                }
            }
            catch (DeviceDriverException e)
            {
                Log.Error("Get autotracking state failed: {0}", e.Message);
            }

            return false;
        }

        public async Task SetAutotrackingStateAsync(bool trackingStateOn)
        {
            try
            {
                // The flag is written as lowercase JSON text because bool.ToString would produce
                // "True" or "False".
                var state = "true";
                
                if (!trackingStateOn) state = "false";

                var requestData =
                    "{\"apiVersion\": \"1.0\"," +
                    "\"context\": \"Optimizer\"," +
                    "\"method\": \"setAutotrackingState\"," +
                    "\"params\": { " +
                    "\"enabled\": " + state +
                "}}";
                response = await deviceDriver.SendPostCommandAsync("local/telvonex-ptz-autotracking/settings.fcgi", requestData);

                if (string.IsNullOrEmpty(response))
                {
                    throw new Exception("Failed to set the correct tracking state. Response empty.");
                }
            }
            catch (Exception e)
            {
                Log.Error("DriverCommand setAutotrackingState failed", e);
            }
        }
    }
}
