/*
 * A provider with no data: its table has only the three built-in columns and it declares no
 * capabilities. Progress is always 1, and FetchAsync raises Complete at once, on the calling
 * thread.
 */
using Telvonex.EventExplorer.Dashboard.DataSources;
using Telvonex.EventExplorer.Properties;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Telvonex.EventExplorer.Dashboard.DataProviders
{
    internal class EmptyDataProvider : BaseDataProvider, IDataProviderControl
    {
        public EmptyDataProvider()
            : base(new System.Guid("2041B3F2-C23E-40DD-8478-B0DF5514D052"), Resources.DataProviderEmptyName, new List<Data.ColumnDefinition>())
        {

        }

        /// <summary>
        /// DataSourceTypeIds.Unknown is the only supported source type.
        /// </summary>
        public override IList<System.Guid> SupportedDataSourceTypes => new[] { DataSourceTypeIds.Unknown }.ToList();
        public override DataProviderCapabilities Capabilities => DataProviderCapabilities.None;

        public double Progress => 1;

        public Task FetchAsync(IDataScope dataScope, DataProviderOptions options, CancellationToken ct)
        {
            NotifyComplete();
            return Task.CompletedTask;
        }
    }
}
