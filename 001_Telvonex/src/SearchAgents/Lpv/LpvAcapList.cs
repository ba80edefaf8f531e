/*
 * Lists the four ACAP types known here, the metadata topic each publishes under, and the field in
 * that ACAP's data that serves each search filter. Every topic is built from the same prefix. Each
 * filter definition pairs a SearchFilterType with a field name, and optionally with a converter
 * applied to the field's values. Alpv and FfGroup offer only the license plate filter.
 * FfGroupCammra and Vaxtor offer all seven filters under different field names, for example "text"
 * against "plate" and "car_brand" against "make".
 */
using System.Collections.Generic;
using Telvonex.OptimizerCommon.Metadata.EventSearch.Acap;
using Telvonex.SearchAgents.Filters;
using Telvonex.SearchAgents.Metadata;
using Telvonex.SearchAgents.Properties;

namespace Telvonex.SearchAgents.Lpv
{
    /// <summary>
    /// The attribute marks this class's strings, such as topic and field names, as not meant for
    /// translation.
    /// </summary>
    [System.ComponentModel.Localizable(false)]
    internal class LpvAcapList
    {
        public static List<AcapDefinition> GetList()
        {
            // Topics are this prefix plus the ACAP's own suffix; "LPR" gives
            // "tnsaxis:CameraApplicationPlatform/LPR".
            var prefix = "tnsaxis:CameraApplicationPlatform/";
            // One converter instance is shared by every definition below that converts values to
            // sentence case.
            var sentenceCaseConverter = new SentenceCaseFilterValueConverter();
            // Maps the raw Vaxtor direction values "1" and "-1" to display text. The keys must
            // stay equal to the values in directionInValues and directionOutValues of CustomLpvSearchFilterList.
            var directionConverter = new ListFilterValueConverter(new Dictionary<string, string>
            {
                { "1", Resources.VaxtorDirectionCloser },
                { "-1", Resources.VaxtorDirectionAway }
            });

            // On FfGroupCammra the direction field uses the sentence-case converter on its raw
            // "in"/"out" values. On Vaxtor it uses directionConverter, because "1" and "-1" need a
            // lookup to become readable text.
            return new List<AcapDefinition>
            {
                new AcapDefinition(
                    AcapType.Alpv,
                    prefix + "ALPV.AllPlates",
                    new List<IAcapFilterDefinition>
                    {
                        new ExtendedAcapFilterDefinition(SearchFilterType.LicensePlate, "text")
                    }),
                new AcapDefinition(
                    AcapType.FfGroup,
                    prefix + "LPR",
                    new List<IAcapFilterDefinition>
                    {
                        new ExtendedAcapFilterDefinition(SearchFilterType.LicensePlate, "text")
                    }),
                new AcapDefinition(
                    AcapType.FfGroupCammra,
                    prefix + "VMMCR",
                    new List<IAcapFilterDefinition>
                    {
                        new ExtendedAcapFilterDefinition(SearchFilterType.LicensePlate, "text"),
                        new ExtendedAcapFilterDefinition(SearchFilterType.Country, "country"),
                        new ExtendedAcapFilterDefinition(SearchFilterType.VehicleColor, "car_color", sentenceCaseConverter),
                        new ExtendedAcapFilterDefinition(SearchFilterType.Brand, "car_brand", sentenceCaseConverter),
                        new ExtendedAcapFilterDefinition(SearchFilterType.Model, "car_model", sentenceCaseConverter),
                        new ExtendedAcapFilterDefinition(SearchFilterType.VehicleType, "car_type", sentenceCaseConverter),
                        new ExtendedAcapFilterDefinition(SearchFilterType.Direction, "carMoveDirection", sentenceCaseConverter)
                    }),
                new AcapDefinition(
                    AcapType.Vaxtor,
                    prefix + "Analysis/ALPRv2",
                    new List<IAcapFilterDefinition>
                    {
                        new ExtendedAcapFilterDefinition(SearchFilterType.LicensePlate, "plate"),
                        new ExtendedAcapFilterDefinition(SearchFilterType.Country, "country"),
                        new ExtendedAcapFilterDefinition(SearchFilterType.VehicleColor, "color", sentenceCaseConverter),
                        new ExtendedAcapFilterDefinition(SearchFilterType.Brand, "make", sentenceCaseConverter),
                        new ExtendedAcapFilterDefinition(SearchFilterType.Model, "model", sentenceCaseConverter),
                        new ExtendedAcapFilterDefinition(SearchFilterType.Direction, "direction", directionConverter),
                        new ExtendedAcapFilterDefinition(SearchFilterType.VehicleType, "class", sentenceCaseConverter)
                    })
            };
        }
    }
}
