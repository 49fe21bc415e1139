/*
 * Lists the four metadata sources that license plate search can read, each with its data source
 * type, its event topic under a shared namespace prefix, and the metadata key for each filter type
 * it supports. Alpv and Lpr offer only the plate text. Cammra adds country, color, brand, model,
 * vehicle type and direction, and Vaxtor adds country and direction.
 */
using System.Collections.Generic;
using Telvonex.SearchAgents.Metadata;

namespace Telvonex.SearchAgents.Lpv
{
    internal class LpvAcapList
    {
        public static List<MetadataAcap> GetList()
        {
            // Each source's event topic is this prefix joined to its own suffix.
            const string nsTelvonex = "tnsaxis:CameraApplicationPlatform/";
            // One shared instance serves all five Cammra vehicle fields, including direction.
            // Plate text and country use no converter.
            var sentenceCaseConverter = new SentenceCaseFilterValueConverter();
            // Pairs Vaxtor's raw direction codes with labels. The same codes "1" and "-1" are the
            // Vaxtor values of the direction options in CustomLpvSearchFilterList.
            var directionFilterValueConverter = new ListFilterValueConverter(
                new Dictionary<string, string>()
                {
                    {"1", "Moving closer"},
                    {"-1", "Moving away"},
                }
            );

            // The plate key is "text" for Alpv, Lpr and Cammra but "plate" for Vaxtor, so one
            // plate filter reads a different key per source. The Vaxtor country key receives
            // country names and the Cammra one receives country codes, as set in
            // CustomLpvSearchFilterList.
            return new List<MetadataAcap>()
            {
                new MetadataAcap(DataSourceType.Alpv, nsTelvonex + "ALPV.AllPlates",
                                 new List<AcapFilterDefinition>()
                                 {
                                     new AcapFilterDefinition(SearchFilterType.LicencePlate, "text"),
                                 }),
                new MetadataAcap(DataSourceType.Lpr, nsTelvonex + "LPR",
                                 new List<AcapFilterDefinition>()
                                 {
                                     new AcapFilterDefinition(SearchFilterType.LicencePlate, "text"),
                                 }),
                new MetadataAcap(DataSourceType.Cammra, nsTelvonex + "VMMCR",
                                 new List<AcapFilterDefinition>()
                                 {
                                     new AcapFilterDefinition(SearchFilterType.LicencePlate, "text"),
                                     new AcapFilterDefinition(SearchFilterType.Country, "country"),
                                     new AcapFilterDefinition(SearchFilterType.Color, "car_color",
                                                              sentenceCaseConverter),
                                     new AcapFilterDefinition(SearchFilterType.Brand, "car_brand",
                                                              sentenceCaseConverter),
                                     new AcapFilterDefinition(SearchFilterType.Model, "car_model",
                                                              sentenceCaseConverter),
                                     new AcapFilterDefinition(SearchFilterType.VehicleType, "car_type",
                                                              sentenceCaseConverter),
                                     new AcapFilterDefinition(SearchFilterType.Direction, "carMoveDirection",
                                                              sentenceCaseConverter),
                                 }),
                new MetadataAcap(DataSourceType.Vaxtor, nsTelvonex + "Analysis/ALPRv2",
                    new List<AcapFilterDefinition>()
                    {
                        new AcapFilterDefinition(SearchFilterType.LicencePlate, "plate"),
                        new AcapFilterDefinition(SearchFilterType.Country, "country"),
                        new AcapFilterDefinition(SearchFilterType.Direction, "direction", directionFilterValueConverter),
                    })
            };
        }
    }
}
