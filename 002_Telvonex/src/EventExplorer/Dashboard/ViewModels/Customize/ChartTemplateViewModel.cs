/*
 * Wraps a chart template for a selectable list, exposing its tags, its primary component and an
 * effective size, and decides whether the template matches a tag or a free-text search. Selection
 * is the only state it owns, and it raises change notifications.
 */
using System;
using System.Collections.Generic;

using System.Linq;

namespace Telvonex.EventExplorer.Dashboard.ViewModels.Customize
{
    using Telvonex.EventExplorer.Dashboard.Data;
    using CommunityToolkit.Mvvm.Input;
    using Data.Charts;
    using Templates;

    class ChartTemplateViewModel : CommunityToolkit.Mvvm.ComponentModel.ObservableObject
    {
        private readonly ChartTemplate chartTemplate;

        private bool isSelected;

        public ChartTemplateViewModel(ChartTemplate chartTemplate)
        {
            this.chartTemplate = chartTemplate;
        }

        public ChartTemplate Template => this.chartTemplate;

        public IList<TemplateTag> Tags => this.chartTemplate.Tags;

        /// <summary>
        /// Takes the first component whose placement flags include Primary; a component may carry
        /// other flags too. First throws if no component is primary.
        /// </summary>
        public ChartComponent PrimaryComponent => this.chartTemplate.Components.Where(c => c.Component.Placement.HasFlag(ChartPlacement.Primary)).First().Component;

        /// <summary>
        /// Undefined size falls back to the default size of the primary component.
        /// </summary>
        public ChartSizeKind SizeKind => this.Template.SizeKind != ChartSizeKind.Undefined ? this.Template.SizeKind : this.PrimaryComponent.DefaultSizeKind;

        public bool IsSelected
        {
            get => this.isSelected;
            set => this.SetProperty(ref this.isSelected, value);
        }

        public bool IsMatch(TemplateTag tag) => this.chartTemplate.Tags.Contains(tag);

        /// <summary>
        /// A null or empty search matches everything. Otherwise it does a case-insensitive
        /// substring test, first on the template name and then on each tag name. For example, "cpu"
        /// matches a template named "CPU Load".
        /// </summary>
        public bool IsMatch(string searchString)
        {
            if (string.IsNullOrEmpty(searchString))
            {
                return true;
            }

            if (this.chartTemplate.TemplateName.ToLowerInvariant().Contains(searchString.ToLowerInvariant()))
            {
                return true;
            }

            if (this.chartTemplate.Tags.Any(t => t.Name.ToLowerInvariant().Contains(searchString.ToLowerInvariant())))
            {
                return true;
            }

            return false;
        }
    }
}
