using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Telvonex.EventExplorer.Dashboard.Data.Charts;

namespace Telvonex.EventExplorer.Dashboard.Templates
{
    /// <summary>
    /// Model which represents chart template with all necessary information about particular chart template.
    /// Chart template is a template for generating an instance of a specific chart and it's components. Chart template contains a set of filterOptions which are displayed
    /// after creating a chart.
    /// </summary>
    [Localizable(false)]
    internal class ChartTemplate
    {
        /// <summary>
        /// Uses the given filtered components directly; the private constructor must run first so
        /// Tags exists before AddPrimaryComponentTag adds to it.
        /// </summary>
        public ChartTemplate(string templateName, System.Guid id, System.Guid dataProviderId, IReadOnlyList<FilteredChartComponent> filteredComponents,
            string templateDescription = null, string defaultTitle = null, string defaultSubtitle = null, string defaultInfoText = null, string adminNotes = null,
            string filterOptionsTitle = null, IList<FilterOption> filterOptions = null, IList<TemplateTag> tags = null, ChartSizeKind sizeKind = ChartSizeKind.Undefined,
            bool userCanAddToDashboard = true)
            : this(templateName, id, dataProviderId, templateDescription, defaultTitle, defaultSubtitle, defaultInfoText, adminNotes,
                filterOptionsTitle, filterOptions, tags, sizeKind, userCanAddToDashboard)
        {
            if (filteredComponents == null)
            {
                throw new System.ArgumentNullException(nameof(filteredComponents));
            }

            Components = filteredComponents;
            AddPrimaryComponentTag();
        }

        /// <param name="components">
        /// We expect that all components will have <see cref="ChartPlacement"/> property initialized. Otherwise <see cref="TemplateTag"/>
        /// is not assigned correctly.
        /// </param>
        public ChartTemplate(string templateName, System.Guid id, System.Guid dataProviderId, IList<ChartComponent> components, string templateDescription = null,
            string defaultTitle = null, string defaultSubtitle = null, string defaultInfoText = null, string adminNotes = null, string filterOptionsTitle = null,
            IList<FilterOption> filterOptions = null, IList<TemplateTag> tags = null, ChartSizeKind sizeKind = ChartSizeKind.Undefined, bool userCanAddToDashboard = true)
            : this(templateName, id, dataProviderId, templateDescription, defaultTitle, defaultSubtitle, defaultInfoText, adminNotes,
                filterOptionsTitle, filterOptions, tags, sizeKind, userCanAddToDashboard)
        {
            if (components == null)
            {
                throw new System.ArgumentNullException(nameof(components));
            }

            // Each plain component is wrapped as a FilteredChartComponent; the resulting list is
            // new, so later changes to the caller's list do not affect Components.
            Components = components.Select(c => new FilteredChartComponent(c)).ToList();
            AddPrimaryComponentTag();
        }

        private ChartTemplate(string templateName, System.Guid id, System.Guid dataProviderId,
            string templateDescription = null, string defaultTitle = null, string defaultSubtitle = null, string defaultInfoText = null, string adminNotes = null,
            string filterOptionsTitle = null, IList<FilterOption> filterOptions = null, IList<TemplateTag> tags = null, ChartSizeKind sizeKind = ChartSizeKind.Undefined,
            bool userCanAddToDashboard = true)
        {
            TemplateName = templateName;
            Id = id;
            DataProviderId = dataProviderId;
            TemplateDescription = templateDescription;
            SizeKind = sizeKind;

            this.defaultTitle = defaultTitle;
            this.defaultSubtitle = defaultSubtitle;
            DefaultInfoText = defaultInfoText;

            AdminNotes = adminNotes;

            FilterOptionsTitle = filterOptionsTitle;
            // Options and tags are copied, or replaced by empty lists when null, so the getters
            // below never return null and Tags can take the primary component tag.
            FilterOptions = filterOptions?.ToList() ?? new List<FilterOption>();
            Tags = tags?.ToList() ?? new List<TemplateTag>();

            UserCanAddToDashboard = userCanAddToDashboard;
        }

        private readonly string defaultTitle;
        private readonly string defaultSubtitle;

        /// <summary>
        /// The two placeholders differ only in case and String.Replace is case sensitive, so
        /// "{filter}" gets the lower-cased name and "{Filter}" the name as given.
        /// </summary>
        public static string FilterPlaceholderInline { get { return "{filter}"; } }
        public static string FilterPlaceholder { get { return "{Filter}"; } }

