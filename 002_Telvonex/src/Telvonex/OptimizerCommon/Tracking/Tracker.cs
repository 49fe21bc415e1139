/*
 * Static front for the application's usage and error tracking. Instance starts as the factory's
 * instance. Init configures TrackerFactory with a tracking id chosen by the user's domain, the
 * settings' enabled flag, the installation id and the system proxy, then re-reads Instance and
 * tags it with the version. The TrackTaskResult overloads inspect a finished task: a faulted task
 * is reported with its first inner exception, and otherwise an optional post action runs, with any
 * exception it throws reported instead of propagated.
 */
using Telvonex.ApplicationTracking;
using System;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Tracking
{
    class Tracker
    {
        /// <summary>
        /// Group 1 captures the run of non-whitespace characters that follows "TELVONEX ".
        /// </summary>
        private static Regex modelRegex = new Regex(@"TELVONEX ([^\s]+)", RegexOptions.Compiled);

        public static ITracker Instance { get; private set; } = TrackerFactory.Instance;

        public static void Init(string prefix)
        {
            // A user domain with the checked prefix selects the internal id, and any other domain
            // selects the general one.
            string trackingId = Environment.UserDomainName.StartsWith("EXAMPLECORP") ? "YOUR_INTERNAL_TRACKING_ID" : "YOUR_TRACKING_ID";
            TrackerFactory.Enabled = Settings.UsageDataCollectionEnabled;
            TrackerFactory.Init(trackingId, prefix, Settings.InstallationId, Assembly.GetExecutingAssembly(), System.Net.WebRequest.GetSystemWebProxy());
            // Instance is re-read after Init, so later calls use the tracker that Init configured.
            Instance = TrackerFactory.Instance;
            Instance.SetProperty("OptimizerVersion", Settings.CurrentVersion?.ToString());
        }

        public static void TrackTaskResult(Task continuationAction, string description = null, Action postAction = null)
        {
            // For example, "upload" becomes ": upload", and null becomes no suffix at all.
            description = description != null ? ": " + description : string.Empty;
            if (continuationAction.IsFaulted)
            {
                // Only the first inner exception of the task's AggregateException is reported.
                Instance.TrackError("Task failed" + description, continuationAction.Exception.InnerException);
            }
            else
            {
                // A cancelled task is not faulted, so the post action still runs for it.
                if (postAction != null)
                {
                    try
                    {
                        postAction();
                    }
                    catch (Exception ex)
                    {
                        Instance.TrackError("Task post action failed" + description, ex);
                        return;
                    }
                }
            }
        }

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
                        // Reading Result on a cancelled task throws, and the catch below then
                        // reports that as a post action failure.
                        postAction(continuationAction.Result);
                    }
                    catch (Exception ex)
                    {
                        Instance.TrackError("Task post action failed" + description, ex);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first whitespace-free token after "TELVONEX " in the camera name, e.g. "TELVONEX
        /// P1375 Front" gives "P1375"; no match gives an empty string. Throws on a null name.
        /// </summary>
        public static string FindModel(string cameraName)
        {
            var modelMatch = modelRegex.Match(cameraName);
            if (modelMatch.Success)
            {
                return modelMatch.Groups[1].Value;
            }
            return string.Empty;
        }

        private static void EnableThrowOnError()
        {
            Instance.ThrowOnError = true;
        }
    }
}
