/*
 * Contract for creating time profiles from the design's items and schedules.
 */
using GarlaLio.Options.SiteDesigner.Api;
using System.Collections.Generic;

namespace GarlaLio.Options.SiteDesigner.Services
{
    internal interface ISiteDesignerScheduleConfigService
    {
        void SetupTimeProfiles(IEnumerable<SdItem> designDevices, List<SdSchedule> sdSchedules);
    }
}
