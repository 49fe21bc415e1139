/*
 * Storage settings that turn a whole-day retention count into a TimeSpan.
 */
using Newtonsoft.Json;
using System;

namespace GarlaLio.Options.SiteDesigner.Api
{
    public class SdStorage
    {
        [JsonConstructor]
        public SdStorage(int retentionTime)
        {
            // For example, 30 becomes a span of 30 days, and a negative value gives a negative
            // span.
            RetentionTimeDays = TimeSpan.FromDays(retentionTime);
        }

        public TimeSpan RetentionTimeDays { get; }
    }
}
