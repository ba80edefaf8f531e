using System;
using System.ComponentModel;

namespace Telvonex.OptimizerCommon.Persistence
{
    /// <summary>
    /// Stores T as DataContract XML in the options configuration under the given Guid, for all
    /// users of the site when shared is set. A failing load or save throws
    /// MilestoneItemStoreServiceException.
    /// </summary>
    [Localizable(false)]
    internal class MilestoneItemStoreService<T> : MilestoneObjectStoreService<T>
    {
        public MilestoneItemStoreService(Guid id, bool shared) : base(id, userPrivate: !shared, name: typeof(T).Name)
        {
        }

        public override T Load()
        {
            try
            {
                return base.Load();
            }
            catch (Exception ex)
            {
                throw new MilestoneItemStoreServiceException($"Could not load {typeof(T).Name}", ex);
            }
        }

        public override bool Save(T dataObject)
        {
            try
            {
                return base.Save(dataObject);
            }
            catch (Exception ex)
            {
                throw new MilestoneItemStoreServiceException($"Could not save {typeof(T).Name}", ex);
            }
        }
    }
}
