/*
 * Stores UserNotificationState per user (userPrivate true) under one fixed options-configuration
 * id.
 */
using System;

namespace Telvonex.OptimizerCommon.Persistence.Stores
{
    class UserNotificationStateStore : MilestoneObjectStoreService<UserNotificationState>
    {
        public UserNotificationStateStore() : base(new Guid("CF5F29C6-F757-4B08-8C65-FF0A158994F6"), true)
        {
        }
    }
}
