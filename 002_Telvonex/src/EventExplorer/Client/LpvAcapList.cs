using System.Collections.Generic;
using System.ComponentModel;
using Telvonex.EventExplorer.LpTab;
using Telvonex.OptimizerCommon.Metadata.EventSearch.Acap;

namespace Telvonex.EventExplorer.Client
{
    [Localizable(false)]
    internal class LpvAcapList
    {
        /// <summary>
        /// Built once on first call and then shared; the same list instance is returned to every
        /// caller.
        /// </summary>
        static List<AcapDefinition> acapList;
        public static List<AcapDefinition> GetList()
        {
            if (acapList != null)
            {
                return acapList;
            }

            // Each event topic below is this prefix plus the application's own path.
            var prefix = "tnsaxis:CameraApplicationPlatform/";
#pragma warning disable

            acapList = new List<AcapDefinition>
            {
               new AcapDefinition(AcapType.Alpv, prefix + "ALPV.AllPlates", new List<IAcapFilterDefinition>{new SimpleAcapFilterDefinition(AcapFilterType.PlateText, "text")} ),
               new AcapDefinition(AcapType.FfGroup, prefix + "LPR", new List<IAcapFilterDefinition>{new SimpleAcapFilterDefinition(AcapFilterType.PlateText, "text") } ),
               new AcapDefinition(AcapType.FfGroupCammra, prefix + "VMMCR", new List<IAcapFilterDefinition>{new SimpleAcapFilterDefinition(AcapFilterType.PlateText, "text"), new SimpleAcapFilterDefinition(AcapFilterType.Direction, "carMoveDirection") } ),
               new AcapDefinition(AcapType.Vaxtor, prefix + "Analysis/ALPRv2", new List<IAcapFilterDefinition>{new SimpleAcapFilterDefinition(AcapFilterType.PlateText, "plate"), new SimpleAcapFilterDefinition(AcapFilterType.Direction, "direction") } ),
            };
#pragma warning restore
            return acapList;
        }
    }
}
