/*
 * Defines the seven search filters for license plate and vehicle events, in this order: plate,
 * country, direction, vehicle type, brand, model and color. Country and direction options hold a
 * dictionary keyed by ACAP type, so one option can stand for different raw values on FfGroupCammra
 * and Vaxtor. Brand options hold a single lower-cased string. Every call builds new filter
 * objects, but the two static direction dictionaries are shared by all of them. Once the list is
 * built, each filter name is prefixed with its 1-based position, so the list order sets the
 * numbers users see.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telvonex.OptimizerCommon.Metadata.EventSearch.Acap;
using Telvonex.SearchAgents.Filters;
using Telvonex.SearchAgents.Properties;

namespace Telvonex.SearchAgents.Lpv
{
    internal class CustomLpvSearchFilterList
    {
        /// <summary>
        /// Direction values for the "in" option, keyed by ACAP type. Only FfGroupCammra and Vaxtor
        /// have entries, and these are the only two ACAPs in LpvAcapList that define a Direction
        /// filter.
        /// </summary>
        [System.ComponentModel.Localizable(false)]
        private static Dictionary<AcapType, string> directionInValues = new Dictionary<AcapType, string>
        {
            { AcapType.FfGroupCammra, "in" },
            { AcapType.Vaxtor, "1" }
        };

        /// <summary>
        /// Direction values for the "out" option. Vaxtor uses "-1" here and "1" in directionInValues,
        /// matching the keys of the direction converter in LpvAcapList.
        /// </summary>
        [System.ComponentModel.Localizable(false)]
        private static Dictionary<AcapType, string> directionOutValues = new Dictionary<AcapType, string>
        {
            { AcapType.FfGroupCammra, "out" },
            { AcapType.Vaxtor, "-1" }
        };

        public static List<CustomSearchFilter> GetList()
        {
            // Fixed ids give the two direction options the same identity on every call.
            var idIn = new Guid("233F0D98-734A-4B13-9126-4BAFE7B5D03A");
            var idOut = new Guid("AA598381-3093-424C-B2DA-85E09AEFC33F");

            // Each country becomes one option with two raw values: FfGroupCammra is matched on the
            // country code and Vaxtor on the country name. The display text comes from ToString,
            // and ToList<FilterOption> upcasts the options to the element type TagFilter takes.
            var countries = CountryList.GetList().Select(c =>
                new MultiAcapFilterOption(c.Id, c.ToString(), new Dictionary<AcapType, string>
                {
                    { AcapType.FfGroupCammra, c.Code },
                    { AcapType.Vaxtor, c.Name }
                })).ToList<FilterOption>();

            // The brand key is the option id, the value is the display text, and the lower-cased
            // value is the search value; a value "Abc" is searched as "abc".
            var brands = CarBrandList.GetList().Select(c =>
                new StringFilterOption(c.Key, c.Value, c.Value.ToLower())).ToList<FilterOption>();

            // Each filter has a fixed GUID. Their position in this list is what the numbering loop
            // below uses, so reordering entries renumbers their names.
            var filters = new List<CustomSearchFilter>
            {
                new TextSearchFilter
                {
                    Id = new Guid("5920C210-0D89-4377-8183-7F84FB5F9781"),
                    FilterType = SearchFilterType.LicensePlate,
                    Name = Resources.LpvFilterLicensePlateName,
                    Description = Resources.LpvFilterLicensePlateDescription,
                    Watermark = Resources.LpvFilterLicensePlateWatermark
                },
                new TagFilter(countries)
                {
                    Id = new Guid("6436679F-AC47-436D-8084-F0185D2B4BA2"),
                    FilterType = SearchFilterType.Country,
                    Name = Resources.LpvFilterCountryName,
                    Description = Resources.LpvFilterCountryDescription,
                    Watermark = Resources.LpvFilterCountryWatermark,
                    DropDownButtonEnabled = true
                },
                new TwoChoicesFilter(
                    new MultiAcapFilterOption(idIn, Resources.LpvFilterDirectionOptionIn, directionInValues),
                    new MultiAcapFilterOption(idOut, Resources.LpvFilterDirectionOptionOut, directionOutValues))
                {
                    Id = new Guid("846FA1D9-EB32-4F69-B191-BC0B2793DE8F"),
                    FilterType = SearchFilterType.Direction,
                    Name = Resources.LpvFilterDirectionName,
                    Description = Resources.LpvFilterDirectionDescription
                },
                new TextSearchFilter
                {
                    Id = new Guid("F83C2790-3047-4359-9071-4FF4C653EB3F"),
                    FilterType = SearchFilterType.VehicleType,
                    Name = Resources.LpvFilterVehicleTypeName,
                    Description = Resources.LpvFilterVehicleTypeDescription,
                    Watermark = Resources.LpvFilterVehicleTypeWatermark
                },
                new TagFilter(brands)
                {
                    Id = new Guid("D6A775D8-87BD-4938-B17F-850B87AE4251"),
                    FilterType = SearchFilterType.Brand,
                    Name = Resources.LpvFilterBrandName,
                    Description = Resources.LpvFilterBrandDescription,
                    Watermark = Resources.LpvFilterBrandWatermark,
                    DropDownButtonEnabled = true
                },
                new TextSearchFilter
                {
                    Id = new Guid("BDD66C1C-2D22-44E3-B84C-21B159D89D79"),
                    FilterType = SearchFilterType.Model,
                    Name = Resources.LpvFilterModelName,
                    Description = Resources.LpvFilterModelDescription,
                    Watermark = Resources.LpvFilterModelWatermark
                },
                new TextSearchFilter
                {
                    Id = new Guid("DC0C2ECF-E834-4CA4-96C3-A81F565DA017"),
                    FilterType = SearchFilterType.VehicleColor,
                    Name = Resources.LpvFilterColorName,
                    Description = Resources.LpvFilterColorDescription,
                    Watermark = Resources.LpvFilterColorWatermark
                }
            };

            // This overwrites Name in place with a 1-based prefix. The third filter, Direction,
            // becomes "3. " followed by its resource name.
            for (int i = 0; i < filters.Count; i++)
            {
                filters[i].Name = string.Format("{0}. {1}", i + 1, filters[i].Name);
            }

            return filters;
        }
    }
}
