using System;

namespace Telvonex.Osc.Api
{
    /// <summary>
    /// Different capabilties of the OSC/VAPIX API.
    /// </summary>
    [Flags]
    public enum OscCapability
    {
        /// <summary>
        /// No capabilities at all.
        /// </summary>
        None = 0,

        // Basic capabilites

        /// <summary>
        /// Basic support, 
        /// </summary>
        Basic = 1 << 0,

        // Advanced capabilities

        /// <summary>
        /// Able to list disabled feature groups.
        /// </summary>
        ListDisabledFeatureGroups = 1 << 1,

        /// <summary>
        /// Able to disable a specified feature group.
        /// </summary>
        DisableFeatureGroup = 1 << 2,
    }
}
