/*
 * Contract for applying device information to paired devices, using the design's maps.
 */
using System.Collections.Generic;
using GarlaLio.Options.SiteDesigner.Api;

namespace GarlaLio.Options.SiteDesigner.Services
{
    internal interface ISiteDesignerDeviceInfoConfigService
    {
        void SetupDeviceInfo(List<PairedDevice> pairedDevices, List<SdMap> maps);
    }
}
