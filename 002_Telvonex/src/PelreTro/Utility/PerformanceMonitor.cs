/*
 * Logs total CPU, this client's CPU share and available memory using Windows performance counters.
 * Init must run before Measure. It creates the three counters only when logging is enabled, and on
 * any failure it leaves all of them null, so Measure does nothing. Each Measure call samples the
 * counters but writes a line at most once an hour, or every five seconds while total CPU is above
 * 85 percent. Dispose releases whichever counters exist.
 */
using Telvonex.LoggerRegistryConfig;
using System;
using System.ComponentModel;
using System.Diagnostics;

namespace PelreTro.Utility
{
    class PerformanceMonitor : IDisposable
    {
        /// <summary>
        /// Above this total CPU percentage the line is logged as a warning and the five-second
        /// interval applies.
        /// </summary>
        private float criticalProcessorTimeLimit = 85f;
        private TimeSpan normalLogInterval = TimeSpan.FromMinutes(60);
        private TimeSpan criticalLogInterval = TimeSpan.FromSeconds(5);
        private PerformanceCounter processorTimePerformanceCounter;
        private PerformanceCounter applicationProcessorTimePerformanceCounter;
        private PerformanceCounter availableMemoryKBPerformanceCounter;
        /// <summary>
        /// Cleared for good once the Client process counter reports the resource in use; after that
        /// the application value stays -1.
        /// </summary>
        private bool logClientProcess = true;
        /// <summary>
        /// Starts at DateTime.MinValue, so the first successful Measure always logs.
        /// </summary>
        private DateTime lastMeasurment;

        public void Dispose()
        {
            processorTimePerformanceCounter?.Dispose();
            applicationProcessorTimePerformanceCounter?.Dispose();
            availableMemoryKBPerformanceCounter?.Dispose();
        }

        public void Init()
        {
            if(!Log.Settings.IsEnable)
            {
                return;
            }
            try
            {
                processorTimePerformanceCounter = CreatePerformanceCounter("Processor", "% Processor Time", "_Total");
                // Uses an empty instance name for the single-instance Memory category; its values
                // are kilobytes.
                availableMemoryKBPerformanceCounter = CreatePerformanceCounter("Memory", "Available kbytes", "");

                // Reads the process whose instance name is "Client"; that percentage is summed
                // over all cores.
                applicationProcessorTimePerformanceCounter = CreatePerformanceCounter("Process", "% Processor Time", "Client");
            }
            catch(Exception e)
            {
                Log.Warn("Failed to initiate system monitor. "+e.Message);
                // Any failure nulls all three counters, even ones already created, so Measure's
                // single null check covers them.
                processorTimePerformanceCounter = null;
                applicationProcessorTimePerformanceCounter = null;
                availableMemoryKBPerformanceCounter = null;
            }
        }

        public void Measure()
        {
            if (processorTimePerformanceCounter == null)
            {
                return;
            }
            try
            {
                float processorTime = processorTimePerformanceCounter.NextValue();
                // Divided by 1000, not 1024, so 2,048,000 KB logs as 2048 MB.
                float availableMemoryMB = availableMemoryKBPerformanceCounter.NextValue() / 1000f;
                // -1 marks the application value as not measured in the log line.
                float applicationProcessorTime = -1;
                try
                {
                    // The instance is checked on every call, so a missing Client process just
                    // leaves -1.
                    if (logClientProcess &&
                        PerformanceCounterCategory.InstanceExists("Client", "Process"))
                    {
                        // Dividing by ProcessorCount turns the per-core sum into a share of the
                        // whole machine; for example, 400 on 8 cores gives 50.
                        applicationProcessorTime = applicationProcessorTimePerformanceCounter.NextValue() / Environment.ProcessorCount;
                    }
                }
                catch (Win32Exception we)
                {
                    if (we.Message == "The requested resource is in use")
                    {
                        logClientProcess = false;
                    }
                    else
                    {
                        Log.Error("Failed to log client process performance", we);
                    }
                }
                TimeSpan elapsedTimeSpan = DateTime.Now - lastMeasurment;
                bool highProcessorTime = processorTime > criticalProcessorTimeLimit;
                // Logs when an hour has passed, or when CPU is over the limit and 5 seconds have
                // passed. For example, at 90% with 6 s elapsed it logs, but at 50% with 6 s
                // elapsed it does not.
                if (elapsedTimeSpan >= normalLogInterval ||
                    highProcessorTime && elapsedTimeSpan >= criticalLogInterval)
                {
                    lastMeasurment = DateTime.Now;
                    string text = "";
                    text += string.Format("ProcessorTime: {0:0} % ", processorTime) + (highProcessorTime ? "[CPU overloaded] " : "");
                    text += string.Format("Application: {0:0} %) ", applicationProcessorTime);
                    text += string.Format("AvailableMemory: {0:0} MB", availableMemoryMB);
                    if (highProcessorTime)
                    {
                        Log.Warn(text);
                    }
                    else
                    {
                        Log.Debug(text);
                    }
                }
            }
            catch(Exception e)
            {
                // Resetting the timestamp after a failure pushes the next regular line a full
                // interval later.
                lastMeasurment = DateTime.Now;
                Log.Error("Failed to log performance metrics", e);
            }
        }

        private PerformanceCounter CreatePerformanceCounter(string categoryName, string counterName, string instanceName)
        {
            PerformanceCounter performanceCounter;
            try
            {
                // The final true opens the counter read-only.
                performanceCounter = new PerformanceCounter(categoryName, counterName, instanceName, true);
            }
            catch (UnauthorizedAccessException)
            {
                // These exceptions pass unchanged to Init, which logs them and nulls all counters.
                throw;
            }
            catch (FormatException)
            {
                throw;
            }
            catch (InvalidOperationException)
            {
                throw;
            }

            // Priming is skipped when the instance is absent, such as when no process named Client
            // is running, because reading a missing instance throws.
            if (PerformanceCounterCategory.InstanceExists(instanceName, categoryName))
            {
                performanceCounter.NextValue(); // Prime the counter (at least for processor time, won't work otherwise)
            }

            return performanceCounter;
        }
    }
}
