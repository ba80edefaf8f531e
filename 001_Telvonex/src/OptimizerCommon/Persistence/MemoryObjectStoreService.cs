using System;

namespace Telvonex.OptimizerCommon.Persistence
{
    /// <summary>
    /// Keeps T in memory for the process lifetime, for when nothing can be persisted (offline).
    /// Load hands out the saved object itself, not a copy.
    /// </summary>
    internal class MemoryObjectStoreService<T> : IObjectStoreService<T>
    {
        private T dataObject;

        public bool Exists => dataObject != null;

        /// <summary>
        /// When nothing is saved, this returns a new T from its parameterless constructor without
        /// keeping it, like MilestoneObjectStoreService.
        /// </summary>
        public T Load()
        {
            return Exists ? dataObject : (T)Activator.CreateInstance(typeof(T));
        }

        public bool Save(T dataObject)
        {
            this.dataObject = dataObject;
            return true;
        }
    }
}
