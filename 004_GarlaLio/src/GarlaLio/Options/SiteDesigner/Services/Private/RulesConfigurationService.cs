/*
 * Builds an interval rule on a site through a chain of AddRule method invocations. AddIntervalRule
 * starts on the rule folder, then alternates between setting parameters on the returned item and
 * invoking it again. Each step works on the item the previous invocation returned. The start
 * action list, the stop rule type and the stop action list are set only when the current item
 * exposes that key. SetRuleNameAndDescription and SetRuleIntervals follow the same pattern and
 * return the new item, so the caller must replace its reference with their result. A final
 * invocation's State must be "Success"; any other result throws.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Telvonex.OptimizerCommon.Administration;
using VideoOS.ConfigurationAPI;
using VideoOS.Platform;

namespace GarlaLio.Options.SiteDesigner.Services.Private
{
    [Localizable(false)]
    class RulesConfigurationService : BaseConfigurationService, IRulesConfigurationService
    {
        /// <summary>
        /// This value is written to both the start rule type and the stop rule type parameters.
        /// </summary>
        private static readonly string TimeIntervalRuleType = "Interval rule type"; 
        private static readonly string AddRuleMethod = "AddRule";


        public RulesConfigurationService(ServerId siteId) : base(siteId)
        {
        }

        /// <summary>
        /// The condition flags arrive as strings and are read with Boolean.TryParse. startActions
        /// and stopActions are both enumerated unconditionally, so neither may be null.
        /// </summary>
        public void AddIntervalRule(ConfigurationItem ruleFolder, string name, string description, 
            string always, string useWithinTimeProfile, string withinTimeProfilePath, string useOutsideTimeProfile, string outsideTimeProfilePath, 
            string useTimeOfDay, string timeOfDayStartTime, string timeOfDayEndTime, string useDaysOfWeek, string daysOfWeekList,
            List<RuleStartAction> startActions, List<RuleEndAction> stopActions)
        {
            // The first invocation on the folder returns the item that all later steps fill in and
            // re-invoke.
            var methodInfo = InvokeMethod(ServiceSiteId, ruleFolder, AddRuleMethod, true);
            methodInfo = SetRuleNameAndDescription(methodInfo, name, description);
            SetParameter(methodInfo, RuleProperties.StartRuleType, TimeIntervalRuleType);

            // Re-invoked after the start rule type is set; SetRuleIntervals then works on the item
            // this call returns.
            methodInfo = InvokeMethod(ServiceSiteId, methodInfo, AddRuleMethod, true);
            methodInfo = SetRuleIntervals(methodInfo, always, useWithinTimeProfile, withinTimeProfilePath, useOutsideTimeProfile, outsideTimeProfilePath, useTimeOfDay, timeOfDayStartTime, timeOfDayEndTime, useDaysOfWeek, daysOfWeekList);

            // Action names are joined only if the current item has a StartActions key; actions "A"
            // and "B" give "A,B". The invocation that follows returns the item on which the
            // per-action parameters are set.
            if (methodInfo.Properties.FirstOrDefault(p => p.Key == RuleProperties.StartActions) != null)
            {
                var value = $"{String.Join(",", startActions.Select(a => a.Name))}";
                SetParameter(methodInfo, RuleProperties.StartActions, value);
                methodInfo = InvokeMethod(ServiceSiteId, methodInfo, AddRuleMethod, true);
            }

            foreach (var ra in startActions)
            {
                foreach (var parameter in ra.Parameters)
                {
                    // Each key is qualified by phase and action name, so parameter "Y" of action
                    // "X" becomes "Start.X.Y".
                    SetParameter(methodInfo, $"Start.{ra.Name}.{parameter.Key}", parameter.Value);
                }
            }

            // Runs whether or not any start parameter was set; its result is the item checked for
            // a stop rule type key.
            methodInfo = InvokeMethod(ServiceSiteId, methodInfo, AddRuleMethod, true);

            // The stop rule type is set only if the item offers that key; otherwise the current
            // item is kept without another invocation.
            if (methodInfo.Properties.FirstOrDefault(p => p.Key == RuleProperties.StopRuleType) != null)
            {
                SetParameter(methodInfo, RuleProperties.StopRuleType, TimeIntervalRuleType);
                methodInfo = InvokeMethod(ServiceSiteId, methodInfo, AddRuleMethod, true);
            }

            if (methodInfo.Properties.FirstOrDefault(p => p.Key == RuleProperties.StopActions) != null)
            {
                var value = $"{String.Join(",", stopActions.Select(a => a.Name))}";
                SetParameter(methodInfo, RuleProperties.StopActions, value);
                methodInfo = InvokeMethod(ServiceSiteId, methodInfo, AddRuleMethod, true);
            }

            // Stop parameters use the same qualified form with a "Stop." prefix and are set on the
            // item from the latest invocation.
            foreach (var ea in stopActions)
            {
                foreach (var parameter in ea.Parameters)
                {
                    SetParameter(methodInfo, $"Stop.{ea.Name}.{parameter.Key}", parameter.Value);
                }
            }

            // The last invocation passes false and returns a result item. A missing State
            // property, or any value other than "Success", throws with the item's text in the
            // message.
            var outputItem = InvokeMethod(ServiceSiteId, methodInfo, AddRuleMethod, false);
            var state = outputItem.Properties.FirstOrDefault(p => p.Key == "State");
            if (state == null || state.Value != "Success")
            {
                throw new Exception($"Failed to add rule: {outputItem}");
            }
        }

        /// <summary>
        /// Sets the name and description, then invokes, so the caller continues from the returned
        /// item rather than the one passed in.
        /// </summary>
        private ConfigurationItem SetRuleNameAndDescription(ConfigurationItem methodInfo, string name, string description)
        {
            SetParameter(methodInfo, RuleProperties.Name, name);
            SetParameter(methodInfo, RuleProperties.Description, description);
            return InvokeMethod(ServiceSiteId, methodInfo, AddRuleMethod, true);
        }

        /// <summary>
        /// Each branch ends with at least one invocation, so the returned item always comes from
        /// the latest invocation, never the one passed in.
        /// </summary>
        private ConfigurationItem SetRuleIntervals(ConfigurationItem methodInfo, string always, string useWithinTimeProfile, string withinTimeProfilePath, string useOutsideTimeProfile, string outsideTimeProfilePath, string useTimeOfDay, string timeOfDayStartTime, string timeOfDayEndTime, string useDaysOfWeek, string daysOfWeekList)
        {
            // boolOut ends false both when always parses as false and when it fails to parse.
            // Therefore the else-if below runs in every case where the always branch does not.
            bool boolOut;


            // Always active
            if (Boolean.TryParse(always, out boolOut) & boolOut)
            {
                // On this path only the Always flag is set; the time profile, time of day and days
                // of week arguments are not used.
                SetParameter(methodInfo, RuleProperties.Always, always);
                methodInfo = InvokeMethod(ServiceSiteId, methodInfo, AddRuleMethod, true);
            }
            else if (!boolOut)
            {
                // The four flags are parsed before the first invocation and reused after it. Each
                // is false for text that is not a valid Boolean, so "yes" disables its condition.
                bool withinTimeProfile;
                if (Boolean.TryParse(useWithinTimeProfile, out withinTimeProfile) & withinTimeProfile)
                {
                    SetParameter(methodInfo, RuleProperties.WithinTimeProfile, useWithinTimeProfile);
                }

                bool outsideTimeProfile;
                if (Boolean.TryParse(useOutsideTimeProfile, out outsideTimeProfile) & outsideTimeProfile)
                {
                    SetParameter(methodInfo, RuleProperties.OutsideTimeProfile, useOutsideTimeProfile);
                }

                bool timeOfDay;
                if (Boolean.TryParse(useTimeOfDay, out timeOfDay) & timeOfDay)
                {
                    SetParameter(methodInfo, RuleProperties.TimeOfDayBetween, useTimeOfDay);
                }

                bool daysOfWeek;
                if (Boolean.TryParse(useDaysOfWeek, out daysOfWeek) & daysOfWeek)
                {
                    SetParameter(methodInfo, RuleProperties.DaysOfWeek, useDaysOfWeek);
                }

                // Invoking after the flag keys are set returns the item on which the nested keys
                // are set below.
                methodInfo = InvokeMethod(ServiceSiteId, methodInfo, AddRuleMethod, true);

                if (withinTimeProfile)
                {
                    SetParameter(methodInfo, RuleProperties.SelectedWithinTimeProfile, withinTimeProfilePath);
                }

                if (outsideTimeProfile)
                {
                    SetParameter(methodInfo, RuleProperties.SelectedOutsideTimeProfile, outsideTimeProfilePath);
                }

                // Example: useTimeOfDay "True" sets TimeOfDayBetween before the first invocation;
                // afterward TimeOfDayBetween.StartTime and TimeOfDayBetween.EndTime receive the
                // two time strings.
                if (timeOfDay)
                {
                    SetParameter(methodInfo, RuleProperties.TimeOfDayBetweenStartTime, timeOfDayStartTime);
                    SetParameter(methodInfo, RuleProperties.TimeOfDayBetweenEndTime, timeOfDayEndTime);
                }

                if (daysOfWeek)
                {
                    SetParameter(methodInfo, RuleProperties.DaysOfWeekDays, daysOfWeekList);
                }

                // The second invocation returns the item with the selected values applied, and the
                // caller continues from that item.
                methodInfo = InvokeMethod(ServiceSiteId, methodInfo, AddRuleMethod, true);
            }
            return methodInfo;
        }
    }
}
