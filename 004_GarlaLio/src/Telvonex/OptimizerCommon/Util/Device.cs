/*
 * Holds a device's identity, address, ports, credentials and folder links, and compares devices by
 * Id alone. A device can be created partial and filled later: RequestDeviceDetailsAsync runs a
 * supplied callback on a thread-pool task under a lock, copies the returned device's fields into
 * this instance, and then marks it complete. The volatile completion flag allows a lock-free fast
 * path and is rechecked inside the lock, so concurrent callers load details only once per
 * successful run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Telvonex.OptimizerCommon.Network;

namespace Telvonex.OptimizerCommon.Util
{
    [Localizable(false)]
    [SuppressMessage("Microsoft.Naming", "CA1720", Justification = "device is a Milestone define and part of API")]
    internal class Device : IEquatable<Device>
    {
        /// <summary>
        /// Volatile, so the fast-path read outside the lock sees the write made inside the lock on
        /// another thread.
        /// </summary>
        private volatile bool isComplete;
        /// <summary>
        /// Serializes detail loading, so concurrent requests don't each invoke the callback.
        /// </summary>
        private readonly object deviceDetailsLock = new object();

        /// <summary>
        /// When isComplete is false, a callback is required; otherwise RequestDeviceDetailsAsync
        /// throws.
        /// </summary>
        public Device(string name, string id, DeviceType deviceType, string host, string model, string firmwareVersion, string serialNumber,
                    string userName, string password, int httpPort, int httpsPort, Folder parentFolder, List<FolderData> relatedFolders,
                    SecurityOptions? securityOptions, object userData = null, DeviceDetailsEventHandler detailsRequestCallback = null,
                    bool isComplete = false)
        {
            this.Name = name;
            this.Id = id;
            this.DeviceType = deviceType;
            this.Host = host;
            this.Model = model;
            this.FirmwareVersion = firmwareVersion;
            this.SerialNumber = serialNumber;
            this.UserName = userName;
            this.Password = password;
            this.HttpPort = httpPort;
            this.HttpsPort = httpsPort;
            this.ParentFolder = parentFolder;
            this.RelatedFolders = relatedFolders;
            this.SecurityOptions = securityOptions;
            this.UserData = userData;
            this.isComplete = isComplete;
            this.DetailsRequestCallback = detailsRequestCallback;
        }

        /// <summary>
        /// The setters are private, and only the constructor and the detail copy change these
        /// values. Id is never reassigned, which keeps Equals and GetHashCode stable.
        /// </summary>
        public string Id { get; private set; }
        public string Name { get; private set; }
        public DeviceType DeviceType { get; private set; }
        public string Model { get; private set; }
        public string Host { get; private set; }
        public string FirmwareVersion { get; private set; }
        public string SerialNumber { get; private set; }
        public string UserName { get; private set; }
        public string Password { get; private set; }
        public int HttpPort { get; private set; }
        public int HttpsPort { get; private set; }
        public SecurityOptions? SecurityOptions { get; private set; }
        public object UserData { get; private set; }
        public Folder ParentFolder { get; private set; }
        public List<FolderData> RelatedFolders { get; private set; }
        public DeviceDetailsEventHandler DetailsRequestCallback { get; private set; }

        public bool Equals(Device device)
        {
            // A null argument yields a null Id on the right-hand side, so only a device whose own
            // Id is null compares equal to it.
            return Id == device?.Id;
        }

        public override bool Equals(object obj)
        {
            // Non-Device objects and null are unequal.
            return obj is Device && Equals((Device)obj);
        }

        public override int GetHashCode()
        {
            // The hash depends only on Id, matching Equals. A null Id hashes to the constant
            // alone, because the default string comparer returns 0 for null.
            return 1877310944 + EqualityComparer<string>.Default.GetHashCode(Id);
        }

        public Task RequestDeviceDetailsAsync()
        {
            // An already complete device returns a finished task without scheduling any work.
            if (isComplete)
            {
                return Task.FromResult(true);
            }

            if (DetailsRequestCallback == null)
            {
                // This throws synchronously to the caller, rather than through the returned task.
                throw new Exception("No device details handler set for this device");
            }

            // The callback runs on the thread pool, so the caller is not blocked while it works.
            return Task.Run(() =>
            {
                lock (deviceDetailsLock)
                {
                    // Another caller may have finished loading while this one was waiting for the
                    // lock.
                    if (isComplete)
                    {
                        return;
                    }

                    // The callback receives this device and returns one whose fields are copied
                    // over. Id, ParentFolder and DetailsRequestCallback are not copied, so
                    // identity and placement stay as constructed. If the callback throws, the
                    // returned task faults.
                    var deviceWithDetails = DetailsRequestCallback.Invoke(this, EventArgs.Empty);
                    this.Name = deviceWithDetails.Name;
                    this.DeviceType = deviceWithDetails.DeviceType;
                    this.Model = deviceWithDetails.Model;
                    this.Host = deviceWithDetails.Host;
                    this.FirmwareVersion = deviceWithDetails.FirmwareVersion;
                    this.SerialNumber = deviceWithDetails.SerialNumber;
                    this.UserName = deviceWithDetails.UserName;
                    this.Password = deviceWithDetails.Password;
                    this.HttpPort = deviceWithDetails.HttpPort;
                    this.HttpsPort = deviceWithDetails.HttpsPort;
                    this.SecurityOptions = deviceWithDetails.SecurityOptions;
                    this.UserData = deviceWithDetails.UserData;
                    this.RelatedFolders = deviceWithDetails.RelatedFolders;
                    // Set after copying, so other callers see complete fields, and a failed copy
                    // leaves the device incomplete for a later call to retry.
                    isComplete = true;
                }
            });
        }
    }
}
