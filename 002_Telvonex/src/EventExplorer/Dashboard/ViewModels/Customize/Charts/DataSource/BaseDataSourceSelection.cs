/*
 * Backs the data-source step of chart customization. CustomizeDataSourcesViewModel finds the
 * template's data provider, maps its supported source types and picks a selection class. It uses
 * GenericDataSourceSelection when every type is Camera or MetadataDevice, and AoaScenarioSelection
 * when every type is AoaScenario. A selection keeps an observable list of chosen sources, seeded
 * from the saved chart description. Changes to that list re-raise HasSelection and IsValid and
 * refresh the clear command, and the outer view model forwards IsValid changes.
 * DataSourceCollection builds its result from the list only while the selection is active.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Telvonex.EventExplorer.Dashboard.DataProviders;
using Telvonex.EventExplorer.Dashboard.DataSources;
using Telvonex.EventExplorer.Dashboard.DataSources.Camera;
using Telvonex.EventExplorer.Dashboard.DataSources.Metadata;
using Telvonex.EventExplorer.Dashboard.Templates;
using Telvonex.OptimizerCommon;
using Telvonex.OptimizerCommon.UI.Util;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using VideoOS.Platform;
using Telvonex.OptimizerCommon.Tracking;

namespace Telvonex.EventExplorer.Dashboard.ViewModels.Customize.Charts.DataSource
{
    #region Data source selection classes

    internal abstract class BaseDataSourceSelection : ObservableObject, IDataSourceSelection
    {
        private readonly List<IDataSourceType> dataSourceTypes;

        protected BaseDataSourceSelection(IEnumerable<IDataSourceType> dataSourceTypes, IEnumerable<IDataSource> savedDataSources)
        {
            // Copied to a list so that DataSourceTypes reads a fixed sequence later.
            this.dataSourceTypes = dataSourceTypes.ToList();

            // Saved sources are added before CollectionChanged is subscribed, so seeding raises no
            // change notifications.
            if (savedDataSources != null)
            {
                foreach (IDataSource savedSource in savedDataSources)
                {
                    SelectedDataSources.Add(savedSource);
                }
            }

            // The edit header is used only when every type is Camera. An empty type list also gets
            // it, because All is true on no elements.
            Header = string.Format(dataSourceTypes.All(t => t.Id == DataSourceTypeIds.Camera)
                    ? Properties.Resources.DashboardEditDataSourcesHeader
                    : Properties.Resources.DashboardSelectDataSourcesHeader,
                DataSourceTypesDescription);

            // The clear command is enabled only while something is selected. The CollectionChanged
            // handler refreshes that state.
            ClearDataSourcesCommand = new RelayCommand(ClearDataSources, () => HasSelection);

            SelectedDataSources.CollectionChanged += SelectedDataSources_CollectionChanged;
        }

        public string Header { get; }

        public ObservableCollection<IDataSource> SelectedDataSources { get; } = new ObservableCollection<IDataSource>();

        public RelayCommand ClearDataSourcesCommand { get; protected set; }

        public bool HasSelection => SelectedDataSources.Count > 0;

        public virtual bool IsActive { get; set; }

        /// <summary>
        /// An inactive selection is valid even when empty; an active one needs at least one source.
        /// </summary>
        public bool IsValid => !IsActive || HasSelection;

        public DataSourceCollection DataSourceCollection
        {
            get
            {
                // When the selection is inactive, an empty collection is returned even if sources
                // remain selected. The list itself is left intact, so switching IsActive back on
                // restores it.
                if (!IsActive)
                {
                    return new DataSourceCollection();
                }

                return new DataSourceCollection()
                {
                    DataSources = SelectedDataSources.Select(ds => new DataSourceDescription(ds)).ToList()
                };
            }
        }

        protected IEnumerable<IDataSourceType> DataSourceTypes => dataSourceTypes;

        /// <summary>
        /// A single type yields its own inline name. Zero types or several types yield the generic
        /// multiple-types text.
        /// </summary>
        protected string DataSourceTypesDescription => 
            DataSourceTypes.Count() == 1
                ? DataSourceTypes.First().NameInline
                : Properties.Resources.DashboardMultipleDataSourceTypesDescriptionInline;

        public abstract void Save();

        private void ClearDataSources()
        {
            try
            {
                // Clearing raises CollectionChanged, which disables this same command. Exceptions
                // are logged through the tracker instead of escaping the command.
                SelectedDataSources.Clear();
            }
            catch (Exception e)
            {
                Tracker.Instance.TrackException(e);
            }
        }

        /// <summary>
        /// Runs after every add, remove or clear, so that the bound HasSelection, IsValid and
        /// command state follow the list.
        /// </summary>
        private void SelectedDataSources_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            try
            {
                OnPropertyChanged(nameof(HasSelection));
                OnPropertyChanged(nameof(IsValid));

                ClearDataSourcesCommand.NotifyCanExecuteChanged();
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }
    }

    internal class GenericDataSourceSelection : BaseDataSourceSelection
    {
        private bool isActive;

        public GenericDataSourceSelection(IEnumerable<IDataSourceType> dataSourceTypes, IEnumerable<IDataSource> savedDataSources)
            : base(dataSourceTypes, savedDataSources)
        {
            // Only selections whose types do not include Camera are mandatory. Mandatory
            // selections start active, and others start active only if saved sources exist.
            IsMandatory = !dataSourceTypes.Select(t => t.Id).Contains(DataSourceTypeIds.Camera);
            isActive = IsMandatory || SelectedDataSources.Any();

            AddDataSourcesCommand = new RelayCommand(AddDataSources);
            DeleteDataSourceCommand = new RelayCommand<IDataSource>(DeleteDataSource);
        }

        /// <summary>
        /// Returns a new list on each read. CustomizeDataSourcesViewModel uses it to decide whether
        /// this class can handle a provider's types.
        /// </summary>
        public static List<Guid> SupportedDataSourceTypes =>
            new List<Guid>()
            {
                DataSourceTypeIds.Camera,
                DataSourceTypeIds.MetadataDevice
            };

        public bool IsMandatory { get; }

        public override bool IsActive
        {
            get => isActive;
            set
            {
                // IsValid depends on IsActive, so it is raised here because SetProperty only
                // notifies IsActive. It is raised even when the value did not change.
                SetProperty(ref isActive, value);
                OnPropertyChanged(nameof(IsValid));
            }
        }

        public RelayCommand AddDataSourcesCommand { get; }
        public RelayCommand<IDataSource> DeleteDataSourceCommand { get; }

        /// <summary>
        /// Empty, because this selection keeps its state only in SelectedDataSources.
        /// </summary>
        public override void Save()
        {
        }

        private void AddDataSources()
        {
            try
            {
                // Returns early when the picker yields no item with a non-empty object id.
                if (!QueryDataSourceSelection(out IEnumerable<IDataSource> selectedDataSources))
                {
                    return;
                }

                // Skips sources already present by Equals, so picking the same device again does
                // not add a duplicate.
                foreach (IDataSource dataSource in selectedDataSources.Where(ds => !SelectedDataSources.Any(sds => sds.Equals(ds))))
                {
                    SelectedDataSources.Add(dataSource);
                }
            }
            catch (Exception e)
            {
                Tracker.Instance.TrackException(e);
            }
        }

        private void DeleteDataSource(IDataSource source)
        {
            try
            {
                // Contains and Remove both use the collection's default equality for IDataSource.
                if (SelectedDataSources.Contains(source))
                {
                    SelectedDataSources.Remove(source);
                }
            }
            catch (Exception e)
            {
                Tracker.Instance.TrackException(e);
            }
        }

        private bool QueryDataSourceSelection(out IEnumerable<IDataSource> selectedDataSources)
        {
            // The picker window and its header show the same select-sources title as the base
            // header's select variant.
            string title = string.Format(Properties.Resources.DashboardSelectDataSourcesHeader, DataSourceTypesDescription);

            var itemPickerHelper = new ItemPickerHelper
            {
                FilterKinds = DataSourceTypes.Select(t => GetItemKindFromDataSourceType(t)).ToList(),
                AutoAcceptOnSingleSelection = false,
                Title = title,
                Header = title
            };

            // Items with an empty ObjectId are dropped, the rest are wrapped as data sources, and
            // duplicates are removed by the sources' equality.
            selectedDataSources = itemPickerHelper
                .GetItems()
                .Where(i => i.FQID.ObjectId != Guid.Empty)
                .Select(i => CreateDataSource(i))
                .Distinct();

            return selectedDataSources.Any();
        }

        /// <summary>
        /// Only Camera and MetadataDevice map to an item kind, the same two ids listed in
        /// SupportedDataSourceTypes. Any other type throws NotSupportedException.
        /// </summary>
        private Guid GetItemKindFromDataSourceType(IDataSourceType dataSourceType)
        {
            if (dataSourceType.Id == DataSourceTypeIds.Camera)
            {
                return Kind.Camera;
            }
            else if (dataSourceType.Id == DataSourceTypeIds.MetadataDevice)
            {
                return Kind.Metadata;
            }
            else
            {
                throw new NotSupportedException($"Data source type '{dataSourceType.NameTitle}' is not supported");
            }
        }

        /// <summary>
        /// Inverse of GetItemKindFromDataSourceType: maps a picked item's kind back to a camera or
        /// metadata-device source. Any other kind throws.
        /// </summary>
        private IDataSource CreateDataSource(Item item)
        {
            if (item.FQID.Kind == Kind.Camera)
            {
                return new CameraDataSource(item);
            }
            else if (item.FQID.Kind == Kind.Metadata)
            {
                return new MetadataDeviceSource(item);
            }
            else
            {
                throw new NotSupportedException($"Item kind '{item.FQID.Kind}' is not supported");
            }
        }
    }

    #endregion

    /// <summary>
    /// Contains a helper class that keeps track of selection states
    /// </summary>
    internal class Selection
    {
        public Selection(int scenarioId, bool isSelectedNegative)
        {
            ScenarioId = scenarioId;
            IsSelectedNegative = isSelectedNegative;
        }

        public int ScenarioId { get; }
        public bool IsSelectedNegative { get; }
    }

    internal class CustomizeDataSourcesViewModel : ObservableObject
    {
        #region Initialization

        public CustomizeDataSourcesViewModel(ChartTemplateViewModel templateVM, ChartDescription chartDescription)
        {
            Guid dataProviderId = templateVM.Template.DataProviderId;
            List<IDataSourceType> dataSourceTypes = GetSupportedDataSourceTypes(dataProviderId);
            // A chart description with no collection or no source list yields an empty sequence
            // rather than null.
            IEnumerable<IDataSource> dataSources = chartDescription.DataSourceCollection?.DataSources?.Select(s => s.DataSource) ?? new List<IDataSource>();

            // Checked in order, so a type list that is empty, or that passes both tests, always
            // gets the generic selection.
            if (dataSourceTypes.All(t => GenericDataSourceSelection.SupportedDataSourceTypes.Contains(t.Id)))
            {
                DataSourceSelection = new GenericDataSourceSelection(dataSourceTypes, dataSources);
            }
            else if (dataSourceTypes.All(t => t.Id == DataSourceTypeIds.AoaScenario))
            {
                DataSourceSelection = new AoaScenarioSelection(dataProviderId, dataSources);
            }
            else
            {
                // Reached by lists that mix the generic kinds with AoaScenario, or that contain
                // any other type.
                throw new ArgumentException("No suitable data source selection class found");
            }

            // Subscribed after the selection is built, so only later property changes are
            // forwarded.
            DataSourceSelection.PropertyChanged += DataSourceSelection_PropertyChanged;
        }

        #endregion

        #region Data source selection

        private List<IDataSourceType> GetSupportedDataSourceTypes(Guid dataProviderId)
        {
            // Searches every provider of every source for the template's provider id. The first
            // match wins, and no match throws.
            IDataProvider dataProvider = DataProviderFactory.Instance.Sources.SelectMany(dps => dps.DataProviders).FirstOrDefault(dp => dp.Id == dataProviderId);
            if (dataProvider == null)
            {
                throw new InvalidOperationException($"Missing data provider. ID: {dataProviderId}");
            }

            return dataProvider.SupportedDataSourceTypes.Select(t => new DataSourceTypeFactory().GetType(t)).ToList();
        }

        #endregion

        public DataSourceCollection DataSourceCollection => DataSourceSelection.DataSourceCollection;
        public bool IsValid => DataSourceSelection.IsValid;
        public BaseDataSourceSelection DataSourceSelection { get; }

        public void Save()
        {
            DataSourceSelection.Save();
        }

        private void DataSourceSelection_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                // nameof(IsValid) names this class's property. It has the same name as the
                // selection's property, so the comparison matches the selection's IsValid
                // notifications.
                if (e.PropertyName == nameof(IsValid))
                {
                    OnPropertyChanged(nameof(IsValid));
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }
    }
}
