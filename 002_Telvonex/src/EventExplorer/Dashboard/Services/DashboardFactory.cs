/*
 * Builds Data.Dashboard objects from dashboard descriptions, either the stored ones or the
 * built-in defaults. Each chart description is resolved against the template library and the
 * registered data providers. Stored descriptions are first filtered by ownership, sharing with
 * everyone and admin-only rules; both sources then go through GetDashboards. A chart whose
 * template or filter option cannot be found is kept, not dropped: it is replaced by an
 * error-template chart backed by an empty data provider. The current user's identity is read from
 * the login settings once and cached for later calls.
 */
using Telvonex.EventExplorer.Dashboard.Data;
using Telvonex.EventExplorer.Dashboard.Data.Charts;
using Telvonex.EventExplorer.Dashboard.Data.Filters;
using Telvonex.EventExplorer.Dashboard.DataProviders;
using Telvonex.EventExplorer.Dashboard.DataSources;
using Telvonex.EventExplorer.Dashboard.Templates;
using Telvonex.EventExplorer.Dashboard.Templates.Collections;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Administration;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using VideoOS.Platform;
using VideoOS.Platform.Login;

namespace Telvonex.EventExplorer.Dashboard.Services
{
    internal class DashboardFactory : IDashboardFactory
    {
        /// <summary>
        /// Filled lazily by GetCurrentUserIdentity. A null or empty value counts as unset and
        /// causes the identity to be read again.
        /// </summary>
        string currentUser;

        /// <summary>
        /// Created once per factory instance; its Templates list is read on every GetDashboards
        /// call.
        /// </summary>
        readonly TemplateLibrary templateLibrary = new TemplateLibrary();

        public DashboardFactory()
        {
        }

        public IList<Data.Dashboard> GetDefaultDashboardPrototypes()
        {
            IList<DashboardDescription> dashboardDescriptions = new DefaultDashboards().GetDefaultDashboards(true);
            return GetDashboards(dashboardDescriptions);
        }

        public IList<Data.Dashboard> GetStoredDashboards()
        {
            IEnumerable<DashboardDescription> dashboardDescriptions = GetDashboardDescriptions();
            return GetDashboards(dashboardDescriptions);
        }

        /// <summary>
        /// For each description this resolves every chart, orders the charts by the simple layout
        /// when one exists, and wraps the result in a Dashboard.
        /// </summary>
        IList<Data.Dashboard> GetDashboards(IEnumerable<DashboardDescription> dashboardDescriptions)
        {
            IList<ChartTemplate> templates = templateLibrary.Templates;
            List<Data.Dashboard> dashboards = new();

            foreach (DashboardDescription dashboardDescription in dashboardDescriptions)
            {
                List<Chart> charts = new();

                // Editing is granted only to the owner, by plain string equality with the cached
                // identity; admin rights do not make a dashboard editable.
                bool isEditable = dashboardDescription.OwnerIdentity == GetCurrentUserIdentity();

                foreach (ChartDescription chartDescription in dashboardDescription.Charts)
                {
                    ChartTemplate chartTemplate;
                    FilterOption selectedFilterOption = null;
                    ChartErrorKind errorKind = ChartErrorKind.None;

                    // The filter lookup runs only when the template was found, because it needs
                    // that template, so at most one error flag is ever set.
                    if (!TrySelectTemplate(templates, chartDescription, out chartTemplate))
                    {
                        errorKind |= ChartErrorKind.ChartTemplateNotFound;
                    }
                    else if (!TrySelectFilterOption(chartDescription, chartTemplate, out selectedFilterOption))
                    {
                        errorKind |= ChartErrorKind.FilterTemplateNotFound;
                    }

                    IDataProvider dataProvider;

                    if (errorKind != ChartErrorKind.None)
                    {
                        // ChartTemplateNotFound decides the error template; otherwise the failure
                        // can only be the filter option.
                        Guid errorTemplateId = errorKind.HasFlag(ChartErrorKind.ChartTemplateNotFound)
                            ? KnownChartTemplateIds.ErrorChartTemplateNotFoundId
                            : KnownChartTemplateIds.ErrorFilterTemplateNotFoundId;

                        chartTemplate = templates.FirstOrDefault(t => t.Id == errorTemplateId);
                        dataProvider = new EmptyDataProvider();
                    }
                    else
                    {
                        // First throws when no data provider from any registered source has the
                        // template's DataProviderId.
                        dataProvider = DataProviderFactory.Instance.Sources.SelectMany(s => s.DataProviders).First(dp => dp.Id == chartTemplate.DataProviderId);
                    }

                    Chart chart = CreateChart(chartDescription, chartTemplate, selectedFilterOption, dataProvider, isEditable);
                    charts.Add(chart);
                }

                // Charts are ordered by their position in ChartIdList, and charts that are not
                // listed sort last. Example: list [B, A] with charts built as A, C, B gives B, A,
                // C. OrderBy is stable, so several unlisted charts keep their build order.
                if (dashboardDescription.Layout?.SimpleLayout != null)
                {
                    ReadOnlyCollection<Guid> chartIds = dashboardDescription.Layout.SimpleLayout.ChartIdList;
                    charts = charts.OrderBy(c =>
                    {
                        int idx = chartIds.IndexOf(c.ChartDescriptionId);

                        if (idx >= 0)
                        {
                            return idx;
                        }

                        // Backward compatibility, charts that are not in the list are placed after the charts that are in the list.
                        return int.MaxValue;
                    }).ToList();
                }

                // The last argument is true only when the dashboard is shared with Everyone.
                dashboards.Add(new Data.Dashboard(dashboardDescription.Id,
                    dashboardDescription.Name,
                    dashboardDescription.Description,
                    dashboardDescription.Type,
                    dashboardDescription.OwnerIdentity,
                    charts,
                    isEditable,
                    dashboardDescription.SharedWith.Contains(DashboardDescription.Everyone)));
            }

            return dashboards;
        }

