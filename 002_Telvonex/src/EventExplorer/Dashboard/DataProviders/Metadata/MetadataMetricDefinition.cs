/*
 * Pairs a metadata key with the presentation transforms that display its metric. The
 * three-argument constructor wraps an id and display name in a single transform, passing null as
 * its third argument.
 */
using System;
using System.Collections.Generic;

namespace Telvonex.EventExplorer.Dashboard.DataProviders.Metadata
{
    internal class MetadataMetricDefinition
    {
        public MetadataMetricDefinition(
            Guid id, 
            string metadataKey, 
            string displayName)
          : this(metadataKey,
                 new List<MetricPresentationTransform> { new MetricPresentationTransform(id, displayName, null) })
        { }

        public MetadataMetricDefinition(
            string metadataKey,
            List<MetricPresentationTransform> transforms)
        {
            MetadataKey = metadataKey;
            // The caller's list is stored as is, so later changes to it show through this
            // property.
            PresentationTransforms = transforms;
        }

        public string MetadataKey { get; }
        public List<MetricPresentationTransform> PresentationTransforms { get; }
    }
}
