/*
 * Time profile operations on Configuration API items: adding and removing profiles in a time
 * profile folder, and adding recurring appointments to a profile.
 */
using VideoOS.ConfigurationAPI;

namespace GarlaLio.Options.SiteDesigner.Services.Private
{
    internal interface ITimeProfileConfigurationService
    {
        /// <summary>
        /// Every recurrence field is passed as a string, including the times, the days-of-week
        /// bitmask and the limits.
        /// </summary>
        void AddRecurringAppointment(ConfigurationItem timeProfile, string subject, string startTime, string duration, string frequency, string interval, string daysOfWeekBitmask, string dayOfMonth, string monthOfYear, string occurenceOfDayInMonth, string patternType, string occurrenceStartDate, string occurrenceEndDate, string occurrenceLimitType, string maxOccurrences);
        void AddTimeProfile(ConfigurationItem timeProfileFolder, string name, string description, string timeProfileType);
        void RemoveTimeProfile(ConfigurationItem timeProfileFolder, string timeProfileId);
    }
}
