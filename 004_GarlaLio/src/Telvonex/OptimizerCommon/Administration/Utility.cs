/*
 * Reads a hardware password through the configuration API client in two ReadPasswordHardware
 * invocations. It returns the password, or an empty string when any step does not give the
 * expected item type or state.
 */
using System;
using System.Linq;
using System.ServiceModel;
using VideoOS.ConfigurationAPI;

namespace Telvonex.OptimizerCommon.Administration
{
    class Utility
    {
        /// <summary>
        /// Utilities to read Camera password
        /// </summary>
        /// <param name="item">Camera Configuration</param>
        /// <returns>Camera password in clear text or empty</returns>
        /// https://doc.developer.milestonesys.com/html/index.html?base=/mipsdkSamples/gs_execute_commands_on_device.html&tree=tree_search.html
        /// https://doc.developer.milestonesys.com/html/index.html?base=mipsdkSamples/gs_encrpyt_hwpkw.html&amp;tree=tree_search.html
        /// http://forums.milestonesys.com/t/7vbq0ua/no-password-being-returned-on-the-getproperties-invoke-info
        public static string GetPassword(ConfigurationItem item, MipSdk.ConfigApiClient client)
        {
            try
            {
                // The first call, on the configuration item, yields an InvokeInfo item; that item
                // is then invoked with the same method name to get the actual result.
                var invokeInfo = client.InvokeMethod(item, "ReadPasswordHardware");
                if (invokeInfo != null)
                {
                    if (invokeInfo.ItemType == "InvokeInfo")
                    {
                        var invokeResuilt = client.InvokeMethod(invokeInfo, "ReadPasswordHardware");
                        if (invokeResuilt != null)
                        {
                            if (invokeResuilt.ItemType == "InvokeResult")
                            {
                                var state = invokeResuilt.Properties.FirstOrDefault(p => p.Key == "State");
                                // Only a State of exactly "Success" returns a value; a missing
                                // State, any other state, a null reply or an unexpected ItemType
                                // at either step falls through to the empty string.
                                if (state != null && state.Value == "Success")
                                {
                                    // The password is taken by position as the first property
                                    // rather than by key, so this depends on the order of the
                                    // result's properties.
                                    return invokeResuilt.Properties[0].Value;
                                }
                            }
                        }
                    }
                }
            }
            catch (FaultException<ArgumentNullException> ae)
            {
                // Only FaultException<ArgumentNullException> is caught and tracked here; any other
                // exception from InvokeMethod propagates to the caller.
                Tracking.Tracker.Instance.TrackError("Argument Null Exception", ae, $"item = {item}");
            }
            return string.Empty;
        }
    }
}
