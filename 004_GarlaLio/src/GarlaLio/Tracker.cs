/*
 * Holds the tracker used across the plug-in. It starts as the factory's default instance, and Init
 * replaces it with one created and configured for the given prefix, such as "OSC".
 */
using System.ComponentModel;
using Telvonex.ApplicationTracking;
using Telvonex.OptimizerCommon.Tracking;


namespace GarlaLio
{
    [Localizable(false)]
    internal class Tracker
    {
        public static ITracker Instance { get; private set; } = TrackerFactory.Instance;


        public static void Init(string prefix, bool throwOnError = true)
        {
            Instance = TrackerHelper.Init(prefix);
            TrackerHelper.Configure(Instance, throwOnError);
            TrackerHelper.AddGlobalProperties(Instance);
        }
    }
}
