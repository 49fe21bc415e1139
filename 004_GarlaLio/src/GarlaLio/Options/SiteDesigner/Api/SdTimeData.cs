/*
 * Weekly schedule data: one list of periods per weekday, each period parsed from start and end
 * strings into times of day.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace GarlaLio.Options.SiteDesigner.Api
{
    public class SdTimeData
    {
        [JsonConstructor]
        public SdTimeData(List<SdTimePeriod> monday,
            List<SdTimePeriod> tuesday,
            List<SdTimePeriod> wednesday,
            List<SdTimePeriod> thursday,
            List<SdTimePeriod> friday,
            List<SdTimePeriod> saturday,
            List<SdTimePeriod> sunday)
        {
            Monday = monday;
            Tuesday = tuesday;
            Wednesday = wednesday;
            Thursday = thursday;
            Friday = friday;
            Saturday = saturday;
            Sunday = sunday;
        }

        public List<SdTimePeriod> Monday { get; }
        public List<SdTimePeriod> Tuesday { get; }
        public List<SdTimePeriod> Wednesday { get; }
        public List<SdTimePeriod> Thursday { get; }
        public List<SdTimePeriod> Friday { get; }
        public List<SdTimePeriod> Saturday { get; }
        public List<SdTimePeriod> Sunday { get; }
    }

    public class SdTimePeriod
    {
        [JsonConstructor]
        public SdTimePeriod(string start, string end)
        {
            // Expects "H:mm" text. "08:30" gives 8 h 30 min; seconds are always zero and any parts
            // after the minutes are ignored. "24:00" gives a one-day TimeSpan, since the
            // constructor allows hours above 23. Text with no colon throws
            // IndexOutOfRangeException, non-numeric parts throw FormatException, a null string
            // throws NullReferenceException, and End is not checked against Start.
            var startSplit = start.Split(':');
            var endSplit = end.Split(':');
            Start = new TimeSpan(int.Parse(startSplit[0]), int.Parse(startSplit[1]), 0);
            End = new TimeSpan(int.Parse(endSplit[0]), int.Parse(endSplit[1]), 0);
        }

        public TimeSpan Start { get; }

        public TimeSpan End { get; }
    }
}
