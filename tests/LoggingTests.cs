/*
 * Checks the registry-driven log writer. Each test stores an enable flag, a level and a log file
 * path under a fresh current-user registry subkey, initialises the static Log from that key, logs,
 * then inspects the file. Dispose deletes the subkey and calls Log.Init(null), because Log's state
 * is static and shared by both tests.
 */
using System;
using System.IO;
using Microsoft.Win32;
using Telvonex.LoggerRegistryConfig;
using Xunit;

namespace Telvonex.Tests
{
    /// <summary>
    /// The registry log writer: settings from its registry key, lines to the file named there.
    /// </summary>
    [Collection("Log")]
    public class LoggingTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance per test, so each test gets its own key.
        /// </summary>
        private readonly string key = "Test" + Guid.NewGuid().ToString("N");
        /// <summary>
        /// The GUID folder is new, so the file exists only if the writer made it.
        /// </summary>
        private readonly string logFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "test.log");

        private void SetRegistry(int enable, string level)
        {
            using (var regKey = Registry.CurrentUser.CreateSubKey(RegistryLogWriter.RegistryPath + @"\" + key))
            {
                // Stored as a DWord: 1 enables logging, 0 disables it.
                regKey.SetValue(RegistryLogWriter.EnableValue, enable, RegistryValueKind.DWord);
                regKey.SetValue(RegistryLogWriter.LogLevelValue, level);
                regKey.SetValue(RegistryLogWriter.LogFileValue, logFile);
            }
        }

        [Fact]
        public void LineBelowSetLevelIsNotWritten()
        {
            SetRegistry(1, "Info");
            Log.Init("Test module", key);

            // Debug ranks below the configured Info level, so this line must be absent.
            Log.Debug("hidden {0}", 1);
            Log.Info("shown {0}", 2);
            Log.Error("failed", new InvalidOperationException("boom"));

            string text = File.ReadAllText(logFile);
            Assert.True(Log.Settings.IsEnable);
            Assert.Equal(logFile, Log.Settings.LogFile);
            Assert.DoesNotContain("hidden", text);
            Assert.Contains("[Info] Test module: shown 2", text);
            Assert.Contains("boom", text);
        }

        [Fact]
        public void LoggingOffWritesNothing()
        {
            SetRegistry(0, "Debug");
            Log.Init(new RegistryLogWriter(key, "Test module"));

            Log.Error("not written");

            Assert.False(Log.Settings.IsEnable);
            Assert.False(File.Exists(logFile));
        }

        public void Dispose()
        {
            Registry.CurrentUser.DeleteSubKeyTree(RegistryLogWriter.RegistryPath + @"\" + key, false);
            Log.Init(null);
        }
    }
}
