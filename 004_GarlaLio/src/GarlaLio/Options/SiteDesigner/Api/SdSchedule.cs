/*
 * Named schedule from the design data, identified by Id, whose TimeData lists time periods for
 * each weekday.
 */
using Newtonsoft.Json;

namespace GarlaLio.Options.SiteDesigner.Api
{
    public class SdSchedule
    {
        [JsonConstructor]
        public SdSchedule(string id, string name, SdTimeData timeData)
        {
            Id = id;
            Name = name;
            TimeData = timeData;
        }

        public string Id { get; }

        public string Name { get; }

        public SdTimeData TimeData { get; }
    }
}
