/*
 * Finds every concrete IDataProviderSource type in the executing assembly whose namespace starts
 * with the interface's namespace, creates one of each, and exposes them as Sources from a single
 * instance that is built lazily.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Telvonex.OptimizerCommon.Util;

namespace Telvonex.EventExplorer.Dashboard.DataProviders
{
    internal class DataProviderFactory : IDataProviderFactory
    {
        private static DataProviderFactory instance;

        private DataProviderFactory()
        {
            // Each matching type needs a parameterless constructor; StartsWith also accepts
            // sub-namespaces.
            Sources = Assembly.GetExecutingAssembly().LoadableTypes()
                .Where(a => a.Namespace != null && a.Namespace.StartsWith(typeof(IDataProviderSource).Namespace)
                    && typeof(IDataProviderSource).IsAssignableFrom(a) && !a.IsInterface && !a.IsAbstract)
                .Select(a => (IDataProviderSource)Activator.CreateInstance(a))
                .ToList();
        }

        public static IDataProviderFactory Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new DataProviderFactory();
                }
                return instance;
            }
        }

        public IList<IDataProviderSource> Sources { get; }
    }
}
