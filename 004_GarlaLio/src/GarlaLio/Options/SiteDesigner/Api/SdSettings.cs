/*
 * Immutable design content built by Json.NET: identity fields, items, schedules and maps.
 * ExportDate stays a raw string and is not parsed here. Schedules and Maps have the list types
 * that the schedule, recording-rule and device-info setup services accept.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace GarlaLio.Options.SiteDesigner.Api
{
    public class SdSettings
    {
        [JsonConstructor]
        public SdSettings(string id, string revision, string name, SdItems items, List<SdSchedule> schedules, string exportDate, List<SdMap> maps)
        {
            Id = id;
            Revision = revision;
            Name = name;
            Items = items;
            Schedules = schedules;
            ExportDate = exportDate;
            Maps = maps;
        }

        public string Id { get; }

        public string Revision { get; }

        public string Name { get; }

        public SdItems Items { get; }

        public List<SdSchedule> Schedules { get; }

        public string ExportDate { get; }

        public List<SdMap> Maps { get; }
    }
}
