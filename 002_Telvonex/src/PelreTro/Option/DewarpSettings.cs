/*
 * Defines three XML-serializable settings shapes whose properties are all stored as XML
 * attributes, keeping their initial values when an attribute is absent. DewarpSettings combines
 * DewarpSettingsPrivate's display and snapshot options with AllowOperatorControl, which
 * DewarpSettingsFollowServer holds alone.
 */
using System.Xml.Serialization;

namespace PelreTro.Option
{
    public class DewarpSettings
    {
        /// <summary>
        /// Stored XML uses the attribute name Renderer, not the property name, so renaming the
        /// attribute stops existing data from being read into this flag.
        /// </summary>
        [XmlAttribute("Renderer")]
        public bool IsCompatibilityMode { get; set; } = false;
        [XmlAttribute("ShowFPS")]
        public bool ShowFPS { get; set; } = false;
        /// <summary>
        /// Defaults to 50; nothing here limits its range.
        /// </summary>
        [XmlAttribute("JoystickSensitivity")]
        public int JoystickSensitivity { get; set; } = 50;
        [XmlAttribute("ShowOverlay")]
        public bool ShowOverlay { get; set; } = true;
        [XmlAttribute("SnapshotPath")]
        public string SnapshotPath { get; set; } = @"C:\Snapshots";
        [XmlAttribute("EnableSnapshots")]
        public bool EnableSnapshots { get; set; } = true;
        [XmlAttribute("AllowOperatorControl")]
        public bool AllowOperatorControl { get; set; } = true;
    }
    
    public class DewarpSettingsFollowServer
    {
        [XmlAttribute("AllowOperatorControl")]
        public bool AllowOperatorControl { get; set; } = true;
    }
    
    public class DewarpSettingsPrivate
    {
        [XmlAttribute("Renderer")]
        public bool IsCompatibilityMode { get; set; } = false;
        [XmlAttribute("ShowFPS")]
        public bool ShowFPS { get; set; } = false;
        [XmlAttribute("JoystickSensitivity")]
        public int JoystickSensitivity { get; set; } = 50;
        [XmlAttribute("ShowOverlay")]
        public bool ShowOverlay { get; set; } = true;
        [XmlAttribute("SnapshotPath")]
        public string SnapshotPath { get; set; } = @"C:\Snapshots";
        [XmlAttribute("EnableSnapshots")]
        public bool EnableSnapshots { get; set; } = true;
    }
}
