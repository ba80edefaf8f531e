/*
 * Holds one chart's ids, text, live and edit flags, filtered components, data sources and time
 * range, and fixes its tile size at construction. The constructor looks for the first filtered
 * component whose placement includes the Primary flag and throws if there is none. It then
 * replaces an Undefined size kind with that component's default and resolves the kind to an entry
 * of ChartSize.All.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telvonex.EventExplorer.Dashboard.DataSources;
using Telvonex.EventExplorer.Dashboard.Templates;

namespace Telvonex.EventExplorer.Dashboard.Data.Charts
{
    /// <summary>
    ///   Represents a single chart in a template.
    /// </summary>
    internal class Chart
    {
        public Chart(Guid chartDescriptionId, Guid chartTemplateId, Guid dataProviderId, ChartSizeKind sizeKind, string title, string subtitle, string infoText, bool supportsLiveMode, bool isEditable, IReadOnlyList<FilteredChartComponent> filteredComponents, IReadOnlyList<IDataSource> dataSources = null, TimeRangeDescription timeRangeDescription = null)
        {
            this.ChartDescriptionId = chartDescriptionId;
            this.ChartTemplateId = chartTemplateId;
            this.DataProviderId = dataProviderId;
            this.Title = title;
            this.Subtitle = subtitle;
            this.InfoText = infoText;
            this.SupportsLiveMode = supportsLiveMode;
            this.IsEditable = isEditable;
            this.FilteredComponents = filteredComponents;
            // Null data sources and a null time range become an empty list and a new
            // TimeRangeDescription, so these two properties are never null.
            this.DataSources = dataSources ?? new List<IDataSource>();
            this.TimeRangeDescription = timeRangeDescription ?? new TimeRangeDescription();

            // Get default size, if not specified
            var primaryComponent = FilteredComponents.FirstOrDefault(c => c.Component.Placement.HasFlag(ChartPlacement.Primary))?.Component;
            // For example, a chart whose only component is a TrendComparison left at its Secondary
            // default placement fails here.
            if (primaryComponent == null)
            {
                throw new ArgumentException("Chart must have a primary component");
            }

            if (sizeKind == ChartSizeKind.Undefined)
            {
                // Example: with Undefined passed and a BigNumber as the primary component, the
                // kind becomes S, which resolves to the 1 by 1 entry.
                sizeKind = primaryComponent.DefaultSizeKind;
            }

            this.Size = ChartSize.All.FirstOrDefault(cs => cs.Kind == sizeKind);
            // FirstOrDefault on a list of structs returns a default ChartSize rather than null, so
            // this Kind check is how a missing match is detected.
            if (this.Size.Kind == ChartSizeKind.Undefined)
            {
                throw new ArgumentException($"Chart size '{sizeKind}' not found.");
            }
        }

        public Guid ChartDescriptionId { get; }

        public Guid ChartTemplateId { get; }

        public Guid DataProviderId { get; }

        public ChartSize Size { get; }

        /// <summary>
        ///   Optional title displayed above the chart.
        /// </summary>
        public string Title { get; }

        /// <summary>
        ///   Optional subtitle displayed above the chart, below Title.
        /// </summary>
        public string Subtitle { get; }

        public string InfoText { get; }

        public bool SupportsLiveMode { get; }

        public bool IsEditable { get; }

        public IReadOnlyList<FilteredChartComponent> FilteredComponents { get; }

        public IReadOnlyList<IDataSource> DataSources { get; }

        public TimeRangeDescription TimeRangeDescription { get; }
    }
}
