/*
 * Pairs one data provider control with the providers attached to it. The constructor builds the
 * control from T's parameterless constructor, checks that it is also an IDataProvider, and points
 * every attached provider at that same instance. DataProviders then lists the control first,
 * followed by the attached providers.
 */
using Telvonex.EventExplorer.Dashboard.Data;
using System;
using System.Collections.Generic;

namespace Telvonex.EventExplorer.Dashboard.DataProviders
{
    internal abstract class BaseDataProviderSource<T> : IDataProviderSource where T : IDataProviderControl
    {
        private List<IAttachedDataProvider<T>> attachedDataProviders;

        public BaseDataProviderSource(string name, List<IAttachedDataProvider<T>> attachedDataProviders = null)
        {
            // Activator throws if T has no public parameterless constructor; this runs before the
            // name is checked.
            T instance = (T)Activator.CreateInstance(typeof(T));

            if (!(instance is IDataProvider))
            {
                throw new InvalidOperationException($"{typeof(T)} must implement IDataProvider");
            }

            Name = name ?? throw new ArgumentNullException(nameof(name));
            DataProviderControl = instance;

            this.attachedDataProviders = attachedDataProviders ?? new List<IAttachedDataProvider<T>>();

            this.attachedDataProviders.ForEach(a => a.DataProviderControl = instance);
        }

        public string Name { get; }

        public IDataProviderControl DataProviderControl { get; }

        public IList<IDataProvider> DataProviders
        {
            get
            {
                // A new list on each read, so callers cannot change the attached providers through
                // it.
                List<IDataProvider> providers = new List<IDataProvider>() { (IDataProvider)DataProviderControl };
                providers.AddRange(attachedDataProviders);
                return providers;
            }
        }
    }
}
