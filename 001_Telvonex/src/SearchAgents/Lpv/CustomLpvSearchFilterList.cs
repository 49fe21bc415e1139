/*
 * Builds the custom filters for license plate search: country and brand tag pickers, free-text
 * color, model and vehicle type, and a two-way direction choice. Each option carries a
 * FilterValueWrapper whose text can differ per data source, so one choice can match metadata that
 * Cammra and Vaxtor code differently. Filter and option ids are fixed Guids, or, for countries and
 * brands, ids taken from their lists, so every call produces the same ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Telvonex.SearchAgents.Lpv
{
    internal class CustomLpvSearchFilterList
    {
        public static List<CustomSearchFilter> GetList()
        {
            // Cammra metadata codes this direction as "in" and Vaxtor as "1". LpvAcapList pairs
            // Vaxtor's "1" with "Moving closer", which matches this option's label.
            var inFilterOption = new FilterValueWrapper(new Dictionary<DataSourceType, string>()
            {
                { DataSourceType.Cammra, "in"},
                { DataSourceType.Vaxtor, "1"}
            });

            // Cammra codes this direction as "out" and Vaxtor as "-1". LpvAcapList shows "-1" as
            // "Moving away".
            var outFilterOption = new FilterValueWrapper(new Dictionary<DataSourceType, string>()
            {
                { DataSourceType.Cammra, "out"},
                { DataSourceType.Vaxtor, "-1"}
            });

            // Fixed ids for the two direction options. GetFilterValue-style lookups pass the
            // selected one to TwoChoicesFilter.GetValue.
            var direction1 = new Guid("233F0D98-734A-4B13-9126-4BAFE7B5D03A");
            var direction2 = new Guid("AA598381-3093-424C-B2DA-85E09AEFC33F");
            // Each country becomes an option with its own Id and display text. Cammra is matched
            // on the country code and Vaxtor on the country name.
            var countries = CountryList.GetList()
                                       .Select(c => new FilterOption(c.Id, c.ToString(), new FilterValueWrapper(new Dictionary<DataSourceType, string>()
                    {
                        { DataSourceType.Cammra, c.Code}, { DataSourceType.Vaxtor, c.Name }
                    }))).ToList();
            // A brand carries one lower-cased value used for every source. "Land Rover" is matched
            // as "land rover", while the option keeps its CarBrandList Guid and original spelling
            // as its label.
            var carBrands = CarBrandList.GetList()
                                       .Select(c => new FilterOption(c.Key, c.Value, new FilterValueWrapper(c.Value.ToLower())))
                                       .ToList();

            // Country and Brand offer drop-down pickers over their option lists. Color, Model and
            // Type of vehicle take free text, and Direction is a choice between the two options
            // above.
            return new List<CustomSearchFilter>()
            {
                new TagFilter(countries)
                {
                    Id = new Guid("6436679F-AC47-436D-8084-F0185D2B4BA2"),
                    FilterType = SearchFilterType.Country,
                    Name = "Country",
                    Description = "Country where license plate is registered",
                    Watermark = "Enter a country...",
                    DropDownButtonEnabled = true
                },
                new TextSearchFilter
                {
                    Id = new Guid("DC0C2ECF-E834-4CA4-96C3-A81F565DA017"),
                    FilterType = SearchFilterType.Color,
                    Name = "Color",
                    Description = "Color of the vehicle",
                    Watermark = "Enter a color..."
                },
                new TagFilter(carBrands)
                {
                    Id = new Guid("D6A775D8-87BD-4938-B17F-850B87AE4251"),
                    FilterType = SearchFilterType.Brand,
                    Name = "Brand",
                    Description = "Brand of the vehicle",
                    Watermark = "Enter a car brand...",
                    DropDownButtonEnabled = true
                },
                new TextSearchFilter
                {
                    Id = new Guid("BDD66C1C-2D22-44E3-B84C-21B159D89D79"),
                    FilterType = SearchFilterType.Model,
                    Name = "Model",
                    Description = "Model of the vehicle",
                    Watermark = "Enter a car model..."
                },
                new TextSearchFilter
                {
                    Id = new Guid("F83C2790-3047-4359-9071-4FF4C653EB3F"),
                    FilterType = SearchFilterType.VehicleType,
                    Name = "Type of vehicle",
                    Description = "Type of vehicle",
                    Watermark = "Enter a vehicle type ..."
                },
                new TwoChoicesFilter(new FilterOption(direction1, "Moving closer / In", inFilterOption), new FilterOption(direction2, "Moving away / Out", outFilterOption))
                {
                    Id = new Guid("846FA1D9-EB32-4F69-B191-BC0B2793DE8F"),
                    FilterType = SearchFilterType.Direction,
                    Name = "Direction",
                    Description = "Direction in which the vehicle was moving",
                },
            };
        }
    }
}
