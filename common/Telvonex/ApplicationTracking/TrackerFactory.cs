using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using Telvonex.LoggerRegistryConfig;

namespace Telvonex.ApplicationTracking
{
    /// <summary>
    /// Hands out the product's tracker. The tracking service is not reachable from the product, so
    /// the tracker records each event, error and exception as a line in the product's log.
    /// </summary>
    [Localizable(false)]
    public static class TrackerFactory
    {
        private static readonly EventTracker instance = new EventTracker(new Dictionary<string, string>());

        /// <summary>
        /// The same tracker before and after <see cref="Init"/>; usable at any time.
        /// </summary>
        public static ITracker Instance => instance;

        /// <summary>
        /// Switches recording on or off for every tracker; read at each record. Off by default.
        /// </summary>
        public static bool Enabled { get; set; }

        internal static string Prefix { get; private set; } = string.Empty;

        /// <param name="trackingId">The tracking account the events belong to.</param>
        /// <param name="prefix">The application's prefix put before each event name.</param>
        /// <param name="installationId">The id of this installation, recorded with each event.</param>
        /// <param name="assembly">The application, whose name and version are recorded with each event.</param>
        /// <param name="proxy">The proxy for the tracking service; not used, as records go to the log.</param>
        public static void Init(string trackingId, string prefix, string installationId, Assembly assembly, IWebProxy proxy)
        {
            Prefix = prefix ?? string.Empty;
            AssemblyName name = assembly?.GetName();
            instance.SetProperty("InstallationId", installationId);
            instance.SetProperty("Application", name?.Name);
            instance.SetProperty("ApplicationVersion", name?.Version?.ToString());
            if (Enabled)
                Log.Debug($"Tracking started for {Prefix} ({trackingId})");
        }
    }

    /// <summary>
    /// The tracker that writes its records through <see cref="Log"/>.
    /// </summary>
    [Localizable(false)]
    internal sealed class EventTracker : ITracker
    {
        private readonly Dictionary<string, string> properties;

        public EventTracker(Dictionary<string, string> properties)
        {
            this.properties = properties;
        }

        public bool ThrowOnError { get; set; }

        #region Events

        public void TrackEvent(string eventName) => Record("event", eventName, null, null, null);

        public void TrackEvent(string eventName, string propertyName, string propertyValue) =>
            Record("event", eventName, new Dictionary<string, string> { [propertyName] = propertyValue }, null, null);

        public void TrackEvent(string eventName, string metricName, double metricValue) =>
            Record("event", eventName, null, new Dictionary<string, double> { [metricName] = metricValue }, null);

        public void TrackEvent(string eventName, IDictionary<string, string> properties, IDictionary<string, double> metrics = null) =>
            Record("event", eventName, properties, metrics, null);

        public void TrackError(string message, Exception exception = null, string details = null, params object[] args)
        {
            if (!TrackerFactory.Enabled)
                return;
            IDictionary<string, string> detailProperties = null;
            try
            {
                if (details != null)
                    detailProperties = new Dictionary<string, string> { ["Details"] = args != null && args.Length > 0 ? string.Format(details, args) : details };
            }
            catch (FormatException)
            {
                if (ThrowOnError)
                    throw;
                detailProperties = new Dictionary<string, string> { ["Details"] = details };
            }
            Record("error", message, detailProperties, null, exception);
        }

        public void TrackException(Exception exception, string message = null, IDictionary<string, string> properties = null, IDictionary<string, double> metrics = null) =>
            Record("exception", message ?? exception?.GetType().Name, properties, metrics, exception);

        #endregion

        #region Properties and measures

        public void SetProperty(string name, string value)
        {
            lock (properties)
            {
                if (value == null)
                    properties.Remove(name);
                else
                    properties[name] = value;
            }
        }

        public ITracker CopyMe()
        {
            lock (properties)
                return new EventTracker(new Dictionary<string, string>(properties)) { ThrowOnError = ThrowOnError };
        }

        public object StartMeasureOperation(string operationName) => new MeasureOperation(operationName);

        public void StopMeasureOperation(object operation)
        {
            if (operation is MeasureOperation measure)
                TrackEvent(measure.Name, "Duration (ms)", measure.Watch.Elapsed.TotalMilliseconds);
        }

        private sealed class MeasureOperation
        {
            public MeasureOperation(string name) { Name = name; }
            public string Name { get; }
            public Stopwatch Watch { get; } = Stopwatch.StartNew();
        }

        #endregion

        /// <summary>
        /// Writes one record, e.g. "Track event OC: Button clicked {FeatureCount=3} {CameraModel=Q6135-LE}".
        /// Errors and exceptions are written as log errors with the exception.
        /// </summary>
        private void Record(string kind, string name, IDictionary<string, string> eventProperties, IDictionary<string, double> metrics, Exception exception)
        {
            if (!TrackerFactory.Enabled)
                return;
            try
            {
                string own;
                lock (properties)
                    own = Describe(properties.Select(p => p.Key + "=" + p.Value));
                string text = $"Track {kind} {TrackerFactory.Prefix}: {name}"
                    + Describe(eventProperties?.Select(p => p.Key + "=" + p.Value))
                    + Describe(metrics?.Select(m => m.Key + "=" + m.Value.ToString(System.Globalization.CultureInfo.InvariantCulture)))
                    + own;
                if (exception == null && kind == "event")
                    Log.Info(text);
                else
                    Log.Error(text, exception);
            }
            catch (Exception)
            {
                if (ThrowOnError)
                    throw;
            }
        }

        private static string Describe(IEnumerable<string> pairs)
        {
            var list = pairs?.ToList();
            return list == null || list.Count == 0 ? string.Empty : " {" + string.Join(", ", list) + "}";
        }
    }

    /// <summary>
    /// Tracking for tasks nobody awaits.
    /// </summary>
    [Localizable(false)]
    public static class TrackExtensions
    {
        /// <summary>
        /// Records the task's exception as an error with the tracker when the task faults; returns the
        /// continuation that does it.
        /// </summary>
        public static Task Track(this Task task, ITracker tracker, string description)
        {
            return task.ContinueWith(t => t.TrackTaskResult(tracker, description), TaskScheduler.Default);
        }

        /// <summary>
        /// To be called on a finished task: a faulted task is recorded as "Task failed: description"
        /// with its first inner exception.
        /// </summary>
        public static void TrackTaskResult(this Task task, ITracker tracker, string description)
        {
            if (task.IsFaulted)
                tracker.TrackError("Task failed: " + description, task.Exception.InnerException ?? task.Exception);
        }
    }
}
