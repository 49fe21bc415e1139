/*
 * Defines the data types shared by the device browser and the helpers that track task results.
 * AcapVersion is a value-equal pair of an id and a version string. Device holds connection details
 * that can be filled in later through a callback, and Folder groups devices and subfolders.
 * DeviceBrowserFactorySettings carries the cache and CEF library paths. Tracker reports faulted
 * tasks and failed post actions through the ITracker held in TrackingSettings.
 */
using System;
using Xml=System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Collections;
using System.Drawing.Design;
using Telvonex.DeviceBrowser.Util;
using Telvonex.ApplicationTracking;
using System.Threading.Tasks;

namespace Telvonex.DeviceBrowser
{
    #region Public Classes

    #region class ACAP PackageHelpers
    [Serializable()]
    public class AcapVersion
    {
        public AcapVersion()
        {
        }
        /// <summary>
        /// Copies both properties; a null argument throws NullReferenceException.
        /// </summary>
        public AcapVersion(AcapVersion acapVersion)
        {
            this.Id = acapVersion.Id;
            this.Version = acapVersion.Version;
        }
        public AcapVersion(int id, string version)
        {
            this.Id = id;
            this.Version = version;
        }

        public int Id { get; set; }
        public string Version { get; set; }

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            // Two objects are equal only when the other is an AcapVersion with the same Id and the
            // same Version by ordinal string comparison; two null Versions also count as equal.
            var item = obj as AcapVersion;

