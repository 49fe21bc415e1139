using Telvonex.ApplicationTracking;
using System;
using System.ComponentModel;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Shell;
using System.Windows;
using System.Linq;

namespace Telvonex.OptimizerCommon.Tracking
{
    [Localizable(false)]
    class Tracker
    {
        public static ITracker Instance { get; private set; } = TrackerFactory.Instance;

        /// <summary>
        /// Call before relying on Instance: until then Instance holds whatever
        /// TrackerFactory.Instance was at type load.
        /// </summary>
        public static void Init(string prefix, bool throwOnError = true)
        {
            var analyticsKey = Environment.UserDomainName.StartsWith("TELVONEX") || Environment.UserDomainName == "VELVOVAN"
            ? "<INTERNAL_ANALYTICS_KEY>" // Internal testing beta key
            : "<ANALYTICS_KEY>"; //using App service key

            // Enabled must be set before Init so the factory builds the tracker in the correct
            // state.
            TrackerFactory.Enabled = Settings.UsageDataCollectionEnabled;
            TrackerFactory.Init(analyticsKey, prefix, Settings.InstallationId, System.Reflection.Assembly.GetExecutingAssembly(), WebRequest.GetSystemWebProxy());
            Instance = TrackerFactory.Instance;
            Instance.SetProperty("ReleaseType", Settings.ReleaseType);
            // A missing CurrentVersion is sent as null rather than throwing.
            Instance.SetProperty("OptimizerVersion", Settings.CurrentVersion != null ? Settings.CurrentVersion.ToString() : null);
        }

        /// <summary>
        /// To be called as a continuation on a task, to log any unhandled exceptions in the task.
        /// </summary>
        /// <param name="continuationAction">The task to log from.</param>
        public static void TrackTaskResult(Task continuationAction, string description = null, Action postAction = null)
        {
            // Builds a suffix such as ": Load presets"; with no description the message is just
            // "Task failed".
            description = description != null ? ": " + description : string.Empty;
            if (continuationAction.IsFaulted)
            {
                // InnerException is logged because a faulted task wraps its error in an
                // AggregateException. Only the first inner error is reported.
                Instance.TrackError("Task failed" + description, continuationAction.Exception.InnerException);
            }
            else
            {
                // A cancelled task is not faulted, so postAction still runs for it.
                if (postAction != null)
                {
                    try
                    {
                        postAction();
                    }
                    catch(Exception e)
                    {
                        Instance.TrackError("Task post action failed" + description, e);
                    }
                }
            }            
        }

        /// <summary>
        /// To be called as a continuation on a task, to log any unhandled exceptions in the task.
        /// </summary>
        /// <typeparam name="T">Task result type</typeparam>
        /// <param name="continuationAction">The task to log from.</param>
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
                        // Result is read only after the IsFaulted check, but a cancelled task
                        // throws here; that throw is caught and logged below.
                        postAction(continuationAction.Result);
                    }
                    catch (Exception e)
                    {
                        Instance.TrackError("Task post action failed" + description, e);
                    }
                }
            }            
        }

        /// <summary>
        /// Takes the first run of non-whitespace after "TELVONEX ". For example, "TELVONEX Q6135-LE Front"
        /// gives "Q6135-LE". The match is case-sensitive.
        /// </summary>
        static Regex modelRegex = new Regex("TELVONEX ([^\\s]+)", RegexOptions.Compiled);
        public static string FindModel(string cameraName)
        {
            // A null cameraName throws here.
            var m = modelRegex.Match(cameraName);
            if (m.Success)
                return m.Groups[1].Value;
            return string.Empty;
        }

        static void EnableThrowOnError() => Instance.ThrowOnError = true;
    }
}
