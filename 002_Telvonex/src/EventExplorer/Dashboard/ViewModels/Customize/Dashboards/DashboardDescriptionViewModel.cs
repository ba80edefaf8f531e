/*
 * Holds the view models behind the dashboard edit page: name, description, sharing flag, delete
 * and chart ordering. DashboardEditPageViewModel is filled by Init from a DashboardDescription.
 * GetDashboardDescription turns the page state back into a new description, or null after a
 * delete. DashboardLayoutViewModel orders the dashboard's charts by the stored layout list and
 * lets the user move them up and down. Its Layout property turns the current order back into a
 * layout. OrderedChartViewModel gives each chart the title shown in that list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

using Telvonex.EventExplorer.Dashboard.Data.Charts;
using Telvonex.EventExplorer.Dashboard.Services;
using Telvonex.EventExplorer.Dashboard.Templates;
using Telvonex.EventExplorer.Dashboard.Templates.Collections;
using Telvonex.OptimizerCommon.Persistence;
using Telvonex.OptimizerCommon.UI.Wpf.Theme;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Telvonex.OptimizerCommon.Tracking;

namespace Telvonex.EventExplorer.Dashboard.ViewModels.Customize.Dashboards
{
    internal class DashboardDescriptionViewModel : ObservableObject
    {
        public DashboardDescriptionViewModel(DashboardDescription dashboardDescription)
        {
            this.DashboardDescription = dashboardDescription; 
        }

        public DashboardDescription DashboardDescription { get; private set; }

        /// <summary>
        /// A dashboard counts as shared only when its SharedWith list contains the Everyone marker.
        /// </summary>
        public bool IsShared => this.DashboardDescription.SharedWith.Contains(DashboardDescription.Everyone);
    }

    internal class DashboardEditPageViewModel : SidePanelPageViewModel
    {
        private readonly IDashboardCustomizationService customizationService;

        private string name;
        private bool isShared;
        private string description;
        private DashboardDescription dashboardDescription;

        public DashboardEditPageViewModel(IDashboardCustomizationService customizationService)
        {
            this.customizationService = customizationService;
        }

        public string Name
        {
            get { return this.name; }
            // Applying depends on Name through CanApply, so the apply command is re-queried on
            // each change.
            set { this.SetProperty(ref this.name, value); this.ApplyCommand.NotifyCanExecuteChanged(); }
        }
        
        public string Description
        {
            get { return this.description; }
            set { this.SetProperty(ref this.description, value); }
        }

        public bool IsShared
        {
            get { return this.isShared; }
            set { this.SetProperty(ref this.isShared, value); this.ApplyCommand.NotifyCanExecuteChanged(); }
        }

        public DashboardLayoutViewModel LayoutVM { get; private set; }

        public bool DashboardExists { get; private set; } 

        /// <summary>
        /// Each read of this property builds a new RelayCommand.
        /// </summary>
        public ICommand DeleteDashboardCommand => new RelayCommand(() =>
        {
            try
            {
                var dashId = this.dashboardDescription.Id;
                this.customizationService.RemoveDashboard(dashId);

                // A null description tells GetDashboardDescription that the dashboard was deleted,
                // so the apply that follows saves nothing.
                this.dashboardDescription = null;
                // Runs the panel's apply step, which then returns a result with a null dashboard
                // id.
                this.ApplyCommand.Execute(null);
            }
            catch (MilestoneItemStoreServiceException ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        });

        public override bool HasApplyButton => true;

        public override bool HasCancelButton => true;

        public bool ShowChartList { get; private set; } = false;
        
        /// <summary>
        /// Needs Init to have run first, because LayoutVM is only created there.
        /// </summary>
        public DashboardDescription GetDashboardDescription()
        {
            if (this.dashboardDescription is null)
            {
                return null;
            }

            // A dashboard that is not shared is saved with a null SharedWith list, not an empty
            // one.
            List<String> sharedWith = this.IsShared ? new List<String> { DashboardDescription.Everyone } : null;

            // Id, type, charts and the admin-only flag come from the loaded description; name,
            // description, sharing and chart order come from the page.
            return new DashboardDescription(
                        this.dashboardDescription.Id,
                        this.Name,
                        this.Description,
                        type: this.dashboardDescription.Type,
                        charts: this.dashboardDescription.Charts,
                        layout: this.LayoutVM.Layout,
                        sharedWith,
                        isAdminOnly: this.dashboardDescription.IsAdminOnly);
        }

        /// <summary>
        /// Setting Name and IsShared here also re-queries the apply command.
        /// </summary>
        public void Init(DashboardDescription dashboardDescription, bool dashboardExists)
        {
            this.dashboardDescription = dashboardDescription;

            this.Name = dashboardDescription.Name;
            this.Description = dashboardDescription.Description;
            this.IsShared = dashboardDescription.SharedWith.Contains(DashboardDescription.Everyone);
            this.DashboardExists = dashboardExists;

            this.LayoutVM = new DashboardLayoutViewModel(dashboardDescription.Layout, dashboardDescription.Charts);
            // The chart list is shown only when the dashboard has at least one chart.
            this.ShowChartList = dashboardDescription.Charts.Count > 0;
        }

        protected override bool CanApply() 
        {
            // Apply needs a non-empty name, except after a delete, when the description is null
            // and there is nothing left to name.
            return !string.IsNullOrEmpty(this.Name) || this.dashboardDescription == null; 
        }
    }

    internal class DashboardEventArgs : EventArgs
    {
        public DashboardEventArgs(Guid dashboardId)
        {
            DashboardId = dashboardId;
        }

        public Guid DashboardId { get; }
    }
    
    internal class NewDashboardPageViewModel : SidePanelPageViewModel
    {
        /// <summary>
        /// The page only exposes the two commands; the owning side panel decides what each one
        /// does.
        /// </summary>
        public NewDashboardPageViewModel(ICommand fromEmptyCommand, ICommand fromCloneCommand)
        {
            this.FromEmptyCommand = fromEmptyCommand;
            this.FromCloneCommand = fromCloneCommand;
        }

        public ICommand FromEmptyCommand { get; }

        public ICommand FromCloneCommand { get; }
    }
    #region Layout
    
    internal class OrderedChartViewModel
    {
        public OrderedChartViewModel(ChartDescription chartDescription, ChartTemplate chartTemplate)
        {
            this.ChartDescriptionId = chartDescription.Id;


            // If the chart's filter id matches none of the template's filter options,
            // FilterOption.Empty is used to build the default texts.
            var filterTemplate = chartTemplate.FilterOptions.FirstOrDefault(ft => ft.Id == chartDescription.FilterTemplateId)
                ?? FilterOption.Empty;

            // A stored title or subtitle wins; the template's defaults are used only when the
            // stored value is null.
            this.Title = chartDescription.Title ?? chartTemplate.CreateDefaultTitle(filterTemplate);
            var subtitle = chartDescription.Subtitle ?? chartTemplate.CreateDefaultSubtitle(filterTemplate);

            if (!string.IsNullOrEmpty(subtitle))
            {
                // For example, title "Alarms" with subtitle "Last 24h" gives "Alarms - Last 24h";
                // an empty subtitle leaves the title alone.
                this.Title +=  " - " + subtitle;
            }

            this.PrimaryComponent = new ChartTemplateViewModel(chartTemplate).PrimaryComponent;
        }

        public Guid ChartDescriptionId { get; }
        
        public string Title { get; }

        public ChartComponent PrimaryComponent { get;  }

        public RelayCommand MoveUpCommand { get; set; }

        public RelayCommand MoveDownCommand { get; set; }
    }

    internal class DashboardLayoutViewModel
    {
        public ObservableCollection<OrderedChartViewModel> OrderedChartVMs { get;} = new ObservableCollection<OrderedChartViewModel>();

        public DashboardLayoutViewModel(LayoutDescription layoutDescription, IList<ChartDescription> chartDescriptions)
        {
            // With no layout, or no simple layout, the charts keep the order in which they were
            // passed in.
            if (layoutDescription?.SimpleLayout != null)
            {
                var chartIds = layoutDescription.SimpleLayout.ChartIdList;

                // Charts missing from the id list sort last. OrderBy is stable, so they keep their
                // relative order: list [C, A] and charts [A, B, C] give keys A=1, B=int.MaxValue,
                // C=0, so the order is C, A, B.
                chartDescriptions = chartDescriptions.OrderBy(c =>
                {
                    var index = chartIds.IndexOf(c.Id);
                    return index >= 0 ? index : int.MaxValue;
                }).ToList();
            }

            var chartTemplates = new TemplateLibrary().Templates;

            foreach (var chartDescription in chartDescriptions)
            {
                // A chart whose template is not in the library falls back to the error template
                // for a missing template.
                var chartTemplate = chartTemplates.FirstOrDefault(t => t.Id == chartDescription.TemplateId)
                                    ?? chartTemplates.FirstOrDefault(t => t.Id == KnownChartTemplateIds.ErrorChartTemplateNotFoundId);

                var chartVM = new OrderedChartViewModel(chartDescription, chartTemplate);

                // The lambdas capture this chart's view model, so each command acts on its own
                // item wherever it has moved.
                chartVM.MoveUpCommand = new RelayCommand(() => this.MoveChartUp(chartVM), () => this.CanMoveUp(chartVM));
                chartVM.MoveDownCommand = new RelayCommand(() => this.MoveChartDown(chartVM), () => this.CanMoveDown(chartVM));

                this.OrderedChartVMs.Add(chartVM);
            }

            ThemeHandler.Instance.ThemeChanged += this.Instance_ThemeChanged;
        }

        /// <summary>
        /// Builds a new layout from the current list order on every read.
        /// </summary>
        public LayoutDescription Layout => new LayoutDescription(new SimpleLayoutModel(this.OrderedChartVMs.Select(c => c.ChartDescriptionId).ToList()));

        public RelayCommand MoveUpCommand { get; }

        public RelayCommand MoveDownCommand { get; }

        private void MoveChartUp(OrderedChartViewModel chartVM)
        {
            // CanMoveUp keeps this from running for the first item, so currentIndex - 1 is at
            // least 0.
            var currentIndex = this.OrderedChartVMs.IndexOf(chartVM);

            this.OrderedChartVMs.RemoveAt(currentIndex);
            this.OrderedChartVMs.Insert(currentIndex - 1, chartVM);

            this.NotifyCommands();
        }

        private void MoveChartDown(OrderedChartViewModel chartVM)
        {
            var currentIndex = this.OrderedChartVMs.IndexOf(chartVM);

            this.OrderedChartVMs.RemoveAt(currentIndex);

            // Compared after the removal, when Count is one less: in [A, B, C], moving A gives [B,
            // C], 0 < 1, and A is inserted at 1 to give [B, A, C]; moving B gives [A, C], 1 < 1
            // fails, and B is appended to give [A, C, B].
            if (currentIndex < this.OrderedChartVMs.Count - 1)
            {
                this.OrderedChartVMs.Insert(currentIndex + 1, chartVM);
            }
            else
            {
                this.OrderedChartVMs.Add(chartVM);
            }

            this.NotifyCommands();
        }

        private bool CanMoveUp(OrderedChartViewModel chartVM)
        {
            return this.OrderedChartVMs.IndexOf(chartVM) > 0;
        }

        private bool CanMoveDown(OrderedChartViewModel chartVM)
        {
            return this.OrderedChartVMs.IndexOf(chartVM) < this.OrderedChartVMs.Count - 1;
        }

        /// <summary>
        /// A move changes which items are first and last, so every item's commands are re-queried,
        /// not only those of the moved one.
        /// </summary>
        private void NotifyCommands()
        {
            foreach (var chartVM in this.OrderedChartVMs)
            {
                chartVM.MoveUpCommand.NotifyCanExecuteChanged();
                chartVM.MoveDownCommand.NotifyCanExecuteChanged();
            }
        }

        #region ThemeChanged

        private void Instance_ThemeChanged(object sender, EventArgs e)
        {
            // Clearing and re-adding the same items makes any view bound to the collection rebuild
            // its items after a theme change.
            var items = this.OrderedChartVMs.ToList();
            this.OrderedChartVMs.Clear();

            foreach (var item in items)
            {
                this.OrderedChartVMs.Add(item);
            }
        }

        #endregion
    }

    #endregion
}
