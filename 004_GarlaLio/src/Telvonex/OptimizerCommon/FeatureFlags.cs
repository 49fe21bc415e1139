/*
 * Gives on/off switches for optional features, each read as a named boolean value under one fixed
 * registry key through a shared IRegistryService. Every property goes to the registry again on
 * each access, and nothing is cached here. So a changed value is picked up by the next read, and
 * every flag check costs a registry lookup.
 */
using Telvonex.OptimizerCommon.Util;
using System.ComponentModel;

namespace Telvonex.OptimizerCommon
{
    /// <summary>
    /// Marks the value-name string literals as text that is not meant to be translated.
    /// </summary>
    [Localizable(false)]
    class FeatureFlags
    {
        /// <summary>
        /// This single instance is created when the type is first used, and every flag reads
        /// through it. Each value name below is looked up relative to its key.
        /// </summary>
        static IRegistryService registryService = new RegistryService("SOFTWARE\\Telvonex Communications\\TELVONEX Optimizer for Milestone XProtect\\Features");

        /// <summary>
        /// Every flag passes false as the fallback to ReadBool. Each string must match the registry
        /// value name exactly, because renaming the property does not rename the value that is
        /// read.
        /// </summary>
        public static bool PasswordManager => registryService.ReadBool("PasswordManager", false);
        public static bool PtzAutotracking  => registryService.ReadBool("PtzAutotracking", false);
        public static bool SpeakerManager => registryService.ReadBool("SpeakerManager", false);
        public static bool LpvSearch => registryService.ReadBool("LpvSearch", false);
        public static bool SiteController => registryService.ReadBool("SiteController", false);
        public static bool OscManager => registryService.ReadBool("OscManager", false);
        public static bool EventPluginManager => registryService.ReadBool("EventPluginManager", false);
        public static bool DirectDeviceConnection => registryService.ReadBool("DirectDeviceConnection", false);
        public static bool RoleSettings => registryService.ReadBool("RoleSettings", false);
        /// <summary>
        /// The registry value name is "TelvonexWebView", not the property name, so renaming either side
        /// breaks the lookup.
        /// </summary>
        public static bool TelvonexWebViewPlugin => registryService.ReadBool("TelvonexWebView", false);
        public static bool SystemOverview => registryService.ReadBool("SystemOverview", false);
        public static bool LicensePlateListManager => registryService.ReadBool("LicensePlateListManager", false);
        public static bool MicrophoneView => registryService.ReadBool("MicrophoneView", false);
        public static bool AudioManagerEdge => registryService.ReadBool("AudioManagerEdge", false);
        public static bool VehicleColor => registryService.ReadBool("VehicleColor", false);
        public static bool ForensicServerSearch => registryService.ReadBool("ForensicServerSearch", false);
        public static bool SiteDesignerImport => registryService.ReadBool("SiteDesignerImport", false);
        public static bool ClothingColor => registryService.ReadBool("ClothingColor", false);
        public static bool IntercomAuxiliaryActions => registryService.ReadBool("IntercomAuxiliaryActions", false);
        public static bool EventHelper => registryService.ReadBool("EventHelper", false);
    }
}
