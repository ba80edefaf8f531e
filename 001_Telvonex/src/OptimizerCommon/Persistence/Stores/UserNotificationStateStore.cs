/*
 * Stores, privately per user, the time at which the next update notification is due. It uses the
 * generic options store with a fixed id and debug logging turned off.
 */
using System;
using System.ComponentModel;

namespace Telvonex.OptimizerCommon.Persistence.Stores
{
    [Serializable]
    internal class UserNotificationState
    {
        /// <summary>
        /// A fresh store's Load returns an instance with this value null.
        /// </summary>
        public DateTime? NextUpdateNotification { get; set; }
    }

    [Localizable(false)]
    internal class UserNotificationStateStore : MilestoneObjectStoreService<UserNotificationState>
    {
        public UserNotificationStateStore() :
            base(new Guid("CF5F29C6-F757-4B08-8C65-FF0A158994F6"), true, "UserNotificationState")
        {
            // Turns off the successful read and write messages that the base class would log.
            DebugLogging = false;
        }
    }
}