        IEnumerable<DashboardDescription> GetDashboardDescriptions()
        {
            // The admin check runs once here, not once per dashboard.
            UserConfigurationService userConfigService = new(EnvironmentManager.Instance.MasterSite.ServerId);
            bool isAdmin = userConfigService.IsAdmin();

            // Load runs now, but the Where filter, including the identity lookup, runs only when
            // GetDashboards enumerates the result.
            return DashboardStore.Instance.Load().Dashboards.Where(d => IsDashboardAvailable(d, GetCurrentUserIdentity(), isAdmin));
        }

        string GetCurrentUserIdentity()
        {
            if (string.IsNullOrEmpty(currentUser))
            {
                currentUser = LoginSettingsCache.GetLoginSettings(EnvironmentManager.Instance.MasterSite.ServerId).UserIdentity;
            }

            return currentUser;
        }

        bool IsDashboardAvailable(DashboardDescription d, string currentUser, bool isAdmin)
        {
            bool visibleToEveryone = d.SharedWith.Contains(DashboardDescription.Everyone);
            // The dashboard must be owned by the user or shared with Everyone, and admin-only
            // dashboards also need an admin. Example: an admin-only dashboard shared with Everyone
            // is hidden from a non-admin. Sharing with particular users is not considered here.
            return (d.OwnerIdentity == currentUser || visibleToEveryone) && (!d.IsAdminOnly || isAdmin);
        }

        bool TrySelectTemplate(IList<ChartTemplate> templates,
            ChartDescription chartDescription,
            out ChartTemplate chartTemplate)
        {
            // If several templates share an id, the first one in the library is used.
            chartTemplate = templates.FirstOrDefault(t => t.Id == chartDescription.TemplateId);

            if (chartTemplate == null)
            {
                Log.Error($"Failed to create chart '{chartDescription.Title}'. " + string.Format("Template id '{0}' not found.", chartDescription.TemplateId));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Title, subtitle and info text each fall back from the stored value to the template
        /// default and then to an empty string.
        /// </summary>
        Chart CreateChart(ChartDescription chartDescription,
            ChartTemplate chartTemplate,
            FilterOption selectedFilterOption,
            IDataProvider dataProvider,
            bool isEditable)
        {
            // Without a selected filter option, the components get an empty filter list.
            IList<IFilter> additionalFilters = selectedFilterOption?.Filters ?? new List<IFilter>();

            // This option only feeds the default title and subtitle. The order is the selected
            // option, then the template's first option, then FilterOption.Empty.
            FilterOption defaultFilterOption = selectedFilterOption ?? chartTemplate.FilterOptions.FirstOrDefault() ?? FilterOption.Empty;

            string subtitle = chartDescription.Subtitle ?? chartTemplate.CreateDefaultSubtitle(defaultFilterOption) ?? string.Empty;
            string title = chartDescription.Title ?? chartTemplate.CreateDefaultTitle(defaultFilterOption) ?? string.Empty;
            string infoText = chartDescription.InfoText ?? chartTemplate.DefaultInfoText ?? string.Empty;

            // A stored Undefined size defers to the template's size.
            ChartSizeKind size = chartDescription.Size.Kind;

            if (size == ChartSizeKind.Undefined && chartTemplate != null)
            {
                size = chartTemplate.SizeKind;
            }

            // The null-conditionals leave dataSources null when the description has no data source
            // collection.
            ReadOnlyCollection<DataSource> dataSources = chartDescription.DataSourceCollection?.DataSources
                ?.Select(ds => new DataSource(ds.Type, ds.Id, ds.Name))?.ToList()?.AsReadOnly();
            List<FilteredChartComponent> filteredComponents = chartTemplate.Components.Select(c => new FilteredChartComponent(c, additionalFilters)).ToList();

            // Live status comes only from the data provider's capability flags, not from the
            // description.
            bool isLive = dataProvider.Capabilities.HasFlag(DataProviderCapabilities.Live);

            // Only the first stored time range is passed on, or null when there is none.
            return new Chart(chartDescription.Id,
                chartDescription.TemplateId,
                dataProvider.Id,
                size,
                title,
                subtitle,
                infoText,
                isLive,
                isEditable,
                filteredComponents,
                dataSources,
                chartDescription.TimeRanges?.Items?.FirstOrDefault());
        }

        /// <summary>
        /// An empty FilterTemplateId means no option was chosen. That counts as success with a null
        /// option, which CreateChart treats as no extra filters.
        /// </summary>
        bool TrySelectFilterOption(ChartDescription chartDescription,
            ChartTemplate chartTemplate,
            out FilterOption selectedFilterOption)
        {
            selectedFilterOption = null;

            if (chartDescription.FilterTemplateId != Guid.Empty)
            {
                selectedFilterOption = chartTemplate.FilterOptions.FirstOrDefault(ft => ft.Id == chartDescription.FilterTemplateId);

                if (selectedFilterOption == null)
                {
                    Log.Error($"Couldn't find filter template with id '{chartDescription.FilterTemplateId}'");
                    return false;
                }
            }

            return true;
        }
    }
}
