/*
 * Registers the microphone view item type with the client, giving it a fixed Id, an icon and a
 * localized name, turning printing off, and supplying a factory that creates a new
 * MicrophoneViewItemManager.
 */
using System;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using GarlaLio.Properties;
using System.Drawing;

namespace GarlaLio.MicrophoneView
{
    class MicrophoneViewItemPlugin : ViewItemPlugin
    {
        public override Guid Id { get; } = new Guid("FF8266E2-9A89-42C4-9EDD-25804F4CECB2");

        public override System.Drawing.Image Icon => Resources.Mic_16x16;

        public override string Name => Resources.MicrophoneViewTitle;

        public override bool IsPrintEnabled => false;

        public override ViewItemManager GenerateViewItemManager()
        {
            try
            {
                return new MicrophoneViewItemManager();
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
                // If the manager cannot be constructed, the exception goes to the tracker and the
                // caller gets null.
                return null;
            }
        }

        public override void Init()
        {
        }

        public override void Close()
        {
        }
    }
}
