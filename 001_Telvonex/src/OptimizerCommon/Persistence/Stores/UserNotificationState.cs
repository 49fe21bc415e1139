/*
 * Per-user persisted state: when the next update reminder is due, or null.
 */
using System;

namespace Telvonex.OptimizerCommon.Persistence.Stores
{
    [Serializable]
    class UserNotificationState
    {
        public DateTime? NextUpdateNotification { get; set; }
    }
}
