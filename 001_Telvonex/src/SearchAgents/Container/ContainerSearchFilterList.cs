/*
 * Builds the user-facing search filters for container searches: six free-text filters and one
 * selection filter for Validation, each with a fixed Guid, a display name taken from its
 * SearchFilterType and a localized description. Once the list is built, every name gets a 1-based
 * position prefix. The Validation option values "1" to "3" are the same keys that
 * ContainerAcapList maps to the same resource strings, so the two lists must change together. Each
 * call returns a new list, so callers can change it without affecting later calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telvonex.SearchAgents.Filters;
using Telvonex.SearchAgents.Properties;

namespace Telvonex.SearchAgents.Container
{
    internal class ContainerSearchFilterList
    {
        public static List<CustomSearchFilter> GetList()
        {
            // Each option has a hard-coded Guid, so an option keeps the same identity every time
            // the list is rebuilt.
            var validationOptionList = new List<FilterOption>
            {
                new StringFilterOption(new Guid("7B50632A-ECC3-431D-98CC-2D8994931746"), Resources.ContainerValidation1, "1"),
                new StringFilterOption(new Guid("D3C291C3-53FB-42F3-A7B3-802243A36E32"), Resources.ContainerValidation2, "2"),
                new StringFilterOption(new Guid("6EA9D7C3-870D-4313-91BB-6F0C0C40C76A"), Resources.ContainerValidation3, "3")
            };

            var countries = CountryList.GetList().Select(c => new StringFilterOption(c.Id, c.ToString(), c.Code)).ToList();

            var filters = new List<CustomSearchFilter>
            {
                new TextSearchFilter
				{
                    // The Guid literals stay fixed, so each filter is identified the same way on
                    // every call, whatever its position or localized name.
                    Id = new Guid("69EB2A50-8A13-46F6-A176-7321D29EE0DF"),
					FilterType = SearchFilterType.ContainerCode,
					Name = SearchFilterType.ContainerCode.AsDisplayString(),
					Description  = Resources.FieldDescriptionContainerCode
				},
                new TextSearchFilter
				{
                    Id = new Guid("4067B8F0-095C-4BEA-9A96-996CC95AF42B"),
					FilterType = SearchFilterType.Owner,
					Name = SearchFilterType.Owner.AsDisplayString(),
					Description  = Resources.FieldDescriptionContainerOwner
				},
                new TextSearchFilter
				{
                    Id = new Guid("1AF19148-758F-42F0-802F-17A82FA47505"),
					FilterType = SearchFilterType.OwnerCode,
					Name = SearchFilterType.OwnerCode.AsDisplayString(),
					Description  = Resources.FieldDescriptionContainerOwnerCode
				},
                new TextSearchFilter
				{
                    Id = new Guid("1689AFC8-9923-4A74-8122-75B2371B8F3F"),
					FilterType = SearchFilterType.Size,
					Name = SearchFilterType.Size.AsDisplayString(),
					Description  = Resources.FieldDescriptionContainerSize
				},
                new TextSearchFilter
				{
                    Id = new Guid("50F7A8A5-A7EE-47CE-801A-E25705CDCEFC"),
					FilterType = SearchFilterType.SizeCode,
					Name = SearchFilterType.SizeCode.AsDisplayString(),
					Description  = Resources.FieldDescriptionContainerSizeCode
				},
                new TextSearchFilter
				{
                    Id = new Guid("961D06DC-58B3-4911-993A-2EE315E4A775"),
					FilterType = SearchFilterType.CityCountry,
					Name = SearchFilterType.CityCountry.AsDisplayString(),
					Description  = Resources.FieldDescriptionContainerCity
				},
                new SelectionFilter(validationOptionList)
				{
                    Id = new Guid("B03F3564-D674-4D69-AC21-2B5810DDDA80"),
					FilterType = SearchFilterType.Validation,
					Name = SearchFilterType.Validation.AsDisplayString(),
					Description  = Resources.FieldDescriptionContainerValidation,
                    DefaultSelection = validationOptionList
				}
			};

            // Adds a position prefix to every name in list order. For example, Owner at index 1
            // becomes "2. " followed by its display name, and Validation at index 6 becomes "7.
            // …". Reordering the initializer therefore renumbers the filters.
            for (int i = 0; i < filters.Count(); i++)
            {
                // The prefix is applied to newly created filters on each call, so names are never
                // prefixed twice.
                filters[i].Name = string.Format("{0}. {1}", i + 1, filters[i].Name);
            }

            return filters;
        }
    }
}
