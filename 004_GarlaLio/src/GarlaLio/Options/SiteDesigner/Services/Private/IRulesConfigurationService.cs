using System.Collections.Generic;
using VideoOS.ConfigurationAPI;

namespace GarlaLio.Options.SiteDesigner.Services.Private
{
    internal interface IRulesConfigurationService
    {
        /// <summary>
        /// Adds a rule under the given rules folder that is active in the given time interval and
        /// runs the start and stop actions.
        /// </summary>
        void AddIntervalRule(ConfigurationItem ruleFolder, string name, string description,
            string always, string useWithinTimeProfile, string withinTimeProfilePath, string useOutsideTimeProfile, string outsideTimeProfilePath,
            string useTimeOfDay, string timeOfDayStartTime, string timeOfDayEndTime, string useDaysOfWeek, string daysOfWeekList,
            List<RuleStartAction> startActions, List<RuleEndAction> stopActions);
    }
}
