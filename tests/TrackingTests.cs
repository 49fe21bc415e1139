/*
 * Checks that the tracker writes to the log only while tracking is enabled. Before each test, the
 * constructor points the static log at a list writer and initializes the tracker factory. Each
 * test sets the static Enabled flag, calls the tracker and inspects the captured lines. Dispose
 * turns tracking off and clears the log writer so this shared state does not reach the next test.
 */
using System;
using System.Collections.Generic;
using Telvonex.ApplicationTracking;
using Telvonex.LoggerRegistryConfig;
using Xunit;

namespace Telvonex.Tests
{
    /// <summary>
    /// The tracker records through the log, and only while tracking is enabled.
    /// </summary>
    [Collection("Log")]
    public class TrackingTests : IDisposable
    {
        /// <summary>
        /// Keeps the lines given to the log.
        /// </summary>
        private class ListLogWriter : ILogWriter
        {
            public List<string> Lines { get; } = new List<string>();
            public string Name => "List";
            public LogSettings Settings { get; set; } = new LogSettings { IsEnable = true };
            public void Write(LogType type, string text) => Lines.Add(type + " " + text);
            /// <summary>
            /// A null exception adds a trailing space with nothing after it.
            /// </summary>
            public void Write(LogType type, string text, Exception exception) => Lines.Add(type + " " + text + " " + exception?.Message);
        }

        /// <summary>
        /// xUnit builds a new class instance for each test, so each test starts with an empty list.
        /// </summary>
        private readonly ListLogWriter writer = new ListLogWriter();

        public TrackingTests()
        {
            Log.Init(writer);
            TrackerFactory.Init("test-id", "UT", "install-1", typeof(TrackingTests).Assembly, null);
        }

        [Fact]
        public void DisabledRecordsNothing()
        {
            TrackerFactory.Enabled = false;

            TrackerFactory.Instance.TrackEvent("Button clicked", "FeatureCount", 3);
            TrackerFactory.Instance.TrackException(new Exception("boom"));

            Assert.Empty(writer.Lines);
        }

        [Fact]
        public void EnabledRecordsEventWithProperties()
        {
            TrackerFactory.Enabled = true;
            // The property is set on the copy, and the asserts expect it in the event line next to
            // the installation id given to Init.
            ITracker tracker = TrackerFactory.Instance.CopyMe();
            tracker.SetProperty("CameraModel", "Q6135-LE");

            tracker.TrackEvent("Select camera", "Mount", "Ceiling");
            // "Gray8" fills the {0}, and the asserts expect the result under Details.
            tracker.TrackError("Unsupported Bitmap Format", null, "Format: {0}", "Gray8");

            Assert.Equal(2, writer.Lines.Count);
            Assert.StartsWith("Info Track event UT: Select camera {Mount=Ceiling}", writer.Lines[0]);
            Assert.Contains("CameraModel=Q6135-LE", writer.Lines[0]);
            Assert.Contains("InstallationId=install-1", writer.Lines[0]);
            Assert.Contains("Error Track error UT: Unsupported Bitmap Format {Details=Format: Gray8}", writer.Lines[1]);
        }

        public void Dispose()
        {
            TrackerFactory.Enabled = false;
            Log.Init(null);
        }
    }
}
