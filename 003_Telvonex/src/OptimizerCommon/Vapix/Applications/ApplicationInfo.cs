/*
 * Maps one application element of the device's list reply through XmlSerializer, reading each
 * property from an XML attribute of the same name. ApplicationListResponse collects these objects
 * and ApplicationManagementService fills them.
 */
using System;
using System.Xml.Serialization;

namespace Telvonex.OptimizerCommon.Vapix.Applications
{
    [Serializable]
    public class ApplicationInfo
    {
        [XmlAttribute("Name")]
        public string Name { get; set; }

        [XmlAttribute("NiceName")]
        public string NiceName { get; set; }

        [XmlAttribute("Vendor")]
        public string Vendor { get; set; }

        [XmlAttribute("Version")]
        public string Version { get; set; }

        [XmlAttribute("ApplicationID")]
        public string ApplicationID { get; set; }

        [XmlAttribute("License")]
        public LicenseStatus License { get; set; }

        /// <summary>
        /// XmlSerializer reads this attribute as an XML date-time value, so a date in another
        /// format makes deserialization fail.
        /// </summary>
        [XmlAttribute("LicenseExpirationDate")]
        public DateTime LicenseExpirationDate { get; set; }

        [XmlAttribute("Status")]
        public Status Status { get; set; }

        [XmlAttribute("ConfigurationPage")]
        public string ConfigurationPage { get; set; }

        [XmlAttribute("ValidationResult")]
        public string ValidationResult { get; set; }
    }
}
