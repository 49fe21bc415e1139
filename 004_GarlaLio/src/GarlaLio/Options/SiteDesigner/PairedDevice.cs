/*
 * Pairs a VMS device with a design item and keeps the VMS device's UserData, cast to
 * ConfigurationItem, as its hardware.
 */
using GarlaLio.Options.SiteDesigner.Api;
using Telvonex.OptimizerCommon.Util;
using VideoOS.ConfigurationAPI;

namespace GarlaLio.Options.SiteDesigner
{
    /// <summary>
    /// A VMS device paired with a design device
    /// </summary>
    internal class PairedDevice
    {
        public PairedDevice(Device vmsDevice, SdItem designDevice)
        {
            Vms = vmsDevice;
            // Hardware is null when UserData is not a ConfigurationItem, because the cast uses as.
            Hardware = vmsDevice.UserData as ConfigurationItem;
            Design = designDevice;
        }


        public Device Vms { get; }


        public SdItem Design { get; }


        public ConfigurationItem Hardware { get; }
    }
}
