/*
 * Retrieves a single live JPEG frame from a device's first enabled camera and exposes it as a
 * bindable Snapshot, along with Loading and SnapshotRetrieved flags. Setting Camera chooses the
 * path. Speakers and outputs get an icon at once. Other devices set Loading and run
 * InitVideoSource on the thread pool, which resolves the camera through the static config API
 * client, starts a JPEGLiveSource and arms a one-shot timeout. Whichever comes first, a decoded
 * frame or the timeout, calls UpdateUI. UpdateUI marshals to the dispatcher, sets the properties
 * and stops retrieval. Dispose also stops retrieval.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using VideoOS.ConfigurationAPI;
using VideoOS.Platform;
using VideoOS.Platform.Live;
using Telvonex.OptimizerCommon.Administration.MipSdk;
using Telvonex.OptimizerCommon.UI.Wpf;
using GarlaLio.Properties;
using Telvonex.OptimizerCommon.Util;
using Telvonex.OptimizerCommon.Tracking;
using Telvonex.ApplicationTracking;
using System.Threading.Tasks;

namespace GarlaLio.Options.SiteDesigner.UI.DevicePairing
{
    /// <summary> View model retrieving a snapshot of a device being paired </summary>
    internal class SnapshotViewModel : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Milliseconds; gives a camera 5 seconds to deliver a frame before the placeholder is
        /// shown.
        /// </summary>
        private static readonly Int32 SnapshotRetrievalTimeout = 5 * 1000;

        /// <summary>
        /// Shared by every instance and created once, by the first constructor that runs outside
        /// design mode, against the master site server.
        /// </summary>
        private static ConfigApiClient client;

        /// <summary>
        /// Placeholder shown when no frame arrives or the timeout wins.
        /// </summary>
        private static readonly ImageSource NoImage = ImageHelper.ToImageSource(Resources.NoImage_32x32);

        /// <summary>
        /// One-shot timeout timer, created only after the live source has been initialised.
        /// </summary>
        private Timer timer;

        private ImageSource snapshot;

        private JPEGLiveSource source;
        private Device camera;
        private bool loading;
        private bool snapshotRetrieved;

        /// <summary>
        /// Constructor.
        /// </summary>
        public SnapshotViewModel()
        {
            // In the designer, no server connection is made, so client stays unset.
            if (DesignerProperties.GetIsInDesignMode(new DependencyObject()))
            {
                return;
            }

            if (client == null)
            {
                // The config API client takes its host and port from the master site server's URI.
                ServerId serverId = EnvironmentManager.Instance.MasterSite.ServerId;
                client = new ConfigApiClient
                {
                    ServerAddress = serverId.Uri.Host,
                    Serverport = serverId.Uri.Port
                };
                client.Initialize();
            }
        }

        /// <summary>
        /// PropertyChanged event is used for change notifications from INotifyPropertyChanged
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The snapshot image of the device.
        /// </summary>
        public ImageSource Snapshot
        {
            get
            {
                return snapshot;
            }

            set
            {
                // Reference comparison: assigning the same image instance raises no notification.
                if (value != snapshot)
                {
                    snapshot = value;

                    // notify listeners that the property has changed
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("Snapshot"));
                    }
                }
            }
        }


        /// <summary> Gets or sets the device </summary>
        public Device Camera
        {
            get
            {
                return camera;
            }
            set
            {
                // A null value is ignored, so the previous camera and snapshot stay in place.
                if (value != null)
                {
                    camera = value;

                    // Speakers and outputs have no video, so an icon is shown straight away and
                    // SnapshotRetrieved stays false.
                    switch (camera.DeviceType)
                    {
                        case DeviceType.Speaker:
                            UpdateUI(false, Resources.Speaker_32x32);
                            break;
                        case DeviceType.Output:
                            UpdateUI(false, Resources.Devices_32x32);
                            break;
                        default:
                            Loading = true;
                            // The camera lookup makes config API calls, so it runs on the thread
                            // pool and does not block the caller; Track attaches the task to the
                            // tracker.
                            Task.Run(() => InitVideoSource()).Track(Tracker.Instance, "Starting Snapshot Retrieval");
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Indicates whether the snapshot is being loaded or not
        /// </summary>
        public bool Loading
        {
            get
            {
                return loading;
            }
            // Set to true by the Camera setter and back to false only in StopSnapshotRetrieving.
            private set
            {
                if (value != loading)
                {
                    loading = value;

                    // notify listeners that the property has changed
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("Loading"));
                    }
                }
            }
        }

        /// <summary>
        /// True only after a frame has been decoded; false after a timeout, for non-video devices,
        /// or when no camera is found.
        /// </summary>
        public bool SnapshotRetrieved
        {
            get
            {
                return snapshotRetrieved;
            }
            private set
            {
                if (value != snapshotRetrieved)
                {
                    snapshotRetrieved = value;

                    // notify listeners that the property has changed
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("SnapshotRetrieved"));
                    }
                }
            }
        }

        /// <summary>
        /// Stops the snapshot retrieval.
        /// </summary>
        public void Dispose()
        {
            StopSnapshotRetrieving();
        }

        /// <summary>
        /// Creates the JPEGLiveSource from the MIP SDK
        /// </summary>
        private void InitVideoSource()
        {
            // Camera is read back here, on the thread-pool thread, from the value stored by the
            // setter.
            VideoOS.Platform.Item cameraItem = GetCameraItem(this.Camera);
            if (cameraItem != null)
            {
                source = new JPEGLiveSource(cameraItem);
                if (source != null)
                {
                    // Live mode is switched on before Init so that frames start arriving without
                    // another call.
                    source.LiveModeStart = true;
                    source.LiveContentEvent += new EventHandler(Source_LiveContentEvent);
                    source.Init();

                    // The timeout starts only after Init; if no frame arrives within
                    // SnapshotRetrievalTimeout, OnTimerElapsed shows NoImage.
                    StartFetchSnapshotTimeout();
                }
            }
            else
            {
                // Hardware with no enabled camera that resolves to a platform item shows the
                // generic device icon, with SnapshotRetrieved false.
                UpdateUI(false, Resources.Devices_32x32);
            }
        }


        /// <summary>
        /// Converts live image from the <see cref="JPEGLiveSource"/> (e) into a
        /// <see cref="System.Drawing.Bitmap"/> for displaying.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Source_LiveContentEvent(object sender, EventArgs e)
        {
            try
            {
                // Other event argument types are ignored, as are events that carry no content
                // bytes.
                LiveContentEventArgs liveContentEventArg = e as LiveContentEventArgs;
                if (liveContentEventArg != null)
                {
                    if (liveContentEventArg.LiveContent?.Content != null)
                    {
                        // The content bytes are decoded as an image; a new Bitmap copy is made
                        // because the frame and its stream are disposed when these using blocks
                        // end.
                        using (MemoryStream ms = new MemoryStream(liveContentEventArg.LiveContent.Content))
                        using (System.Drawing.Image frame = System.Drawing.Image.FromStream(ms))
                        {
                            // The first good frame ends retrieval, because UpdateUI stops the
                            // source and the timer afterwards.
                            UpdateUI(true, new System.Drawing.Bitmap(frame));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        private void StopSnapshotRetrieving()
        {
            if (source != null)
            {
                // Unsubscribing before Close means no further frame can call UpdateUI after a
                // stop.
                source.LiveContentEvent -= Source_LiveContentEvent;
                source.Close();
            }

            if (timer != null)
            {
                timer.Dispose();
            }

            // Called from UpdateUI on the dispatcher, but from Dispose on whatever thread disposes
            // the control.
            this.Loading = false;
        }

        private void StartFetchSnapshotTimeout()
        {
            // A due time of 5000 ms and an infinite period make the timer fire exactly once.
            timer = new Timer(OnTimerElapsed, null, SnapshotViewModel.SnapshotRetrievalTimeout, Timeout.Infinite);
        }

        private void OnTimerElapsed(Object source)
        {
            // No image is passed, so the snapshot becomes NoImage and SnapshotRetrieved becomes
            // false.
            UpdateUI(false);
        }

        /// <summary> Update UI on main thread </summary>
        private void UpdateUI(bool snapshotWasRetrieved, System.Drawing.Bitmap snapshotImage = null)
        {
            try
            {
                if (Application.Current != null)
                {
                    // BeginInvoke queues the update to the UI thread without making the timer or
                    // live-source thread wait; without a running Application, nothing is updated.
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        this.SnapshotRetrieved = snapshotWasRetrieved;
                        this.Snapshot = snapshotImage == null ? Snapshot = NoImage : snapshotImage.ToImageSource();

                        // Stopping after every result means that whichever of frame or timeout
                        // comes first, the other no longer matters.
                        this.StopSnapshotRetrieving();
                    }));
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        /// <summary>
        /// Returns <see cref="VideoOS.Platform.Item"/> of the first enabled camera of the given <paramref name="device"/>. Returns null if not found.
        /// </summary>
        [Localizable(false)]
        private Item GetCameraItem(Device device)
        {
            // The device's UserData is expected to hold its hardware ConfigurationItem; any other
            // value gives null.
            VideoOS.ConfigurationAPI.ConfigurationItem configItem = device.UserData as VideoOS.ConfigurationAPI.ConfigurationItem;

            if (configItem != null)
            {
                // Cameras are found in the hardware's child item of type CameraFolder.
                VideoOS.ConfigurationAPI.ConfigurationItem cameraFolder = client.GetChildItems(configItem.Path)?.FirstOrDefault(f => f.ItemType == "CameraFolder");
                if (cameraFolder != null)
                {
                    Item item = null;
                    VideoOS.ConfigurationAPI.ConfigurationItem[] cameraChildItems = client.GetChildItems(cameraFolder.Path);
                    if (cameraChildItems.Any())
                    {
                        // Only enabled cameras that have a Channel property count, ordered by the
                        // Channel text rather than by its number, so "10" sorts before "2".
                        foreach (VideoOS.ConfigurationAPI.ConfigurationItem i in
                            cameraChildItems.Where(d => d.EnableProperty.Enabled && d.Properties.FirstOrDefault(p => p.Key == "Channel") != null)
                                            .OrderBy(d => d.Properties.FirstOrDefault(p => p.Key == "Channel").Value))
                        {
                            Guid itemId;

                            // Each camera's Id property is parsed and resolved as a Camera kind;
                            // the first one that resolves is used.
                            if (Guid.TryParse(i.Properties.FirstOrDefault(p => p.Key == "Id")?.Value, out itemId))
                            {
                                item = VideoOS.Platform.Configuration.Instance.GetItem(itemId, Kind.Camera);
                                if (item != null)
                                {
                                    break;
                                }
                            }
                        }
                    }

                    // Null when no camera in the folder resolves, which InitVideoSource turns into
                    // the device icon.
                    return item;
                }
            }

            return null;
        }
    }
}
