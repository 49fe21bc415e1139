/*
 * Contract for creating recording rules for paired devices from the design's schedules.
 */
using System.Collections.Generic;
using GarlaLio.Options.SiteDesigner.Api;

namespace GarlaLio.Options.SiteDesigner.Services
{
    internal interface ISiteDesignerRecordingRulesConfigService
    {
        void SetupRecordingRules(List<PairedDevice> pairedDevices, List<SdSchedule> designSchedules);
    }
}
