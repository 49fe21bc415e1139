// Stands in for Intermediate_Utility.DisplayAdapterInformation (native helper that names the machine's
// graphics cards). This one reads the display controllers (PCI class 0x03) from Linux sysfs.
using System;
using System.Collections.Generic;
using System.IO;

namespace Intermediate_Utility
{
    public static class DisplayAdapterInformation
    {
        private const string PciDevices = "/sys/bus/pci/devices";

        /// <summary>One entry per display controller, separated by ';' ("PCI vvvv:dddd (driver)"); empty when none.</summary>
        public static string GetGraphicsCard()
        {
            var cards = new List<string>();
            if (!Directory.Exists(PciDevices))
                return string.Empty;
            foreach (var device in Directory.GetDirectories(PciDevices))
            {
                var deviceClass = Read(device, "class");
                if (!deviceClass.StartsWith("0x03", StringComparison.Ordinal))
                    continue;
                string driver = null;
                foreach (var line in Read(device, "uevent").Split('\n'))
                    if (line.StartsWith("DRIVER=", StringComparison.Ordinal))
                        driver = line.Substring(7);
                cards.Add(string.Format("PCI {0}:{1}{2}", Read(device, "vendor").Replace("0x", ""), Read(device, "device").Replace("0x", ""),
                    driver == null ? "" : " (" + driver + ")"));
            }
            return string.Join(";", cards);
        }

        private static string Read(string device, string file)
        {
            var path = Path.Combine(device, file);
            return File.Exists(path) ? File.ReadAllText(path).Trim() : "";
        }
    }
}
