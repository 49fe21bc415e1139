using System.ComponentModel;
using Telvonex.ApplicationTracking;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Tracking
{
    /// <summary>
    /// Sets up the tracker of a plugin: the shared tracker, its error handling and the properties
    /// every event of the plugin carries.
    /// </summary>
    [Localizable(false)]
    internal static class TrackerHelper
    {
        /// <summary>
        /// Starts the shared tracker with the event name prefix of the plugin and returns it.
        /// </summary>
        public static ITracker Init(string prefix)
        {
            Tracker.Init(prefix);
            return Tracker.Instance;
        }

        /// <summary>
        /// With throwOnError, a failure while recording is thrown to the caller instead of being
        /// swallowed.
        /// </summary>
        public static void Configure(ITracker tracker, bool throwOnError)
        {
            tracker.ThrowOnError = throwOnError;
        }

        /// <summary>
        /// Properties sent with every event: the environment and the product it runs in.
        /// </summary>
        public static void AddGlobalProperties(ITracker tracker)
        {
            tracker.SetProperty("Environment", EnvironmentManager.Instance?.EnvironmentType.ToString());
            tracker.SetProperty("Product", EnvironmentManager.Instance?.EnvironmentProduct);
        }

        /// <summary>
        /// The model part of a device name, e.g. "TELVONEX Q6135-LE Front" gives "Q6135-LE"; empty when
        /// the name has none.
        /// </summary>
        public static string FindModel(string deviceName)
        {
            return deviceName == null ? string.Empty : Tracker.FindModel(deviceName);
        }
    }
}
