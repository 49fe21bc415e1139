using System;

namespace Telvonex.OptimizerCommon.UI.Chromium
{
    /// <summary>
    /// Carries the session ID of a browser session, fixed at construction.
    /// </summary>
    internal class SessionIdArgs : EventArgs
    {
        public SessionIdArgs(string sessionId)
        {
            SessionId = sessionId;
        }

        /// <summary>
        /// Session ID.
        /// </summary>
        public string SessionId { get; private set; }
    }
}
