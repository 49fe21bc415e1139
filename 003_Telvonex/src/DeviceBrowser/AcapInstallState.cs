using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Telvonex.DeviceBrowser
{
    /// <summary>
    /// The ACAP versions installed on one device, identified by serial number, as seen at
    /// <see cref="Timestamp"/>. A newer state for the same device replaces an older one.
    /// </summary>
    [Serializable]
    [DataContract]
    public class AcapInstallState
    {
        /// <summary>
        /// For serializers.
        /// </summary>
        public AcapInstallState()
        {
            AcapVersionList = new List<AcapVersion>();
            Timestamp = DateTime.UtcNow;
        }

        /// <summary>
        /// A state taken now. The list is copied.
        /// </summary>
        /// <param name="acapVersionList">Installed ACAP versions.</param>
        /// <param name="deviceSerialNumber">Serial number of the device.</param>
        /// <param name="architecture">Processor architecture of the device, if known.</param>
        public AcapInstallState(IEnumerable<AcapVersion> acapVersionList, string deviceSerialNumber, string architecture = null)
        {
            AcapVersionList = (acapVersionList ?? Enumerable.Empty<AcapVersion>()).Select(v => new AcapVersion(v)).ToList();
            DeviceSerialNumber = deviceSerialNumber;
            Architecture = architecture;
            Timestamp = DateTime.UtcNow;
        }

        /// <summary>
        /// A copy, timestamp included.
        /// </summary>
        public AcapInstallState(AcapInstallState acapInstallState)
            : this(acapInstallState.AcapVersionList, acapInstallState.DeviceSerialNumber, acapInstallState.Architecture)
        {
            Timestamp = acapInstallState.Timestamp;
        }

        /// <summary>
        /// Serial number of the device.
        /// </summary>
        [DataMember]
        public string DeviceSerialNumber { get; set; }

        /// <summary>
        /// Installed ACAP versions.
        /// </summary>
        [DataMember]
        public List<AcapVersion> AcapVersionList { get; set; }

        /// <summary>
        /// Processor architecture of the device; empty when unknown.
        /// </summary>
        [DataMember]
        public string Architecture { get; set; }

        /// <summary>
        /// When the state was taken (UTC).
        /// </summary>
        [DataMember]
        public DateTime Timestamp { get; set; }
    }
}
