/*
 * Provides a lazily created, process-wide store for the scenario description collection. The first
 * read of Instance picks the backing store: an in-memory one when the Smart Client is offline,
 * otherwise this persistent store subclass.
 */
using System;
using Telvonex.OptimizerCommon.Persistence;
using Telvonex.LoggerRegistryConfig;
using VideoOS.Platform;

namespace Telvonex.EventExplorer.Dashboard.DataSources.Aoa
{
    internal class AoaScenarioDataSourceStore : MilestoneItemStoreService<AoaScenarioDescriptionCollection>
    {
        private static IObjectStoreService<AoaScenarioDescriptionCollection> instance;

        public static IObjectStoreService<AoaScenarioDescriptionCollection> Instance {
            get {
                // The choice is made on first access only, so a later change of offline mode keeps
                // whichever store was created first.
                if (instance == null) {
                    if (EnvironmentManager.Instance.SmartClientInOfflineMode) {
                        Log.Warn("Dashboard store in non-persistent mode");
                        instance = new MemoryObjectStoreService<AoaScenarioDescriptionCollection>();
                    } else {
                        instance = new AoaScenarioDataSourceStore();
                    }                    
                }
                return instance;
            }
        }

        /// <summary>
        /// Passes a constant Guid to the base store, so every run addresses the same stored
        /// collection.
        /// </summary>
        private AoaScenarioDataSourceStore() : base(new Guid("24500B67-9021-4930-85B6-153D86C52D6D"), true) {
        }
    }
}
