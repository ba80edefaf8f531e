/*
 * Maps each device item to the time range read for it by MetadataReader.
 */
using System.Collections.Generic;
using VideoOS.Platform;
namespace Telvonex.OptimizerCommon.Metadata
{
    internal class DataRangeCollection : Dictionary<Item, TimeRange>
    {
        public DataRangeCollection()
        {
        }
    }
}
