namespace Telvonex.EventExplorer.Dashboard.DataProviders
{
    /// <summary>
    /// A data provider that is attached to a <see cref="IDataProviderControl"/> where the <code>T</code> specifies the
    /// class name of the control. Attaching a data provider is often necessary to get information from a user through a
    /// user control.
    /// </summary>
    internal interface IAttachedDataProvider<T> : IDataProvider
    {
        /// <summary>
        /// The user control to extract criteria from.
        /// </summary>
        T DataProviderControl { set; get; }
    }
}
