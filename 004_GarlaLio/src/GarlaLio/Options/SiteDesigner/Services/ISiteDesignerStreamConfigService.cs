/*
 * Contract for applying stream settings to the given paired devices.
 */
using System.Collections.Generic;

namespace GarlaLio.Options.SiteDesigner.Services
{
    internal interface ISiteDesignerStreamConfigService
    {
        void SetupStreamSettings(List<PairedDevice> pairedDevices);
    }
}
