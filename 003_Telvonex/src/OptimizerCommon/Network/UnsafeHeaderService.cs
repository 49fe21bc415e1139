using System;
using System.Reflection;
using System.Net.Configuration;
using Telvonex.LoggerRegistryConfig;
using System.Globalization;

namespace Telvonex.OptimizerCommon.Network
{
    /// <summary>
    /// Turns on lenient HTTP header parsing for the whole process by setting a framework-internal
    /// field through reflection. Each lookup logs and gives up if that internal member is absent.
    /// </summary>
    public class UnsafeHeaderService
    {
        public void Start()
        {
            SetAllowUnsafeHeaderParsing20();
        }

        /// <summary>
        /// Same effect as the useUnsafeHeaderParsing configuration setting, applied at runtime, and
        /// it affects every request in the AppDomain, not just this driver's.
        /// </summary>
        private static void SetAllowUnsafeHeaderParsing20()
        {
            // Get the assembly that contains the internal class
            Assembly assembly = Assembly.GetAssembly(typeof(SettingsSection));
            if (assembly == null)
            {
                Log.Error("Could not get assembly for SettingsSection - could not enable unsafe headers");
                return;
            }
            // Use the assembly in order to get the internal type for the internal class
            Type type = assembly.GetType("System.Net.Configuration.SettingsSectionInternal");
            if (type == null)
            {
                Log.Error("Could not get SettingsSectionInternal type - could not enable unsafe headers");
                return;
            }

            // Use the internal static property to get an instance of the internal settings class.
            // If the static instance isn't created already the invoke will create it
            object obj = type.InvokeMember("Section",  BindingFlags.Static | BindingFlags.GetProperty | BindingFlags.NonPublic, 
            null, null, new object[] { }, CultureInfo.InvariantCulture);
            if (obj == null)
            {
                Log.Error("Could not get instance of Section - could not enable unsafe headers");
                return;
            }
            
            // Locate the private field that controls the unsafe header parsing in the internal class
            FieldInfo fieldInfo = type.GetField("useUnsafeHeaderParsing", BindingFlags.NonPublic | BindingFlags.Instance);
            if (fieldInfo == null)
            {
                Log.Error("Could not get field info - could not enable unsafe headers");
                return;
            }

            // Set the value so that unsafe header parsing is enabled
            fieldInfo.SetValue(obj, true);
        }
    }
}
