/*
 * Concurrent map from each SourceObjectId to a list of FrameObject. The lists themselves are
 * plain, unsynchronized List instances.
 */
using Telvonex.OptimizerCommon.Metadata.Analytics;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Telvonex.OptimizerCommon.Metadata.VideoObjectSearch
{
    internal class FrameCache : ConcurrentDictionary<SourceObjectId, List<FrameObject>>
    {
    }
}
