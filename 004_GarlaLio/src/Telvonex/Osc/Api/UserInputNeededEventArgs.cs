/*
 * Carries one user input request; the handler answers by completing TaskCompletionSource, whose
 * result the requesting code awaits.
 */
using System;
using System.Threading.Tasks;

namespace Telvonex.Osc.Api
{
    public class UserInputNeededEventArgs : EventArgs
    {
        public TaskCompletionSource<object> TaskCompletionSource { get; } = new TaskCompletionSource<object>();

        public UserInputNeededEventArgs(UserInputInfo userInputInfo)
        {
            UserInputInfo = userInputInfo;
        }

        public UserInputInfo UserInputInfo { get; }

    }
}
