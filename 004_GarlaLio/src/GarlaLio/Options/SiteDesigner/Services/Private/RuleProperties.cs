/*
 * Supplies the property keys used while a rule is filled in step by step. Top-level keys equal
 * their member names. Nested keys append a suffix to a parent key, so SelectedWithinTimeProfile
 * yields "WithinTimeProfile.TimeProfile" and TimeOfDayBetweenStartTime yields
 * "TimeOfDayBetween.StartTime". The rules service sets a nested key only after its parent flag key
 * has been set and the item has been invoked again.
 */
using System.ComponentModel;

namespace GarlaLio.Options.SiteDesigner.Services.Private
{
    class RuleProperties
    {
        public static string Name => nameof(Name);
        public static string Description => nameof(Description);
        public static string StartRuleType => nameof(StartRuleType);
        public static string StopRuleType => nameof(StopRuleType);
        public static string Always => nameof(Always);
        public static string WithinTimeProfile => nameof(WithinTimeProfile);
        public static string SelectedWithinTimeProfile => WithinTimeProfile + ".TimeProfile";
        public static string OutsideTimeProfile => nameof(OutsideTimeProfile);
        public static string SelectedOutsideTimeProfile => OutsideTimeProfile + ".TimeProfile";
        public static string TimeOfDayBetween => nameof(TimeOfDayBetween);
        public static string TimeOfDayBetweenStartTime => TimeOfDayBetween + ".StartTime";
        public static string TimeOfDayBetweenEndTime => TimeOfDayBetween + ".EndTime";
        public static string DaysOfWeek => nameof(DaysOfWeek);
        public static string DaysOfWeekDays => DaysOfWeek + ".Days";
        public static string StartActions => nameof(StartActions);
        public static string StopActions => nameof(StopActions);
    }
}
