/*
 * Builds one AcapDefinition for the VaxtorContainer type and its path string, and binds seven
 * SearchFilterType values to the field key names used by that definition. Each call to GetList
 * builds new objects, including a new converter.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Telvonex.OptimizerCommon.Metadata.EventSearch.Acap;
using Telvonex.SearchAgents.Filters;
using Telvonex.SearchAgents.Metadata;
using Telvonex.SearchAgents.Properties;

namespace Telvonex.SearchAgents.Container
{
    internal class ContainerAcapList
    {
        /// <summary>
        /// Expression-bodied, so every read returns the same literal; the ContainerCode filter
        /// below reuses it rather than repeating the string.
        /// </summary>
        [Localizable(false)]
        public static string KeyContainerCode => "ContainerCode";

        [Localizable(false)]
        public static List<AcapDefinition> GetList()
        {
            // Pairs the raw Validation values "1", "2" and "3" with localized resource text; these
            // are the same values the Validation selection options use in
            // ContainerSearchFilterList.
            var validationConverter = new ListFilterValueConverter(new Dictionary<string, string>
            {
                { "1", Resources.ContainerValidation1 },
                { "2", Resources.ContainerValidation2 },
                { "3", Resources.ContainerValidation3 }
            });


            // Only the Validation entry gets a converter; the other six pass just the filter type
            // and key.
            return new List<AcapDefinition>
            {
                new AcapDefinition(AcapType.VaxtorContainer, "tnsaxis:CameraApplicationPlatform/Analysis/Container", new List<IAcapFilterDefinition>
                {
                    new ExtendedAcapFilterDefinition(SearchFilterType.ContainerCode, KeyContainerCode),
                    new ExtendedAcapFilterDefinition(SearchFilterType.Owner, "Owner"),
                    new ExtendedAcapFilterDefinition(SearchFilterType.OwnerCode, "OwnerCode"),
                    new ExtendedAcapFilterDefinition(SearchFilterType.Size, "Size"),
                    new ExtendedAcapFilterDefinition(SearchFilterType.SizeCode, "SizeCode"),
                    new ExtendedAcapFilterDefinition(SearchFilterType.CityCountry, "CityCountry"),
                    new ExtendedAcapFilterDefinition(SearchFilterType.Validation, "Validation", validationConverter),
                }),
            };
        }
    }
}
