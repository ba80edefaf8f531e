/*
 * Manages the AOA scenario data source selection for a crossline counting or occupancy chart, with
 * one AoaScenarioCameraViewModel per chosen camera. The scenario type is fixed by the data
 * provider id. Saved data sources are resolved through the stored scenario descriptions to rebuild
 * the cameras and their selections. Adding, removing or clearing cameras, and any scenario
 * selection change, rebuilds SelectedDataSources from every camera's selected scenarios. Save
 * writes a description for each selected scenario back to the store.
 */
using Telvonex.ApplicationTracking;
using Telvonex.EventExplorer.Dashboard.DataProviders.Metadata.Aoa;
using Telvonex.EventExplorer.Dashboard.DataSources;
using Telvonex.EventExplorer.Dashboard.DataSources.Aoa;
using Telvonex.EventExplorer.Dashboard.DataSources.Camera;
using Telvonex.EventExplorer.Properties;
using Telvonex.OptimizerCommon.UI.Util;
using CommunityToolkit.Mvvm.Input;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using VideoOS.Platform;
using Telvonex.OptimizerCommon.Tracking;

namespace Telvonex.EventExplorer.Dashboard.ViewModels.Customize.Charts.DataSource
{
	internal class AoaScenarioSelection : BaseDataSourceSelection
	{
		private readonly ScenarioType scenarioType;

		public ObservableCollection<AoaScenarioCameraViewModel> AoaCameraVMs { get; } = new ObservableCollection<AoaScenarioCameraViewModel>();

		public string Instructions { get; }

		public override bool IsActive => true;

		public ICommand AddCamerasCommand { get; }

		public ICommand RemoveCameraCommand { get; }

		public ICommand ClearCamerasCommand { get; }

		public AoaScenarioSelection(Guid dataProviderId, IEnumerable<IDataSource> savedDataSources)
			: base(new List<IDataSourceType> { new AoaScenarioDataSourceType() }, savedDataSources)
		{
			// Any other provider id throws here, so this selection only supports the two AOA count
			// providers.
			scenarioType = GetScenarioTypeFromDataProviderId(dataProviderId);
			Instructions = ((scenarioType == ScenarioType.CrosslineCounting) ? Telvonex.EventExplorer.Properties.Resources.AoaCrosslineScenarioSelectionInfo : ((scenarioType == ScenarioType.Occupancy) ? Telvonex.EventExplorer.Properties.Resources.AoaOccupancyScenarioSelectionInfo : string.Empty));
			AddCameraVMs(savedDataSources);
			AddCamerasCommand = new RelayCommand(AddCameras);
			RemoveCameraCommand = new RelayCommand<AoaScenarioCameraViewModel>(RemoveCamera);
			ClearCamerasCommand = new RelayCommand(ClearCameras);
			// Subscribed after the saved cameras are added, so that initial population does not
			// rebuild SelectedDataSources.
			AoaCameraVMs.CollectionChanged += delegate
			{
				UpdateDataSourceList();
			};
		}

		/// <summary>
		/// Descriptions already in the store are kept. Each selected scenario is added or updated,
		/// so a later load can resolve the saved data source back to its camera, scenario and
		/// negative flag.
		/// </summary>
		public override void Save()
		{
			AoaScenarioDescriptionCollection descriptionCollection = AoaScenarioDataSourceStore.Instance.Load();
			foreach (AoaScenarioCameraViewModel cameraVm in AoaCameraVMs)
			{
				foreach (AoaScenarioViewModel vm in cameraVm.ScenarioVMs.Where((AoaScenarioViewModel s) => s.IsSelected))
				{
					AoaScenario scenario = vm.Scenario;
					AoaScenarioDescription description = new AoaScenarioDescription(scenario.Name, cameraVm.CameraName, cameraVm.CameraId, scenario.DeviceId, scenario.ScenarioId, scenario.ScenarioType, vm.IsSelectedNegative);
					descriptionCollection.AddOrUpdateDescription(description);
				}
			}
			AoaScenarioDataSourceStore.Instance.Save(descriptionCollection);
		}

		private ScenarioType GetScenarioTypeFromDataProviderId(Guid dataProviderId)
		{
			// Compared against the Id of a newly constructed provider instance.
			if (dataProviderId == new AoaCrosslineCountProvider().Id)
			{
				return ScenarioType.CrosslineCounting;
			}
			if (dataProviderId == new AoaOccupancyCountProvider().Id)
			{
				return ScenarioType.Occupancy;
			}
			throw new NotImplementedException(string.Format("No matching AOA scenario type for data provider ({0})", dataProviderId));
		}

