/*
 * Decides whether a device FQID belongs to a Telvonex device by loading its hardware and device
 * configuration items and checking the hardware "Model" property. It also reports the channel
 * number and an interconnected flag through out parameters. One DeviceConfigurationItems instance
 * is refilled by each call and read right after, so calls on one service instance share that
 * state. Failures are logged with a message chosen by exception type and then rethrown to the
 * caller.
 */
using System;
using System.ComponentModel;
using System.Linq;
using VideoOS.ConfigurationAPI;
using VideoOS.Platform;
using static System.String;
using Telvonex.OptimizerCommon.Administration.MipSdk;
using Log = Telvonex.LoggerRegistryConfig.Log;
using System.ServiceModel;

namespace Telvonex.OptimizerCommon.Administration
{
    [Localizable(false)]
    internal partial class HardwareConfigurationServiceEx : IHardwareConfigurationService
    {
        /// <summary>
        /// Reused for every call: HardwareConfigurationItem, DeviceConfigurationItem and
        /// IsInterconnected are read just after PopulateConfigurationItems fills them.
        /// </summary>
        private readonly DeviceConfigurationItems deviceConfigurationItems;

        public HardwareConfigurationServiceEx()
        {
            deviceConfigurationItems = new DeviceConfigurationItems();
        }

        public bool IsTelvonexDevice(FQID deviceFqid)
        {
            return IsTelvonexDevice(deviceFqid, out _, out _, out _);
        }

        public bool IsTelvonexDevice(FQID device, out string modelName, out int channel, out bool isInterconnected)
        {
            try
            {
                // Assigned first so the out value is set before anything can throw; it stays 0
                // unless a Channel property parses as an integer.
                channel = 0;
                deviceConfigurationItems.PopulateConfigurationItems(device, false, false, null);
                var hardware = deviceConfigurationItems.HardwareConfigurationItem;
                // Null when there is no hardware item, no properties or no "Model" key.
                modelName = hardware?.Properties?.FirstOrDefault(p => p.Key == "Model")?.Value;
                // TryParse returns false for a missing (null) or non-numeric value such as "abc",
                // leaving channel at 0.
                if (int.TryParse(
                        deviceConfigurationItems.DeviceConfigurationItem.Properties
                            .FirstOrDefault(p => p.Key == "Channel")?.Value, out var ch))
                {
                    channel = ch;
                }

                // An empty or missing model gives false without calling DeviceHelper.
                return !IsNullOrEmpty(modelName) && DeviceHelper.IsTelvonexDevice(modelName, out _, out _);
            }
            catch (Exception e)
            {
                switch (e)
                {
                    case InvalidOperationException _:
                        Log.Error("Error checking if Telvonex device", e);
                        break;
                    // Cases are tested in order, so this guarded case must stay above the general
                    // ServerExceptionFault case: a fault whose message contains "guid" in any
                    // casing is logged at Info instead of Error.
                    case FaultException<ConfigurationFaultException.ServerExceptionFault> _ when e.Message.ToLower().Contains("guid"):
                        Log.Info("Check Telvonex Device failed due to bug when using devicepack 10.3 ");
                        break;
                    case FaultException<ConfigurationFaultException.UnauthorizedAccessFault> _:
                        Log.Error(
                            "Insufficient permissions trying to determine if Telvonex device.", e);
                        break;
                    case FaultException<ConfigurationFaultException.ServerExceptionFault> _:
                        Log.Error(
                            "Server exception when trying to determine if Telvonex device.", e);
                        break;
                    case CommunicationException _:
                        Log.Error("Communication error checking if Telvonex device", e);
                        break;
                    case TimeoutException _:
                        Log.Error("Timeout checking if Telvonex device", e);
                        break;
                    case MIPException _:
                        Log.Error("Communication error checking if Telvonex device", e);
                        break;
                }
                // Every exception, including types no case matches, is rethrown with its stack
                // trace kept; the switch only picks the log message.
                throw;
            }
            finally
            {
                // Runs on success and on failure, so this out value is set even when an exception
                // propagates, taken from whatever state the items hold after the populate attempt.
                isInterconnected = deviceConfigurationItems.IsInterconnected;
            }
        }
    }
}
