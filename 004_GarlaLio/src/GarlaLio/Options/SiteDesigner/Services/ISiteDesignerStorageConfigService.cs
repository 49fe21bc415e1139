/*
 * Contract that starts storage setup for the given paired devices.
 */
using System.Collections.Generic;

namespace GarlaLio.Options.SiteDesigner.Services
{
    internal interface ISiteDesignerStorageConfigService
    {
        void StartStorageSetup(List<PairedDevice> pairedDevices);
    }
}
