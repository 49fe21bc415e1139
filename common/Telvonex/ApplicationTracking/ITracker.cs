using System;
using System.Collections.Generic;

namespace Telvonex.ApplicationTracking
{
    /// <summary>
    /// Records how the product is used: events, errors and exceptions, each with the tracker's own
    /// properties and the ones given with it. Nothing is recorded while
    /// <see cref="TrackerFactory.Enabled"/> is false.
    /// </summary>
    public interface ITracker
    {
        /// <summary>
        /// When true, a failure while recording (e.g. a details text that does not fit its
        /// arguments) is thrown to the caller; otherwise it is swallowed.
        /// </summary>
        bool ThrowOnError { get; set; }

        void TrackEvent(string eventName);

        void TrackEvent(string eventName, string propertyName, string propertyValue);

        void TrackEvent(string eventName, string metricName, double metricValue);

        void TrackEvent(string eventName, IDictionary<string, string> properties, IDictionary<string, double> metrics = null);

        /// <param name="details">Extra text recorded with the error, a format when <paramref name="args"/> are given.</param>
        void TrackError(string message, Exception exception = null, string details = null, params object[] args);

        void TrackException(Exception exception, string message = null, IDictionary<string, string> properties = null, IDictionary<string, double> metrics = null);

        /// <summary>
        /// Sets a property recorded with every later event of this tracker; null removes it.
        /// </summary>
        void SetProperty(string name, string value);

        /// <summary>
        /// A tracker with a copy of this one's properties, so that properties set on the copy
        /// (e.g. the model of one camera) stay with it.
        /// </summary>
        ITracker CopyMe();

        /// <summary>
        /// Starts timing an operation; the returned object is handed to <see cref="StopMeasureOperation"/>.
        /// </summary>
        object StartMeasureOperation(string operationName);

        /// <summary>
        /// Records the operation as an event with its duration in milliseconds.
        /// </summary>
        void StopMeasureOperation(object operation);
    }
}
