/*
 * Builds the scenario picker for one camera in a dashboard chart's AOA data source selection. The
 * camera's device number comes from its "Channel" property. Its scenario list is loaded
 * asynchronously from the configuration service and filtered to one scenario type. Each scenario's
 * selection changes go through ScenarioVm_SelectionChanged, which raises this view model's
 * SelectionChanged. DataSources turns the selected scenarios into data sources. HasNoScenarios is
 * derived from the list, IsLoading and HasError, so each of these raises its change notification.
 */
using Telvonex.ApplicationTracking;
using Telvonex.EventExplorer.Dashboard.DataSources;
using Telvonex.EventExplorer.Dashboard.DataSources.Aoa;
using Telvonex.EventExplorer.Dashboard.DataSources.Aoa.Api;
using Telvonex.EventExplorer.Dashboard.DataSources.Camera;
using Telvonex.LoggerRegistryConfig;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using VideoOS.Platform;
using Telvonex.OptimizerCommon.Tracking;

namespace Telvonex.EventExplorer.Dashboard.ViewModels.Customize.Charts.DataSource
{
	internal class AoaScenarioCameraViewModel : ObservableObject
	{
		private readonly IDataSource cameraDataSource;

		private readonly int cameraDeviceId;

		private readonly IAoaScenarioConfigurationService configurationService = new AoaScenarioConfigurationService();

		private readonly ScenarioType scenarioType;

		private bool isLoading;

		private bool hasError;

		public string CameraId => cameraDataSource.Id;

		public string CameraName => cameraDataSource.Name;

		public ObservableCollection<AoaScenarioViewModel> ScenarioVMs { get; } = new ObservableCollection<AoaScenarioViewModel>();

		/// <summary>
		/// Builds one data source per selected scenario, named "scenario (camera)": scenario
		/// "Entrance" on camera "Lobby" gives "Entrance (Lobby)". The IsSelectedNegative flag
		/// travels with it.
		/// </summary>
		public IList<IDataSource> DataSources => (from svm in ScenarioVMs
			where svm.IsSelected
			select new AoaScenarioDataSource(svm.Scenario.Name + " (" + cameraDataSource.Name + ")", cameraDataSource.Id, svm.Scenario.DeviceId, svm.Scenario.ScenarioId, svm.IsSelectedNegative)).ToList<IDataSource>();

		public bool IsSelected => ScenarioVMs.Any((AoaScenarioViewModel s) => s.IsSelected);

		public bool IsLoading
		{
			get
			{
				return isLoading;
			}
			set
			{
				SetProperty(ref isLoading, value, "IsLoading");
				OnPropertyChanged("HasNoScenarios");
			}
		}

		public bool HasNoScenarios => !ScenarioVMs.Any() && !IsLoading && !HasError;

		public bool HasError
		{
			get
			{
				return hasError;
			}
			set
			{
				SetProperty(ref hasError, value, "HasError");
				OnPropertyChanged("HasNoScenarios");
			}
		}

		/// <summary>
		/// Captures the current selections before reloading, because LoadScenariosAsync clears
		/// ScenarioVMs and then restores selections only from the list it is given.
		/// </summary>
		public ICommand ReloadCommand => new AsyncRelayCommand(async () =>
		{
			try
			{
				IEnumerable<Selection> selections = (from vm in ScenarioVMs
					where vm.IsSelected
					select new Selection(vm.Scenario.ScenarioId, vm.IsSelectedNegative)).ToList();
				await LoadScenariosAsync(selections);
			}
			catch (Exception ex)
			{
				Tracker.Instance.TrackException(ex);
			}
		});

		public event EventHandler SelectionChanged;

		public AoaScenarioCameraViewModel(Item cameraItem, ScenarioType scenarioType, IEnumerable<Selection> selections = null)
		{
			cameraDataSource = new CameraDataSource(cameraItem);
			cameraDeviceId = GetDeviceId(cameraItem);
			this.scenarioType = scenarioType;
			selections = selections ?? new List<Selection>();
			// HasNoScenarios reads ScenarioVMs, so every add or clear must notify the binding.
			ScenarioVMs.CollectionChanged += delegate
			{
				OnPropertyChanged("HasNoScenarios");
			};
			LoadScenariosAsync(selections).Track(Tracker.Instance, "Load AOA scenarios");
		}

		/// <summary>
		/// Scenarios whose type or device number differ from this camera's are dropped. A matching
		/// Selection (by ScenarioId) restores positive or negative selection. Only AoaApiException
		/// is turned into HasError; other exceptions reach the caller, while the finally block
		/// still clears IsLoading.
		/// </summary>
		public async Task LoadScenariosAsync(IEnumerable<Selection> selections)
		{
			HasError = false;
			IsLoading = true;
			ScenarioVMs.Clear();
			try
			{
				foreach (AoaScenario item in (await configurationService.GetScenarioDataSourcesAsync(cameraDataSource, System.Threading.CancellationToken.None)).Where((AoaScenario sds) => sds.ScenarioType == scenarioType && sds.DeviceId == cameraDeviceId))
				{
					// Only crossline counting scenarios offer negative selection.
					bool isNegativeSelectionSupported = scenarioType == ScenarioType.CrosslineCounting;
					AoaScenarioViewModel scenarioVm = new AoaScenarioViewModel(item, isNegativeSelectionSupported);
					Selection selection = selections.FirstOrDefault((Selection s) => s.ScenarioId == item.ScenarioId);
					if (selection != null)
					{
						scenarioVm.IsSelectedPositive = !selection.IsSelectedNegative;
						scenarioVm.IsSelectedNegative = selection.IsSelectedNegative;
					}
					// The handler is attached after the restored selection is applied, so
					// restoring does not raise SelectionChanged.
					scenarioVm.SelectionChanged += ScenarioVm_SelectionChanged;
					ScenarioVMs.Add(scenarioVm);
				}
			}
			catch (AoaApiException ex)
			{
				HasError = true;
				Log.Error("Couldn't load scenarios", ex);
			}
			finally
			{
				IsLoading = false;
			}
		}

		/// <summary>
		/// A missing or non-numeric "Channel" property throws, which aborts construction. A channel
		/// of "0" gives device 1.
		/// </summary>
		private int GetDeviceId(Item cameraItem)
		{
			cameraItem.Properties.TryGetValue("Channel", out var cameraChannel);
			if (int.TryParse(cameraChannel, out var channel))
			{
				return channel + 1;
			}
			throw new InvalidOperationException("Failed to parse device ID for " + cameraItem.Name);
		}

		private void ScenarioVm_SelectionChanged(object sender, EventArgs e)
		{
			// IsSelected is computed from the scenarios, so it is re-announced whenever any of
			// them changes.
			OnPropertyChanged("IsSelected");
			this.SelectionChanged?.Invoke(this, EventArgs.Empty);
		}
	}
}
