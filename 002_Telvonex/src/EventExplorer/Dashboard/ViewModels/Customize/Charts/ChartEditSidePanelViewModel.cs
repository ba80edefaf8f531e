/*
 * Drives the side panel that adds, edits or clones a single dashboard chart, moving through an
 * optional template selection page and then two customize pages. The constructor loads or creates
 * the ChartDescription being edited. It builds the page sequence from whether a template is
 * already known. Both customize pages receive the same CustomizeTemplateViewModel and write their
 * settings into it. When the panel is applied, OnApply builds a fresh ChartDescription from that
 * shared object and the chosen template id, saves it through the customization service and sends a
 * tracking event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using Telvonex.ApplicationTracking;
using Telvonex.EventExplorer.Dashboard.Data.Charts;
using Telvonex.EventExplorer.Dashboard.Services;
using Telvonex.EventExplorer.Dashboard.Templates;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Persistence;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Telvonex.OptimizerCommon.Tracking;

namespace Telvonex.EventExplorer.Dashboard.ViewModels.Customize.Charts
{

    internal class ChartEditSidePanelViewModel : SidePanelViewModel
    {
        private readonly Guid currentDashboardId;
        private readonly TemplateSelectionViewModel templateSelectionVM;
        /// <summary>
        /// Shared state object handed to both customize pages; OnApply reads the final texts, size,
        /// filter, time range and data sources from it.
        /// </summary>
        private readonly CustomizeTemplateViewModel customizeTemplateVM;
        private readonly CustomizeTemplatePage1ViewModel customizePage1VM;
        private readonly CustomizeTemplatePage2ViewModel customizePage2VM;

        /// <summary>
        /// True only when no chart id was passed in; a clone keeps it false, so TrackChartEditEvent
        /// reports a cloned chart as "Edited".
        /// </summary>
        private readonly bool isNewChart;
        private readonly Guid chartDescriptionId;
        /// <summary>
        /// Set either from the existing chart or from the template picked on the selection page;
        /// OnApply writes it into the saved description.
        /// </summary>
        private Guid chartTemplateId;
        private ChartDescription chartDescription;

        private readonly IDashboardCustomizationService customizationService = new DashboardCustomizationService();


        public ChartEditSidePanelViewModel(Guid currentDashboardId, Guid? chartDescriptionId = null, bool clone = false)
        {
            this.currentDashboardId = currentDashboardId;

            if (chartDescriptionId != null)
            {
                this.chartDescription = this.customizationService.GetChartDescription(chartDescriptionId.Value);

                if(clone)
                {
                    // The copy constructor result replaces the loaded description, so everything
                    // below, including the id, comes from the copy.
                    this.chartDescription = new ChartDescription(this.chartDescription);
                }
            }
            else
            {
                this.isNewChart = true;

                this.chartDescription = new ChartDescription();
            }

            // Read after the optional clone step so that the id reused in OnApply belongs to the
            // description actually being edited.
            this.chartDescriptionId = this.chartDescription.Id;

            this.templateSelectionVM = new TemplateSelectionViewModel(this.chartDescription);

            this.customizeTemplateVM = new CustomizeTemplateViewModel();

            this.customizePage1VM = new CustomizeTemplatePage1ViewModel(this.customizeTemplateVM);
            this.customizePage2VM = new CustomizeTemplatePage2ViewModel(this.customizeTemplateVM);

            if (this.templateSelectionVM.SelectedTemplate == null) // A new chart to be added or an existing chart whose ChartTemplate was deleted.
            {
                // The customize pages are not initialized here; the handler does it once a
                // template has been chosen.
                this.templateSelectionVM.TemplateSelected += this.TemplateSelectionVM_TemplateSelected;

                this.AddPage(this.templateSelectionVM);
            }
            else // An existing chart with an existing Template to be edited.
            {
                this.chartTemplateId = this.chartDescription.TemplateId;

                // No selection page comes before page 1 in this branch, so it gets no Back button.
                this.customizePage1VM.Initialize(this.chartDescription, this.templateSelectionVM.SelectedTemplate, hasPreviousPageButton: false);
                this.customizePage2VM.Initialize(this.chartDescription, this.templateSelectionVM.SelectedTemplate);
            }

            this.AddPage(this.customizePage1VM);
            this.AddPage(this.customizePage2VM);
        }

        protected override SidePanelResult OnApply()
        {
            try
            {
                // Page 1 saves before any value is read from customizeTemplateVM below.
                this.customizePage1VM.Save();

                var selectedTimeRange = this.customizeTemplateVM.CustomizeTimeRangeVM.TimeRangeDescription;
                // A selected time range is wrapped in a collection; with no selection the chart is
                // stored with null time ranges.
                var timeRangeCollection = selectedTimeRange != null ? new TimeRangeDescriptionCollection(selectedTimeRange) : null;

                // A new description is built instead of changing the old one; a missing chart size
                // falls back to a default ChartSizeDescription.
                this.chartDescription = new ChartDescription(
                    this.chartDescriptionId,
                    this.chartTemplateId,
                    this.customizeTemplateVM.CustomizeFilterVM.SelectedFilterId,
                    this.customizeTemplateVM.CustomizeTextsVM.Title,
                    this.customizeTemplateVM.CustomizeTextsVM.Subtitle,
                    this.customizeTemplateVM.CustomizeTextsVM.InfoText,
                    this.customizeTemplateVM.CustomizeChartSizeVM.SelectedChartSizeVM?.ChartSizeDescription ?? new ChartSizeDescription(),
                    timeRangeCollection,
                    this.customizeTemplateVM.CustomizeDataSourcesVM.DataSourceCollection);

                // Only MilestoneItemStoreServiceException is caught below; any other exception
                // from saving or tracking propagates out of OnApply.
                this.customizationService.AddOrReplaceChart(this.currentDashboardId, this.chartDescription);
                this.TrackChartEditEvent(this.isNewChart, this.chartDescription);
            }
            catch (MilestoneItemStoreServiceException ex)
            {
                Log.Error("Error when saving chart to database.", ex);
                return new SidePanelResult(applied: false, error: ex);
            }

            return new SidePanelResult(applied: true, error: null);
        }

        private void TemplateSelectionVM_TemplateSelected(object sender, EventArgs e)
        {
            try
            {
                // The template id is stored for OnApply, which does not read the selection page
                // again.
                this.chartTemplateId = this.templateSelectionVM.SelectedTemplate.Template.Id;

                // The template page came first, so the first customize page gets a Back button.
                this.customizePage1VM.Initialize(this.chartDescription, this.templateSelectionVM.SelectedTemplate, hasPreviousPageButton: true);
                this.customizePage2VM.Initialize(this.chartDescription, this.templateSelectionVM.SelectedTemplate);
            }
            catch (Exception ex)
            {
                // Exceptions are reported to the tracker and not rethrown, so the event source
                // never sees them.
                Tracker.Instance.TrackException(ex);
            }
        }

        [Localizable(false)]
        private void TrackChartEditEvent(bool isNew, ChartDescription chartDescription)
        {
            // isNew comes from isNewChart, so only charts created from scratch count as "Added".
            var eventName = isNew ? "Dashboard Chart Added" : "Dashboard Chart Edited";

            // TimeRangeKind is null when the chart has no time ranges; otherwise only the first
            // range's kind is reported.
            var properties = new Dictionary<string, string>
            {
                 { "Size", chartDescription.Size.Kind.ToString() },
                 { "ChartTemplateId", chartDescription.TemplateId.ToString() },
                 { "FilterTemplateId", chartDescription.FilterTemplateId.ToString() },
                 { "TimeRangeKind", chartDescription.TimeRanges?.Items?.FirstOrDefault()?.KindDescription.Kind.ToString() }
            };

            // Data source count falls back to 0 when the collection or its list is null.
            var metrics = new Dictionary<string, double>
            {
                { "DataSourceCount", chartDescription.DataSourceCollection?.DataSources?.Count ?? 0 }
            };

            Tracker.Instance.TrackEvent(eventName, properties, metrics);
        }
    }
}
