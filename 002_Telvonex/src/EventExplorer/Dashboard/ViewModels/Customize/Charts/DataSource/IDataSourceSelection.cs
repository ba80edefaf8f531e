using System.Collections.ObjectModel;
using Telvonex.EventExplorer.Dashboard.DataSources;

namespace Telvonex.EventExplorer.Dashboard.ViewModels.Customize.Charts.DataSource
{
    /// <summary>
    /// Provides access to any selected datasource types.
    /// </summary>
    internal interface IDataSourceSelection
    {
        /// <summary>
        /// The current datasource selected by the user.
        /// </summary>
        ObservableCollection<IDataSource> SelectedDataSources { get; }
    }
}
