/*
 * Builds the fixed set of search filters offered for container searches: six free-text filters and
 * one multi-select filter over three verification levels. Each filter has a literal Guid as its
 * Id, so every call gives the same identities, and takes its display name from the description of
 * its SearchFilterType. Each verification option carries a string value ("1", "2" or "3") in a
 * FilterValueWrapper. SelectionFilter.GetValues maps the option Guids a user picks back to these
 * values. Each call builds new lists and filter objects, so callers can change what they get
 * without affecting later calls.
 */
using Telvonex.OptimizerCommon.Util;
using System.Collections.Generic;
using System.Linq;

namespace Telvonex.SearchAgents.Container
{
    internal class ContainerSearchFilterList
    {
        /// <summary>
        /// Returns the filters in display order: the text filters first and the verification
        /// selection last.
        /// </summary>
        public static List<CustomSearchFilter> GetList()
        {
            // The option Guids are what the selection UI reports back, and the wrapped strings are
            // the values searched for; for example, picking the second option yields "2".
            var validationList = new List<FilterOption>()
            {
                new FilterOption(new System.Guid("7B50632A-ECC3-431D-98CC-2D8994931746"), "Unverified", new FilterValueWrapper("1")),
                new FilterOption(new System.Guid("D3C291C3-53FB-42F3-A7B3-802243A36E32"), "Owner verified", new FilterValueWrapper("2")),
                new FilterOption(new System.Guid("6EA9D7C3-870D-4313-91BB-6F0C0C40C76A"), "Owner and control digit verified", new FilterValueWrapper("3"))
            };

            var countryList = CountryList.GetList().Select(c => new FilterOption(c.Id, c.ToString(), new FilterValueWrapper(c.Code))).ToList();

            // Each text filter holds a single string and starts empty, because TextSearchFilter
            // defaults to an empty DefaultValue.
            return new List<CustomSearchFilter>()
            {
                new TextSearchFilter()
                {
                    Id = new System.Guid("69EB2A50-8A13-46F6-A176-7321D29EE0DF"),
                    FilterType = SearchFilterType.ContainerCode,
                    Name = SearchFilterType.ContainerCode.GetDescription(),
                    Description = "Full code of the container" 
                },
                new TextSearchFilter()
                {
                    Id = new System.Guid("4067B8F0-095C-4BEA-9A96-996CC95AF42B"),
                    FilterType = SearchFilterType.Owner,
                    Name = SearchFilterType.Owner.GetDescription(),
                    Description = "Description of the owner code, usually the name of the company that owns the container" 
                },
                new TextSearchFilter()
                {
                    Id = new System.Guid("1AF19148-758F-42F0-802F-17A82FA47505"),
                    FilterType = SearchFilterType.OwnerCode,
                    Name = SearchFilterType.OwnerCode.GetDescription(),
                    Description = "Owner section of the code for the container" 
                },
                new TextSearchFilter()
                {
                    Id = new System.Guid("1689AFC8-9923-4A74-8122-75B2371B8F3F"),
                    FilterType = SearchFilterType.Size,
                    Name = SearchFilterType.Size.GetDescription(),
                    Description = "Description and type of the container (size and kind)" 
                },
                new TextSearchFilter()
                {
                    Id = new System.Guid("50F7A8A5-A7EE-47CE-801A-E25705CDCEFC"),
                    FilterType = SearchFilterType.SizeCode,
                    Name = SearchFilterType.SizeCode.GetDescription(),
                    Description = "Size section of the code" 
                },
                new TextSearchFilter()
                {
                    Id = new System.Guid("961D06DC-58B3-4911-993A-2EE315E4A775"),
                    FilterType = SearchFilterType.CityCountry,
                    Name = SearchFilterType.CityCountry.GetDescription(),
                    Description = "City or country for the container" 
                },
                new SelectionFilter(validationList)
                {
                    Id = new System.Guid("B03F3564-D674-4D69-AC21-2B5810DDDA80"),
                    FilterType = SearchFilterType.Validation,
                    Name = SearchFilterType.Validation.GetDescription(),
                    Description = "Confidence correction type",
                    DefaultSelection = validationList,
                    UseInlineEdit = true
                }
            };
        }
    }
}
