/*
 * Holds the fixed keys for reading and writing device configuration item properties, each returned
 * as a literal by a static property. Channel is used to filter and order devices, and
 * RecordingEnabled is used to switch recording.
 */
namespace GarlaLio.Options.SiteDesigner.Services
{
    using System.ComponentModel;

    [Localizable(false)]
    internal class DeviceProperties
    {
        public static string GisPoint
        {
            get
            {
                return "GisPoint";
            }
        }

        public static string RecordingEnabled
        {
            get
            {
                return "RecordingEnabled";
            }
        }

        public static string Channel
        {
            get
            {
                return "Channel";
            }
        }

        public static string Name
        {
            get
            {
                return "Name";
            }
        }

        public static string Description
        {
            get
            {
                return "Description";
            }
        }
    }
}
