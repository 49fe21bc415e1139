/*
 * A public serializable exception with no members of its own; its three constructors forward an
 * optional message and inner exception to Exception.
 */
using System;

namespace Telvonex.OptimizerCommon.Administration
{
    [Serializable]
    public class InterconnectedException : Exception
    {
        public InterconnectedException()
        {
        }

        public InterconnectedException(string message) : base(message)
        {
        }

        public InterconnectedException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
