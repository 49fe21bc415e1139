using Telvonex.ApplicationTracking;
using System;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Tracking
{
    /// <summary>
    /// Thin static wrapper around the tracking library that feeds it the installation id and
    /// version from the registry settings.
    /// </summary>
    internal class Tracker
    {
        /// <summary>
        /// Application Tracking library instance.
        /// </summary>
        public static ITracker Instance { get; private set; } = TrackerFactory.Instance;
        private static Regex modelRegex = new Regex(@"TELVONEX ([^\s]+)", RegexOptions.Compiled);

        /// <summary>
        /// Initialize Application Tracking.
        /// </summary>
        /// <param name="prefix"> Each application must have a prefix,
        /// ex. OC, MP, OpUS etc. Each prefix is associated with a Google analytics Account, which Tracking tries to manage. </param>
        public static void Init(string prefix)
        {
            // Telvonex has their own instance and our AD domain is a good identifier.
            var tid = Environment.UserDomainName.StartsWith("TELVONEX")
                ? "<dev-tracking-id>"
                : "<prod-tracking-id>";

            // apply usage data collection setting.
            TrackerFactory.Enabled = Settings.UsageDataCollectionEnabled;

            // The enabled state is applied before Init, so the usage-data opt-in is honoured from
            // the first tracked call.
            TrackerFactory.Init(tid, prefix, Settings.InstallationId, Assembly.GetExecutingAssembly(), WebRequest.GetSystemWebProxy());

            // Set properties for future tracking
            Instance = TrackerFactory.Instance;

            // Optimizer Version
            Instance.SetProperty("OptimizerVersion", Settings.CurrentVersion?.ToString());
        }

        /// <summary>
        /// To be used when any task is finished.
        /// </summary>
        public static void TrackTaskResult(Task continuationAction, string description = null, Action postAction = null)
        {
            // Turns a description such as "save" into the suffix ": save", or an empty string when
            // none is given.
            description = description != null ? ": " + description : string.Empty;
            if (continuationAction.IsFaulted)
            {
                // Only the first inner exception is reported; a cancelled task is neither faulted
                // nor skipped, so its post action still runs.
                Instance.TrackError("Task failed" + description, continuationAction.Exception.InnerException);
            }
            else
            {
                if (postAction != null)
                {
                    try
                    {
                        postAction.Invoke();
                    }
                    catch (Exception exception)
                    {
                        Instance.TrackError("Task post action failed" + description, exception);
                    }
                }
            }
        }

        /// <summary>
        /// To be used when a task with a return value is finished.
        /// </summary>
        public static void TrackTaskResult<T>(Task<T> continuationAction, string description = null, Action<T> postAction = null)
        {
            description = description != null ? ": " + description : string.Empty;
            if (continuationAction.IsFaulted)
            {
                Instance.TrackError("Task failed" + description, continuationAction.Exception.InnerException);
            }
            else
            {
                if (postAction != null)
                {
                    try
                    {
                        // Reading Result on a cancelled task throws, and that exception is
                        // reported as a post-action failure.
                        postAction.Invoke(continuationAction.Result);
                    }
                    catch (Exception exception)
                    {
                        Instance.TrackError("Task post action failed" + description, exception);
                    }
                }
            }
        }

        public static string FindModel(string cameraName)
        {
            // Takes the first run of non-space characters after "TELVONEX ", e.g. "TELVONEX X1
            // Lobby" gives "X1"; with no match it returns an empty string.
            var match = modelRegex.Match(cameraName);
            return match.Success ? match.Groups[1].Value : string.Empty;
        }

        // Force throws, only used to test.
        private static void EnableThrowOnError()
        {
            Instance.ThrowOnError = true;
        }
    }
}