        public string TemplateName { get; }
        public System.Guid Id { get; }
        public System.Guid DataProviderId { get; }
        public ChartSizeKind SizeKind { get; }
        public IReadOnlyList<FilteredChartComponent> Components { get; }
        public string TemplateDescription { get; }

        public string DefaultTitle
        {
            get
            {
                // With no filter options, FilterOption.Empty is used, so the title is built with
                // that option's name.
                return CreateDefaultTitle(FilterOptions.FirstOrDefault() ?? FilterOption.Empty);
            }
        }

        public string DefaultSubtitle
        {
            get
            {
                return CreateDefaultSubtitle(FilterOptions.FirstOrDefault() ?? FilterOption.Empty);
            }
        }

        public string DefaultInfoText { get; }
        public string AdminNotes { get; }

        public IList<FilterOption> FilterOptions { get; }

        /// <summary>
        /// The title to display above the set of filterOptions when showing up the list of filterOptions. E.g. "Select number plate".
        /// </summary>
        public string FilterOptionsTitle { get; }

        public IList<TemplateTag> Tags { get; }

        /// <summary>
        /// Overrides if chart can be added to the dashboard by the used.
        /// This is required for some charts that would make no sense in the dashboard (e.g. balanced performance, threshold optimizer etc.)
        /// </summary>
        public bool UserCanAddToDashboard { get; }

        public string CreateDefaultTitle(FilterOption filterOption)
        {
            // Without a default title the template name is the title; a stored title is always
            // passed through placeholder exchange.
            return defaultTitle != null ? ExchangePlaceholders(defaultTitle, filterOption.Name) : TemplateName;
        }

        public string CreateDefaultSubtitle(FilterOption filterOption)
        {
            return defaultSubtitle != null ? ExchangePlaceholders(defaultSubtitle, filterOption.Name) : null;
        }

        /// <summary>
        /// Any other braces in text reach string.Format, so a literal "{" or a "{2}" in a title
        /// throws FormatException.
        /// </summary>
        private string ExchangePlaceholders(string text, string filterName)
        {
            // We replace filter placeholders with {0} and {1} tags which will be then filled using string.Format method with appropriate values.
            text = text.Replace(FilterPlaceholderInline, "{0}").Replace(FilterPlaceholder, "{1}");
            string lowerCaseFilterName = string.Empty;

            // An empty name skips the lower-casing and leaves both arguments empty; a null name
            // throws on Length.
            if (filterName.Length > 0)
            {
                // When replacing inline placeholder, first symbol has to be lower case otherwise semantic meaning is weird: "no matriculation number"
                lowerCaseFilterName = char.ToLowerInvariant(filterName[0]) + (filterName.Length > 1 ? filterName.Substring(1) : string.Empty);
            }

            // Example: text "Reads of {filter}", name "Plate ABC" gives "Reads of plate ABC".
            return string.Format(text, lowerCaseFilterName, filterName);
        }

        private void AddPrimaryComponentTag()
        {
            // Only the first component flagged Primary is considered; a component with a null
            // Placement would throw here.
            var primaryComponent = Components?.FirstOrDefault(c => c.Component.Placement.HasFlag(ChartPlacement.Primary))?.Component;
            if (primaryComponent == null)
            {
                return;
            }

            // We also need to check type of the chart as the bar chart can also appear as a line chart.
            TemplateTag tag = null;
            if (primaryComponent is BigNumber)
            {
                tag = TemplateTag.BigNumberChart;
            }
            else if (primaryComponent is CartesianChart cc)
            {
                // Bar and Column map to the same tag, as do Line and Area; any other visualization
                // type adds no tag.
                if (cc.VisualizationType == VisualizationType.Bar || cc.VisualizationType == VisualizationType.Column)
                {
                    tag = TemplateTag.BarChart;
                }
                else if (cc.VisualizationType == VisualizationType.Line || cc.VisualizationType == VisualizationType.Area)
                {
                    tag = TemplateTag.LineChart;
                }
                else if (cc.VisualizationType == VisualizationType.Histogram)
                {
                    tag = TemplateTag.Histogram;
                }
            }
            else if (primaryComponent is PieChart)
            {
                tag = TemplateTag.PieChart;
            }
            else if (primaryComponent is TableChart)
            {
                tag = TemplateTag.TableChart;
            }
            else if (primaryComponent is ListChart)
            {
                tag = TemplateTag.ListChart;
            }

            // Add it if not yet present
            if (tag != null && !Tags.Contains(tag))
            {
                Tags.Add(tag);
            }
        }
    }
}
