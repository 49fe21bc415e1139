/*
 * Matches a device when the lowercased filter text occurs in its model, name, host or serial
 * number, checked in that order and stopping at the first hit.
 */
using System;
using System.Linq;

namespace Telvonex.DeviceBrowser.CameraAssistant
{
    class DeviceTextFilter : IDeviceFilter
    {
        public DeviceTextFilter(string text)
        {
            // Only the constructor lowercases; a value later assigned to Text is compared as
            // given.
            Text = text.ToLowerInvariant();
        }

        public string Name => "Text Filter";

        public string Text { get; set; }

        public bool IsMatch(Device device)
        {
            if (MatchText(device.Model))
                return true;

            if (MatchText(device.Name))
                return true;

            if (MatchText(device.Host))
                return true;

            if (MatchText(device.SerialNumber))
                return true;

            return false;
        }

        bool MatchText(string text)
        {
            if (string.IsNullOrEmpty(text))
                return false;

            // An empty filter text matches any non-empty field.
            return text.ToLowerInvariant().Contains(Text);
        }
    }
}
