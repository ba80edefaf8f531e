using System;

namespace Telvonex.OptimizerCommon.Persistence
{
    /// <summary>
    /// A load or save of a MilestoneItemStoreService failed; the cause is the inner exception.
    /// </summary>
    internal class MilestoneItemStoreServiceException : Exception
    {
        public MilestoneItemStoreServiceException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
