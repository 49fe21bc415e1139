/*
 * Describes the one metadata source that container search reads: its data source type, its event
 * topic under the shared namespace prefix, and the metadata key behind each container filter type.
 * ContainerAgentSearchDefinition calls GetList when it builds event rules and again when it wraps
 * each match in a result.
 */
using System.Collections.Generic;
using Telvonex.SearchAgents.Metadata;


namespace Telvonex.SearchAgents.Container
{
    internal class ContainerAcapList
    {
        public static List<MetadataAcap> GetList()
        {
            const string nsTelvonex = "tnsaxis:CameraApplicationPlatform/";
            // Pairs the raw validation codes "1" to "3" with readable labels. Only the Validation
            // key uses it.
            var filterValueConverter = new ListFilterValueConverter(new Dictionary<string, string>()
            {
                {"1", "Unverified"},
                {"2", "Owner verified"},
                {"3", "Owner and control digit verified"}
            });

            // Each of the seven filter types reads a metadata key of the same name, so renaming a
            // key here changes what that filter matches.
            return new List<MetadataAcap>()
            {
                new MetadataAcap(DataSourceType.VaxtorContainer, nsTelvonex + "Analysis/Container",
                    new List<AcapFilterDefinition>()
                    {
                        new AcapFilterDefinition(SearchFilterType.ContainerCode, "ContainerCode"),
                        new AcapFilterDefinition(SearchFilterType.Owner, "Owner"),
                        new AcapFilterDefinition(SearchFilterType.OwnerCode, "OwnerCode"),
                        new AcapFilterDefinition(SearchFilterType.Size, "Size"),
                        new AcapFilterDefinition(SearchFilterType.SizeCode, "SizeCode"),
                        new AcapFilterDefinition(SearchFilterType.CityCountry, "CityCountry"),
                        new AcapFilterDefinition(SearchFilterType.Validation, "Validation", filterValueConverter),
                    })
            };
        }
    }
}
