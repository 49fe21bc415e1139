/*
 * Holds a per-user nullable time for the next update notification, persisted through the generic
 * options store under a fixed key with userPrivate set.
 */
using System;
using System.Runtime.Serialization;

namespace Telvonex.OptimizerCommon.Persistence.Stores
{
    [Serializable]
    [DataContract(IsReference = true)]
    internal class UserNotificationState
    {
        [DataMember]
        public DateTime? NextUpdateNotification { get; set; } = null;
    }

    internal class UserNotificationStateStore : MilestoneObjectStoreService<UserNotificationState>
    {
        public UserNotificationStateStore() : base(new Guid("CF5F29C6-F757-4B08-8C65-FF0A158994F6"), true)
        {
        }
    }
}