		/// <summary>
		/// Saved sources without a stored description are skipped. The rest are grouped by camera
		/// id. For example, two scenarios on camera A and one on camera B give two camera view
		/// models, with A receiving two selections. A camera missing from CameraDataCache is
		/// dropped along with its selections.
		/// </summary>
		private void AddCameraVMs(IEnumerable<IDataSource> savedDataSources)
		{
			AoaScenarioDescriptionCollection descriptionCollection = AoaScenarioDataSourceStore.Instance.Load();
			List<AoaScenarioDescription> cameraDescriptions = new List<AoaScenarioDescription>();
			foreach (IDataSource savedCamera in savedDataSources)
			{
				if (descriptionCollection.TryGetDescription(savedCamera, out var description))
				{
					cameraDescriptions.Add(description);
				}
			}
			IEnumerable<IGrouping<string, AoaScenarioDescription>> cameraIDs = from d in cameraDescriptions
				group d by d.CameraId;
			foreach (IGrouping<string, AoaScenarioDescription> cameraGroup in cameraIDs)
			{
				// The camera name is taken from the first description in the group.
				IDataSource cameraDataSource = new Telvonex.EventExplorer.Dashboard.DataSources.DataSource(DataSourceTypeIds.Camera, cameraGroup.Key, cameraGroup.First().CameraName);
				Item cameraItem = CameraDataCache.Instance.GetCamera(cameraDataSource);
				if (cameraItem != null)
				{
					// Passed to the camera view model, which applies them once its asynchronous
					// scenario load finds matching scenario ids.
					IEnumerable<Selection> selections = cameraGroup.Select((AoaScenarioDescription s) => new Selection(s.ScenarioId, s.IsNegative));
					AoaScenarioCameraViewModel cameraVm = new AoaScenarioCameraViewModel(cameraItem, scenarioType, selections);
					cameraVm.SelectionChanged += delegate
					{
						UpdateDataSourceList();
					};
					AoaCameraVMs.Add(cameraVm);
				}
			}
		}

		private void AddCameras()
		{
			try
			{
				if (!QueryCameraSelection(out var cameraItems))
				{
					return;
				}
				foreach (Item cameraItem in cameraItems)
				{
					IDataSource dataSource = new CameraDataSource(cameraItem);
					// A camera already in the list is not added again, which keeps its existing
					// scenario selections.
					if (!AoaCameraVMs.Any((AoaScenarioCameraViewModel cameraVm) => cameraVm.CameraId == dataSource.Id))
					{
						// The constructor throws if the camera has no parseable channel. The catch
						// below then stops the loop, and cameras added before it stay in the list.
						AoaScenarioCameraViewModel cameraVm2 = new AoaScenarioCameraViewModel(cameraItem, scenarioType);
						cameraVm2.SelectionChanged += delegate
						{
							UpdateDataSourceList();
						};
						AoaCameraVMs.Add(cameraVm2);
					}
				}
			}
			catch (Exception ex)
			{
				Tracker.Instance.TrackException(ex);
			}
		}

		private bool QueryCameraSelection(out IEnumerable<Item> cameraItems)
		{
			ItemPickerHelper itemPickerHelper = new ItemPickerHelper
			{
				FilterKinds = new List<Guid> { Kind.Camera },
				AutoAcceptOnSingleSelection = false,
				Title = Telvonex.EventExplorer.Properties.Resources.DashboardSelectCameras,
				Header = Telvonex.EventExplorer.Properties.Resources.DashboardSelectCameras
			};
			// Items with an empty ObjectId are dropped and duplicates removed. If nothing remains,
			// AddCameras returns without change.
			cameraItems = itemPickerHelper.GetItems().Where((Item i) => i.FQID.ObjectId != Guid.Empty).Distinct();
			return cameraItems.Any();
		}

		/// <summary>
		/// Rebuilt from scratch each time, so SelectedDataSources always mirrors the currently
		/// selected scenarios across all cameras.
		/// </summary>
		private void UpdateDataSourceList()
		{
			try
			{
				SelectedDataSources.Clear();
				foreach (IDataSource ds in from dvm in AoaCameraVMs
					from ds in dvm.DataSources
					select ds)
				{
					SelectedDataSources.Add(ds);
				}
			}
			catch (Exception ex)
			{
				Tracker.Instance.TrackException(ex);
			}
		}

		/// <summary>
		/// Removing or clearing raises CollectionChanged, which rebuilds SelectedDataSources.
		/// </summary>
		private void RemoveCamera(AoaScenarioCameraViewModel camera)
		{
			try
			{
				if (AoaCameraVMs.Contains(camera))
				{
					AoaCameraVMs.Remove(camera);
				}
			}
			catch (Exception ex)
			{
				Tracker.Instance.TrackException(ex);
			}
		}

		private void ClearCameras()
		{
			try
			{
				AoaCameraVMs.Clear();
			}
			catch (Exception ex)
			{
				Tracker.Instance.TrackException(ex);
			}
		}
	}
}
