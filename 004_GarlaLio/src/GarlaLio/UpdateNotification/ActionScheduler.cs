/*
 * Runs an action once at a due time, keyed by id. The dictionary holds the current due time for
 * each id. A pending wait gives up as soon as its id is cancelled or rescheduled to a different
 * time, and scheduling the same id for the same time again is ignored.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Telvonex.ApplicationTracking;
using GarlaLio;


namespace GarlaLio.UpdateNotification
{
    internal class ActionScheduler
    {
        /// <summary>
        /// Waits in chunks of at most 5 s, so a cancellation is noticed within about 5 s.
        /// </summary>
        private readonly TimeSpan maxTaskDelay = TimeSpan.FromMilliseconds(5000);
        private readonly ConcurrentDictionary<string, DateTime> activeSchedules = new ConcurrentDictionary<string, DateTime>();

        public void Schedule(string id, Action action, DateTime dueTime)
        {
            if (activeSchedules.ContainsKey(id) && activeSchedules[id] == dueTime)
            {
                return;
            }

            activeSchedules[id] = dueTime;
            DelayActionAsync(id, action, dueTime).Track(Tracker.Instance, "Perform Scheduled Action");
        }

        public void CancelSchedule(string id)
        {
            activeSchedules.TryRemove(id, out DateTime dueTime);
        }

        private async Task DelayActionAsync(string id, Action action, DateTime dueTime)
        {
            var delay = dueTime - DateTime.Now;
            // The remaining time is reduced by each chunk instead of being read again from the
            // clock. For example, a due time 12 s ahead waits 5, 5 and 2 s. A due time already
            // past runs the action immediately.
            while (delay.TotalMilliseconds > 0)
            {
                TimeSpan sleepTime = new TimeSpan(Math.Min(delay.Ticks, maxTaskDelay.Ticks));
                await Task.Delay(sleepTime);

                delay -= sleepTime;
                if (!activeSchedules.TryGetValue(id, out DateTime time) || time != dueTime)
                {
                    return;
                }
            }

            action();

            // Removes the entry only if it was not rescheduled while the action ran.
            if (activeSchedules.TryGetValue(id, out DateTime current) && current == dueTime)
            {
                activeSchedules.TryRemove(id, out DateTime time);
            }
        }
    }
}
