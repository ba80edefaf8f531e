/*
 * Lets the user pick a chart template in a side panel page, listing only templates that users may
 * add to a dashboard. The template matching the chart's current TemplateId is preselected.
 * FilteredTemplateVMs is rebuilt from TemplateVMs whenever SearchString changes. SelectTemplate
 * keeps exactly one template selected, notifies listeners and re-evaluates the next-page button,
 * which is enabled only while a template is selected.
 */
using Telvonex.ApplicationTracking;
using Telvonex.EventExplorer.Dashboard.Templates;
using Telvonex.EventExplorer.Dashboard.Templates.Collections;
using Telvonex.OptimizerCommon.UI.Wpf.Theme;
using CommunityToolkit.Mvvm.Input;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Telvonex.OptimizerCommon.Tracking;

namespace Telvonex.EventExplorer.Dashboard.ViewModels.Customize.Charts
{
	internal class TemplateSelectionViewModel : SidePanelPageViewModel
	{
		private string searchString;

		public ObservableCollection<ChartTemplateViewModel> FilteredTemplateVMs { get; } = new ObservableCollection<ChartTemplateViewModel>();

		public override bool HasNextPageButton => true;

		public IList<ChartTemplateViewModel> TemplateVMs { get; }

		public ICommand SelectTemplateCommand => new RelayCommand<ChartTemplateViewModel>(SelectTemplate);

		public ICommand ClearSearchStringCommand => new RelayCommand(delegate
		{
			try
			{
				SearchString = null;
			}
			catch (Exception ex)
			{
				Tracker.Instance.TrackException(ex);
			}
		});

		/// <summary>
		/// The first selected template, or null when none matches.
		/// </summary>
		public ChartTemplateViewModel SelectedTemplate => TemplateVMs.FirstOrDefault((ChartTemplateViewModel tvm) => tvm.IsSelected);

		public string SearchString
		{
			get
			{
				return searchString;
			}
			set
			{
				SetProperty(ref searchString, value, "SearchString");
				// Refiltering happens on every assignment, including the null set by
				// ClearSearchStringCommand.
				FilterTemplateList();
			}
		}

		public event EventHandler TemplateSelected;

		public TemplateSelectionViewModel(ChartDescription chartDescription)
		{
			TemplateVMs = new TemplateLibrary().Templates
				.Where((ChartTemplate t) => t.UserCanAddToDashboard)
				.Select((ChartTemplate t) => new ChartTemplateViewModel(t))
				.ToList();
			// If no template matches, nothing is selected and the next-page button stays disabled.
			ChartTemplateViewModel templateVM = TemplateVMs.FirstOrDefault((ChartTemplateViewModel tvm) => chartDescription.TemplateId == tvm.Template.Id);
			SelectTemplate(templateVM);
			FilterTemplateList();
			ThemeHandler.Instance.ThemeChanged += Instance_ThemeChanged;
		}

		protected override bool CanNextPage()
		{
			return SelectedTemplate != null;
		}

		private void FilterTemplateList()
		{
			// Filtered items keep the order of TemplateVMs.
			FilteredTemplateVMs.Clear();
			foreach (ChartTemplateViewModel templateVM in TemplateVMs)
			{
				if (templateVM.IsMatch(searchString))
				{
					FilteredTemplateVMs.Add(templateVM);
				}
			}
		}

		private void SelectTemplate(ChartTemplateViewModel templateVM)
		{
			try
			{
				// Null or already-selected templates are ignored, so re-clicking the current
				// template raises no TemplateSelected.
				if (templateVM != null && !templateVM.IsSelected)
				{
					foreach (ChartTemplateViewModel tVM in TemplateVMs)
					{
						tVM.IsSelected = tVM == templateVM;
					}
					this.TemplateSelected?.Invoke(this, EventArgs.Empty);
					// CanNextPage depends on SelectedTemplate, so the command must be re-queried
					// after the selection changes.
					NextPageCommand.NotifyCanExecuteChanged();
				}
			}
			catch (Exception ex)
			{
				Tracker.Instance.TrackException(ex);
			}
		}

		private void Instance_ThemeChanged(object sender, EventArgs e)
		{
			// Clearing and re-adding the same items sends reset and add notifications, so bound
			// views regenerate their item presentation under the new theme.
			List<ChartTemplateViewModel> chartTemplateViewModels = FilteredTemplateVMs.ToList();
			FilteredTemplateVMs.Clear();
			foreach (ChartTemplateViewModel item in chartTemplateViewModels)
			{
				FilteredTemplateVMs.Add(item);
			}
		}
	}
}
