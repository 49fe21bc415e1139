/*
 * Holds the property keys for a storage item. Most keys equal their member names, but IsSigning
 * maps to "Signing" and MaxSizeInMb maps to "MaxSize".
 */
using System.ComponentModel;
using Telvonex.OptimizerCommon.Administration;
using VideoOS.Platform;
using VideoOS.ConfigurationAPI;

namespace GarlaLio.Options.SiteDesigner.Services.Private
{
    class StorageProperties
    {
        public static string Name => nameof(Name);
        public static string Description => nameof(Description);
        public static string DiskPath => nameof(DiskPath);
        public static string IsSigning => "Signing";
        public static string RetainMinutes => nameof(RetainMinutes);
        public static string MaxSizeInMb => "MaxSize";
        public static string IsDefault => nameof(IsDefault);
    }
}
