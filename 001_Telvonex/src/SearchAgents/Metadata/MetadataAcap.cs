/*
 * Describes one metadata source: its DataSourceType, its namespace and the filter definitions that
 * map its keys to search filter types. EventTopic is the namespace, extended with a dot and the
 * event name when that name is non-empty.
 */
using System.Collections.Generic;

namespace Telvonex.SearchAgents.Metadata
{
    public class MetadataAcap
    {
        private string eventName = string.Empty;

        /// <summary>
        /// The copy shares the same FilterDefinitions list object, so changes to the list are
        /// visible through both instances.
        /// </summary>
        public MetadataAcap(MetadataAcap acap)
        {
            this.DataSourceType = acap.DataSourceType;
            this.NameSpace = acap.NameSpace;
            this.FilterDefinitions = acap.FilterDefinitions;
        }

        public MetadataAcap(DataSourceType dataSourceType, string nameSpace, List<AcapFilterDefinition> filterDefinitions)
        {
            this.DataSourceType = dataSourceType;
            this.NameSpace = nameSpace;
            this.FilterDefinitions = filterDefinitions;
        }

        public DataSourceType DataSourceType { get; }

        public string NameSpace { get; }

        public string EventTopic
        {
            get
            {
                if (!string.IsNullOrEmpty(eventName))
                {
                    // For example, namespace "a.b" with event name "c" gives "a.b.c".
                    return this.NameSpace + "." + eventName;
                }
                else
                {
                    return this.NameSpace;
                }
            }
        }

        public List<AcapFilterDefinition> FilterDefinitions { get; }
    }
}