            return item != null &&
                   Id == item.Id &&
                   Version == item.Version;
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            // Mixes Id and Version by multiply-and-add, so objects that are equal under Equals get
            // the same code; the default string comparer gives 0 for a null Version.
            var hashCode = -612338121;
            hashCode = hashCode * -1521134295 + Id.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Version);
            return hashCode;
        }
    }
    #endregion

    #region class Device
    public class Device
    {
        /// <summary>
        /// volatile so that the unlocked check in RequestDeviceDetailsAsync sees a completion
        /// written by the worker thread.
        /// </summary>
        private volatile bool isComplete = false;
        private object deviceDetailsLock = new object();

        /// <summary>
        /// Passing isComplete as true marks the details as already known, so
        /// RequestDeviceDetailsAsync never calls the callback.
        /// </summary>
        public Device(string name, DeviceType deviceType, string host, string model, string serialNumber, string userName,
            string password, int httpPort, int httpsPort, SecurityOptions? securityOptions, object userData = null,
            DeviceDetailsEventHandler detailsRequestCallback = null, bool isComplete = false)
        {
            this.Name = name;
            this.DeviceType = deviceType;
            this.Host = host;
            this.Model = model;
            this.SerialNumber = serialNumber;
            this.UserName = userName;
            this.Password = password;
            this.HttpPort = httpPort;
            this.HttpsPort = httpsPort;
            this.SecurityOptions = securityOptions;
            this.UserData = userData;
            this.isComplete = isComplete;
            this.DetailsRequestCallback = detailsRequestCallback;
        }

        public string Name { get; private set; }
        public DeviceType DeviceType { get; private set; }
        public string Model { get; private set; }
        public string Host { get; private set; }
        public string SerialNumber { get; private set; }
        public string UserName { get; private set; }
        public string Password { get; private set; }
        public int HttpPort { get; private set; }
        public int HttpsPort { get; private set; }
        public SecurityOptions? SecurityOptions { get; private set; }
        public object UserData { get; private set; }
        public DeviceDetailsEventHandler DetailsRequestCallback { get; private set; }

        /// <summary>
        /// Returns an already completed task when details are loaded. If no callback is set, it
        /// throws synchronously before any task exists. Otherwise it runs the callback on the
        /// thread pool.
        /// </summary>
        public Task RequestDeviceDetailsAsync()
        {
            if (this.isComplete)
            {
                return Task.FromResult(true);
            }

            if (this.DetailsRequestCallback == null)
            {
                throw new Exception("No device details handler set for this device");
            }

            return Task.Run(() =>
            {
                lock (deviceDetailsLock)
                {
                    // Checked again inside the lock because two overlapping calls can both pass
                    // the first check; the second one then returns without invoking the callback
                    // again.
                    if (this.isComplete)
                    {
                        return;
                    }

                    // Every property below is replaced by the values of the Device the callback
                    // returns, while DetailsRequestCallback itself is kept. If the callback throws
                    // or returns null, the task faults and isComplete stays false, so a later call
                    // tries again.
                    var device = this.DetailsRequestCallback.Invoke(this, EventArgs.Empty);
                    this.Name = device.Name;
                    this.DeviceType = device.DeviceType;
                    this.Model = device.Model;
                    this.Host = device.Host;
                    this.SerialNumber = device.SerialNumber;
                    this.UserName = device.UserName;
                    this.Password = device.Password;
                    this.HttpPort = device.HttpPort;
                    this.HttpsPort = device.HttpsPort;
                    this.SecurityOptions = device.SecurityOptions;
                    this.UserData = device.UserData;

                    // Set last, so a failure in any earlier step leaves the device open to another
                    // request.
                    this.isComplete = true;
                }
            });
        }
    }
    #endregion

    #region class DeviceBrowserFactorySettings
    public class DeviceBrowserFactorySettings
    {
        /// <summary>
        /// Gets or sets the folder where Telvonex Device Browser shall have its web cache.
        /// </summary>
        public string CachePath { get; set; }

        /// <summary>
        /// Gets or sets the location where the libcef.dll file can be found.
        /// </summary>
        public string CefLibLocation { get; set; }
    }
    #endregion

    #region class Folder
    public class Folder
    {
        /// <summary>
        /// Both lists start empty. FolderList has a private setter, while callers can replace
        /// DeviceList.
        /// </summary>
        public Folder(string name, string id = null)
        {
            this.Name = name;
            this.Id = id;
            this.FolderList = new List<Folder>();
            this.DeviceList = new List<Device>();
        }

        public string Name { get; private set; }
        public string Id { get; private set; }
        public IEnumerable<Folder> FolderList { get; private set; }
        public IEnumerable<Device> DeviceList { get; set; }
    }
    #endregion

    #endregion

    internal class Tracker
    {
        /// <summary>
        /// Read on every access, so replacing TrackingSettings.Tracker takes effect at once.
        /// </summary>
        public static ITracker Instance
        {
            get
            {
                return TrackingSettings.Tracker;
            }
        }

        internal static void TrackTaskResult(Task continuationAction, string description = null, Action postAction = null)
        {
            // A non-null description becomes a suffix of the message, so "load" gives "Task
            // failed: load"; null adds nothing.
            description = description != null ? ": " + description : string.Empty;

            // Only the first inner exception is reported. A canceled task is not faulted, so it
            // reaches the post action instead.
            if (continuationAction.IsFaulted)
            {
                Tracker.Instance.TrackError("Task failed" + description, continuationAction.Exception.InnerException);
            }
            else if (postAction != null)
            {
                try
                {
                    // An exception from the post action is tracked, not rethrown.
                    postAction.Invoke();
                }
                catch (Exception ex)
                {
                    Tracker.Instance.TrackError("Task post action failed" + description, ex);
                }
            }
        }

        internal static void TrackTaskResult<T>(Task<T> continuationAction, string description = null, Action<T> postAction = null)
        {
            description = description != null ? ": " + description : string.Empty;

            if (continuationAction.IsFaulted)
            {
                Tracker.Instance.TrackError("Task failed" + description, continuationAction.Exception.InnerException);
            }
            else if (postAction != null)
            {
                try
                {
                    // On a canceled task, reading Result throws here, and the error is reported as
                    // a failed post action.
                    postAction.Invoke(continuationAction.Result);
                }
                catch (Exception ex)
                {
                    Tracker.Instance.TrackError("Task post action failed" + description, ex);
                }
            }
        }
    }

    public class TrackingSettings
    {
        /// <summary>
        /// Tracking starts disabled with the context "DeviceBrowserSDK". All three properties have
        /// public setters, so callers can replace them.
        /// </summary>
        static TrackingSettings()
        {
            Enabled = false;
            Tracker = TrackerFactory.Instance;
            Context = "DeviceBrowserSDK";
        }

        public static bool Enabled { get; set; }
        public static ITracker Tracker { get; set; }
        public static string Context { get; set; }
    }
}
