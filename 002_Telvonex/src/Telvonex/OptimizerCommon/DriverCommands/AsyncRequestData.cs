/*
 * Holds one driver reply and lets an async caller wait for it. SetResponse stores a Response and
 * signals an auto-reset event, and GetResponseAsync blocks a pool thread on that event and the
 * cancellation token. A signalled event yields the reply's message, an empty string for a null
 * reply, or a DriverCommandException for an error status. Otherwise the wait ends in cancellation
 * or a timeout exception.
 */
using Telvonex.OptimizerCommon.Tracking;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Telvonex.OptimizerCommon.DriverCommands
{
    class AsyncRequestData : IDisposable
    {
        private AutoResetEvent responseEvent = new AutoResetEvent(false);

        private Response response;

        public void Dispose()
        {
            responseEvent.Dispose();
        }

        public void SetResponse(Response response)
        {
            // The reply is stored before the event is set so that the released waiter reads it
            // instead of null.
            this.response = response;
            responseEvent.Set();
        }

        /// <summary>
        /// Blocks a thread-pool thread for up to timeout milliseconds (30 s by default) while
        /// waiting for the driver reply. A cancelled token ends the wait early.
        /// </summary>
        public async Task<string> GetResponseAsync(int timeout = 30000, CancellationToken ct = default)
        {
            return await Task.Run(() =>
            {
                // WaitAny returns 0 only when the reply event fired. The token's handle gives 1,
                // and a timeout gives WaitHandle.WaitTimeout.
                if (WaitHandle.WaitAny(new[] { responseEvent, ct.WaitHandle }, timeout) == 0)
                {
                    if (response == null)
                    {
                        Tracker.Instance.TrackError("Response NULL (AsyncRequestData)");
                        return string.Empty;
                    }
                    if (response.IsError)
                    {
                        throw new DriverCommandException(response.Message, response.Status);
                    }
                    return response.Message;
                }
                // Throws OperationCanceledException when the token ended the wait; reaching the
                // next line means the wait timed out.
                ct.ThrowIfCancellationRequested();
                throw new DriverCommandException("Timeout when sending command", ResponseStatus.Timeout);
            });
        }
    }
}
