/*
 * Defines the ACAP event sources the explorer searches and, for each source, the metadata keys
 * that carry the plate text and, where present, the direction. The list is built on the first
 * request and then cached in a static field, so every caller receives the same instance.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Telvonex.EventExplorer.LpTab;
using Telvonex.OptimizerCommon.Metadata.EventSearch.Acap;

namespace Telvonex.EventExplorer.Client
{
    /// <summary>
    /// Maps a filter to one metadata key and passes values through unchanged. Converter is never
    /// assigned and so reads null.
    /// </summary>
    public class SimpleAcapFilterDefinition : IAcapFilterDefinition
    {
        public SimpleAcapFilterDefinition(string metadataKey)
        {
            MetadataKey = metadataKey;
        }

        public string MetadataKey { get;}

        public IFilterValueConverter Converter { get; }

        public string GetValue(string value)
        {
            return value;
        }
    }

    [Localizable(false)]
    internal class LpvAcapList
    {
        static List<AcapDefinition> acapList;
        public static List<AcapDefinition> GetList()
        {
            if (acapList != null)
            {
                return acapList;
            }

            // Every topic below is this prefix plus the application's own suffix, for example
            // prefix + "LPR".
            var prefix = "tnsaxis:CameraApplicationPlatform/";
#pragma warning disable

            // Only the third and fourth sources have a direction key, and the first two filter on
            // plate text alone. These entries use LpTab.SimpleAcapFilterDefinition, not the
            // one-argument class above.
            acapList = new List<AcapDefinition>
            {
               new AcapDefinition(AcapType.Alpv, prefix + "ALPV.AllPlates", new List<IAcapFilterDefinition>{new LpTab.SimpleAcapFilterDefinition(AcapFilterType.PlateText, "text")} ),
               new AcapDefinition(AcapType.FfGroup, prefix + "LPR", new List<IAcapFilterDefinition>{new LpTab.SimpleAcapFilterDefinition(AcapFilterType.PlateText, "text") } ),
               new AcapDefinition(AcapType.FfGroupCammra, prefix + "VMMCR", new List<IAcapFilterDefinition>{new LpTab.SimpleAcapFilterDefinition(AcapFilterType.PlateText, "text"), new LpTab.SimpleAcapFilterDefinition(AcapFilterType.Direction, "carMoveDirection") } ),
               new AcapDefinition(AcapType.Vaxtor, prefix + "Analysis/ALPRv2", new List<IAcapFilterDefinition>{new LpTab.SimpleAcapFilterDefinition(AcapFilterType.PlateText, "plate"), new LpTab.SimpleAcapFilterDefinition(AcapFilterType.Direction, "direction") } ),
            };
#pragma warning restore
            return acapList;
        }
    }
}
