/*
 * Creates VMS time profiles for the site design's schedules and fills them with weekly recurring
 * appointments. SetupTimeProfiles first keeps only the schedules referenced by a design camera's
 * live, continuous or motion setting, and stores them in designSchedules. It then deletes and
 * re-creates a Calendar time profile named after each of them. CreateRecurringAppointments reads
 * that field and fetches the profiles again. It adds one weekly appointment per time period per
 * weekday, so it relies on SetupTimeProfiles having set the list first. Times become
 * hour-minute-second strings, and each weekday becomes a number built from a seven-bit mask.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GarlaLio.Options.SiteDesigner.Api;
using GarlaLio.Options.SiteDesigner.Services.Private;
using GarlaLio.Properties;
using VideoOS.ConfigurationAPI;
using VideoOS.Platform;

namespace GarlaLio.Options.SiteDesigner.Services
{
    internal class SiteDesignerScheduleConfigService : ISiteDesignerScheduleConfigService
    {
        #region Private fields

        private readonly ConfigApiUtilityService configApiUtilityService;
        private readonly ITimeProfileConfigurationService timeprofileConfigService;
        /// <summary>
        /// Written by SetupTimeProfiles and read by CreateRecurringAppointments; it holds only the
        /// schedules found in use by the latest call.
        /// </summary>
        private List<SdSchedule> designSchedules;

        /// <summary>
        /// Produces local date and time down to seconds, with no fraction or offset.
        /// </summary>
        private static readonly string DateTimeTypeFormat = "yyyy-MM-ddTHH:mm:ss";

        #endregion

        public SiteDesignerScheduleConfigService()
        {
            var serverId = Configuration.Instance.ServerFQID.ServerId;
            configApiUtilityService = new ConfigApiUtilityService();
            timeprofileConfigService = new TimeProfileConfigurationService(serverId);
        }

        /// <summary>
        /// Assigns a new time profile to each camera schedule in the system design, when selected in the site designer
        /// </summary>
        /// <param name="designDevices">Selected devices in the designer</param>
        /// <param name="sdSchedules">List of all schedules</param>
        public void SetupTimeProfiles(IEnumerable<SdItem> designDevices, List<SdSchedule> sdSchedules)
        {
            // The filtered list is stored in the field here because CreateRecurringAppointments
            // takes no arguments and reads it.
            designSchedules = GetFilteredSchedules(sdSchedules, designDevices) ?? new List<SdSchedule>();
            // Create new time profiles in VMS for each selected schedule in the design
            var serverSubItem = configApiUtilityService.GetServerSubFolderByItemType("TimeProfileFolder");
            // If there is no time profile folder, nothing is removed or created, but appointments
            // are still added to any existing profiles that carry a schedule's name.
            if (serverSubItem != null)
            {
                var vmsTimeProfiles = configApiUtilityService.GetAllTimeProfiles();
                foreach (var designSchedule in designSchedules)
                {
                    // If time profile with same name exists, remove it and re-add it so the recordings and other items get sync'd in VMS
                    var timeprofile =
                        vmsTimeProfiles.FirstOrDefault(c =>
                            configApiUtilityService.TryGetProperty(c, TimeProfileProperties.Name, out Property prop) &&
                            prop.Value == designSchedule.Name);
                    if (timeprofile != null)
                    {
                        if (!configApiUtilityService.TryGetProperty(timeprofile, TimeProfileProperties.Name,
                            out Property nameProp))
                        {
                            throw new Exception("Time profile could not be created");
                        }

                        // Removing by name and then adding means the new profile starts with no
                        // appointments, so rerunning setup does not stack duplicate appointments.
                        timeprofileConfigService.RemoveTimeProfile(serverSubItem, nameProp.Value);
                    }

                    timeprofileConfigService.AddTimeProfile(serverSubItem, designSchedule.Name,
                        Resources.SiteDesignerTimeProfileDescription, "Calendar");
                }
            }

            // Get time profiles again (will have new time profiles this time)
            // Create recurring appointments for all created time profiles
            CreateRecurringAppointments();
        }

        private void CreateRecurringAppointments()
        {
            // Fetched again after the removals and additions so that the newly created profiles
            // are the ones matched by name.
            var vmsTimeProfiles = configApiUtilityService.GetAllTimeProfiles();
            if (vmsTimeProfiles.Any())
            {
                foreach (var designSchedule in designSchedules)
                {
                    var timeProfile =
                        vmsTimeProfiles.FirstOrDefault(
                            tp =>
                                configApiUtilityService.TryGetProperty(tp, TimeProfileProperties.Name, out Property prop) &&
                                prop.Value == designSchedule.Name);

                    if (timeProfile != null)
                    {
                        // The Monday-to-Sunday order gives weekday index 0 to 6, which
                        // GetBitmaskStringByWeekdayIndex turns into the day number.
                        var daysOfWeek = new List<List<SdTimePeriod>>
                        {
                            designSchedule.TimeData.Monday,
                            designSchedule.TimeData.Tuesday,
                            designSchedule.TimeData.Wednesday,
                            designSchedule.TimeData.Thursday,
                            designSchedule.TimeData.Friday,
                            designSchedule.TimeData.Saturday,
                            designSchedule.TimeData.Sunday
                        };
                        foreach (var day in daysOfWeek)
                        {
                            var weekdayIndex = daysOfWeek.IndexOf(day);
                            foreach (var timePeriod in day)
                            {
                                var timeProfileStartTime = GetTimeFormatString(timePeriod.Start);
                                // The duration is End minus Start. For example, 08:00 to 17:30
                                // sends start "08:00:00" and duration "09:30:00".
                                var timeSpan = timePeriod.End - timePeriod.Start;
                                var timeProfileDuration = GetTimeFormatString(timeSpan);
                                // Each period becomes its own weekly appointment with interval "1"
                                // on a single weekday. The day and month passed are today's, and
                                // both date-time values are the current moment in
                                // DateTimeTypeFormat; the remaining codes are passed as they
                                // stand.
                                timeprofileConfigService.AddRecurringAppointment(
                                    timeProfile,
                                    designSchedule.Name,
                                    timeProfileStartTime,
                                    timeProfileDuration,
                                    "Weekly",
                                    "1",
                                    GetBitmaskStringByWeekdayIndex(weekdayIndex),
                                    DateTime.Today.Day.ToString(),
                                    DateTime.Today.Month.ToString(),
                                    "None",
                                    "Explicit",
                                    DateTime.Now.ToString(DateTimeTypeFormat),
                                    DateTime.Now.ToString(DateTimeTypeFormat),
                                    "NoLimit",
                                    "10"
                                );
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Collects the design cameras, expanding multi-channel cameras into their channels, and
        /// returns each schedule that their live, continuous or motion setting points at.
        /// </summary>
        private List<SdSchedule> GetFilteredSchedules(List<SdSchedule> sdSchedules, IEnumerable<SdItem> designDevices)
        {
            var usedSchedules = new List<SdSchedule>();
            var sdCameras = new List<SdCamera>();
            foreach (var sdDevice in designDevices)
            {
                if (sdDevice is SdCamera sdCamera)
                {
                    sdCameras.Add(sdCamera);
                }

                if (sdDevice is SdMultiChannelCamera sdMultiChannelCamera)
                {
                    sdCameras.AddRange(sdMultiChannelCamera.Cameras);
                }

            }

            foreach (var cameraInDesign in sdCameras)
            {
                var sdSchedule = sdSchedules.FirstOrDefault(s => s.Id == cameraInDesign.Recording.Live?.ScheduleId);
                // Contains skips repeats, so a schedule shared by several cameras or settings
                // appears once, in the order it is first met.
                if (!usedSchedules.Contains(sdSchedule) && sdSchedule != null)
                {
                    usedSchedules.Add(sdSchedule);
                }

                sdSchedule = sdSchedules.FirstOrDefault(s => s.Id == cameraInDesign.Recording.Continuous?.ScheduleId);
                if (!usedSchedules.Contains(sdSchedule) && sdSchedule != null)
                {
                    usedSchedules.Add(sdSchedule);
                }

                sdSchedule = sdSchedules.FirstOrDefault(s => s.Id == cameraInDesign.Recording.Motion?.ScheduleId);
                if (!usedSchedules.Contains(sdSchedule) && sdSchedule != null)
                {
                    usedSchedules.Add(sdSchedule);
                }
            }

            return usedSchedules;
        }

        /// <summary>
        /// Puts the '1' at the weekday's position and reads the string as binary. Monday (0) gives
        /// "1000000" = 64, Wednesday (2) gives 16, and Sunday (6) gives "0000001" = 1. An index
        /// outside 0–6 throws.
        /// </summary>
        private string GetBitmaskStringByWeekdayIndex(int weekdayIndex)
        {
            var bitmask = new StringBuilder("0000000");
            bitmask[weekdayIndex] = '1';
            return Convert.ToInt32(bitmask.ToString(), 2).ToString();
        }

        private string GetTimeFormatString(TimeSpan timeSpan)
        {
            // Whole hours come from TotalHours, so spans over a day stay in hours. Exactly 24
            // hours is written "1.00" plus ":00:00", giving "1.00:00:00".
            var output = (timeSpan.TotalHours == 24 ? "1.00" : ((int)timeSpan.TotalHours).ToString()) +
                         timeSpan.ToString(@"\:mm\:ss");
            // Single-digit hours get a leading zero, so 8h30m becomes "08:30:00"; 13h15m stays
            // "13:15:00".
            if (timeSpan.TotalHours < 10)
            {
                var timeString = new StringBuilder(output);
                timeString.Insert(0, "0");
                output = timeString.ToString();
            }

            return output;
        }
    }
}
