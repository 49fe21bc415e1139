/*
 * Creates and removes time profiles and adds recurring appointments through two calls to
 * InvokeMethod per operation. The first call runs the method on a parent item and returns a
 * parameter item. Its parameters are then filled by key, and the same method is invoked again on
 * that item with false as the last argument. The returned item's State property must equal
 * Success, otherwise an exception is thrown. TimeProfileProperties supplies the parameter keys,
 * and InvokeMethod, SetParameter and ServiceSiteId come from BaseConfigurationService.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Telvonex.OptimizerCommon.Administration;
using VideoOS.ConfigurationAPI;
using VideoOS.Platform;

namespace GarlaLio.Options.SiteDesigner.Services.Private
{
    [Localizable(false)]
    internal class TimeProfileConfigurationService : BaseConfigurationService, ITimeProfileConfigurationService
    {
        /// <summary>
        /// Method names passed to InvokeMethod. The same name is used for the first call on the
        /// parent item and for the second call on the returned parameter item.
        /// </summary>
        public static readonly string AddTimeProfileMethod = "AddTimeProfile";
        /// <summary>
        /// RemoveTimeProfile below passes this same text as a literal instead of reading this
        /// field.
        /// </summary>
        public static readonly string RemoveTimeProfileMethod = "RemoveTimeProfile";
        public static readonly string AddRecurringAppointmentMethod = "AddRecurringAppointment";
        public static readonly string RemoveRecurringAppointmentMethod = "RemoveRecurringAppointment";

        /// <summary>
        /// The site id goes only to the base class, and every call here targets ServiceSiteId.
        /// </summary>
        public TimeProfileConfigurationService(ServerId siteId) : base(siteId)
        {
        }

        #region ITimeProfileConfigurationService

        public void AddTimeProfile(ConfigurationItem timeProfileFolder, string name, string description,
            string timeProfileType)
        {
            // The returned item carries the method's parameters. Values set on it take effect only
            // when it is submitted by the second InvokeMethod call.
            var step1 = InvokeMethod(ServiceSiteId, timeProfileFolder, AddTimeProfileMethod);
            SetParameter(step1, TimeProfileProperties.Name, name);
            // A null description is sent as an empty string, while name and timeProfileType are
            // passed through as given, null included.
            SetParameter(step1, TimeProfileProperties.Description, description ?? string.Empty);
            SetParameter(step1, TimeProfileProperties.TimeProfileType, timeProfileType);
            var result = InvokeMethod(ServiceSiteId, step1, AddTimeProfileMethod, false);
            // Only a State property whose value is exactly Success counts as done. A missing State
            // or any other value throws, with the result item in the message.
            var state = result.Properties.FirstOrDefault(p => p.Key == "State");
            if (state == null || state.Value != "Success")
                throw new Exception($"Failed to add time profile: {result}");
        }

        /// <summary>
        /// Every argument is a string and is sent unparsed, so values such as the days-of-week
        /// bitmask or dates are not checked in this code.
        /// </summary>
        public void AddRecurringAppointment(ConfigurationItem timeProfile, string subject, string startTime,
            string duration,
            string frequency, string interval, string daysOfWeekBitmask, string dayOfMonth, string monthOfYear,
            string occurenceOfDayInMonth, string patternType, string occurrenceStartDate,
            string occurrenceEndDate, string occurrenceLimitType, string maxOccurrences)
        {
            // Unlike AddTimeProfile, no null replacement is done here: each of the fourteen
            // arguments reaches SetParameter as given.
            var step1 = InvokeMethod(ServiceSiteId, timeProfile, AddRecurringAppointmentMethod);
            SetParameter(step1, TimeProfileProperties.Subject, subject);
            SetParameter(step1, TimeProfileProperties.RecurrenceOccurrenceStartTime, startTime);
            SetParameter(step1, TimeProfileProperties.RecurrenceOccurrenceDuration, duration);
            SetParameter(step1, TimeProfileProperties.RecurrencePatternFrequency, frequency);
            SetParameter(step1, TimeProfileProperties.RecurrencePatternInterval, interval);
            SetParameter(step1, TimeProfileProperties.RecurrencePatternDaysOfWeek, daysOfWeekBitmask);
            SetParameter(step1, TimeProfileProperties.RecurrencePatternDayOfMonth, dayOfMonth);
            SetParameter(step1, TimeProfileProperties.RecurrencePatternMonthOfYear, monthOfYear);
            SetParameter(step1, TimeProfileProperties.RecurrencePatternOccurrenceOfDayInMonth,
                occurenceOfDayInMonth);
            SetParameter(step1, TimeProfileProperties.RecurrencePatternType, patternType);
            SetParameter(step1, TimeProfileProperties.RecurrenceRangeStartDate, occurrenceStartDate);
            SetParameter(step1, TimeProfileProperties.RecurrenceRangeEndDate, occurrenceEndDate);
            SetParameter(step1, TimeProfileProperties.RecurrenceRangeLimit, occurrenceLimitType);
            SetParameter(step1, TimeProfileProperties.RecurrenceRangeMaxOccurrences, maxOccurrences);

            var result = InvokeMethod(ServiceSiteId, step1, AddRecurringAppointmentMethod, false);
            var state = result.Properties.FirstOrDefault(p => p.Key == "State");
            // The failure message also says "add time profile", so a failed appointment is
            // reported with the same wording as a failed profile.
            if (state == null || state.Value != "Success")
                throw new Exception($"Failed to add time profile: {result}");
        }

        public void RemoveTimeProfile(ConfigurationItem timeProfileFolder, string timeProfileId)
        {
            // The removal target is not a parameter of the first call. It is chosen afterwards
            // through the ItemSelection parameter of the returned item.
            var step1 = InvokeMethod(ServiceSiteId, timeProfileFolder, "RemoveTimeProfile");
            SetParameter(step1, "ItemSelection", timeProfileId);
            var result = InvokeMethod(ServiceSiteId, step1, "RemoveTimeProfile", false);
            var state = result.Properties.FirstOrDefault(p => p.Key == "State");
            // Same State check as the add methods: anything other than Success throws, with the
            // result item in the message.
            if (state == null || state.Value != "Success")
                throw new Exception($"Failed to remove time profile: {result}");
        }

        #endregion
    }

    /// <summary>
    /// Parameter keys for SetParameter. Each getter returns a fixed string spelled the same as its
    /// property name.
    /// </summary>
    [Localizable(false)]
    internal class TimeProfileProperties
    {
        public static string Name => "Name";
        public static string Description => "Description";
        public static string TimeProfileType => "TimeProfileType";
        public static string Subject => "Subject";
        public static string AppointmentRootId => "AppointmentRootId";
        public static string RecurrenceOccurrenceStartTime => "RecurrenceOccurrenceStartTime";
        public static string RecurrenceOccurrenceDuration => "RecurrenceOccurrenceDuration";
        public static string RecurrencePatternFrequency => "RecurrencePatternFrequency";
        public static string RecurrencePatternInterval => "RecurrencePatternInterval";
        public static string RecurrencePatternDaysOfWeek => "RecurrencePatternDaysOfWeek";
        public static string RecurrencePatternDayOfMonth => "RecurrencePatternDayOfMonth";
        public static string RecurrencePatternMonthOfYear => "RecurrencePatternMonthOfYear";
        public static string RecurrencePatternOccurrenceOfDayInMonth => "RecurrencePatternOccurrenceOfDayInMonth";
        public static string RecurrencePatternType => "RecurrencePatternType";
        public static string RecurrenceRangeStartDate => "RecurrenceRangeStartDate";
        public static string RecurrenceRangeEndDate => "RecurrenceRangeEndDate";
        public static string RecurrenceRangeLimit => "RecurrenceRangeLimit";
        public static string RecurrenceRangeMaxOccurrences => "RecurrenceRangeMaxOccurrences";
    }
}
