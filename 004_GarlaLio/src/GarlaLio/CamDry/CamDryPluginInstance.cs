/*
 * Adds a toolbar button to each live view item that sends a driver command to the camera's
 * recording server. The constructor sets the icon and subscribes to theme changes; Close
 * unsubscribes. Init hides the button, skips built-in view items, then on a background task finds
 * the camera and chooses a command, first from the camera item's name and otherwise from the model
 * name reported by the configuration API. Visible is set from that result. Activate uses the
 * shared currentCameraItem and driverCommandString, so it only has something to send after Init's
 * task has found a command. The command goes through a recorder command service built from the
 * camera's server address.
 */
using Telvonex.ApplicationTracking;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Administration.MipSdk;
using Telvonex.OptimizerCommon.Tracking;
using Telvonex.OptimizerCommon.UI.Elements;
using Telvonex.OptimizerCommon.Util;
using System;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.ServiceModel;
using System.Threading.Tasks;
using VideoOS.ConfigurationAPI;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.Login;
using VideoOS.Platform.Messaging;
using VideoOS.Platform.SDK.Proxy.RecorderServices;
using Kind = VideoOS.Platform.Kind;

namespace GarlaLio.CamDry
{
    public class CamDryPluginInstance : ViewItemToolbarPluginInstance
    {
        private const string RecorderCommandServiceAddressFormat =
            "{0}://{1}:{2}/RecorderCommandService/RecorderCommandService.asmx";
        /// <summary>
        /// Key of the server item property read in Init's catch block; its value is only written
        /// into log and tracking messages.
        /// </summary>
        [Localizable(false)]
        private readonly string productNameProp = "ProductName";

        /// <summary>
        /// Comes from Tracker.Instance.CopyMe(). InitCamDry sets CameraModel on it, while some
        /// error paths in Init and Activate report to Tracker.Instance directly instead.
        /// </summary>
        private ITracker tracker;
        /// <summary>
        /// Written by the background task in Init and stays null until then, or when the view item
        /// has no camera; Activate dereferences it without checking.
        /// </summary>
        private Item currentCameraItem;
        /// <summary>
        /// Set through the out parameter of TryFindCamDryCommandFromModelName, which writes
        /// string.Empty when no model matches.
        /// </summary>
        private string driverCommandString;
        /// <summary>
        /// Token returned by RegisterReceiver; Close needs it to unregister the theme handler.
        /// </summary>
        private object themeChangedReceiver;

        /// <summary>
        /// Initializes a new instance of the <see cref="CamDryPluginInstance"/> class.
        /// </summary>
        public CamDryPluginInstance()
        {
            tracker = Tracker.Instance.CopyMe();

            // Failures here are only tracked, so the instance is still created, possibly without
            // an icon or theme updates.
            try
            {
                SetUpApplicationEventListeners();

                LoadIcon();
            }
            catch (Exception ex)
            {
                tracker.TrackException(ex);
            }
        }

        /// <summary>
        /// Initialization - called when a new item is selected in the Smart Client
        /// </summary>
        /// <param name="viewItemInstance">The viewitem instance</param>
        /// <param name="window">The type Window generated from the interface VideoOS.Platform.Item. </param>
        public override void Init(Item viewItemInstance, Item window)
        {
            Title = Properties.Resources.CamDryTitle;
            Tooltip = Properties.Resources.ClickToStartDryingTheCamera;
            Visible = false; // Set to be hidden until we know we have a camera and not a plugin with other stuff in it

            try
            {
                Guid viewItemId = WindowHelper.GetViewItemId(viewItemInstance, window);

                //if the viewItem is a builtin item, don't continue
                if (viewItemId == Guid.Empty
                    || viewItemId == ViewAndLayoutItem.EmptyBuiltinId
                    || viewItemId == ViewAndLayoutItem.CarrouselBuiltinId
                    || viewItemId == ViewAndLayoutItem.HTMLBuiltinId
                    || viewItemId == ViewAndLayoutItem.MapBuiltinId
                    || viewItemId == ViewAndLayoutItem.HotspotBuiltinId
                    || viewItemId == ViewAndLayoutItem.MatrixBuiltinId
                    || viewItemId == ViewAndLayoutItem.SystemMonitorBuiltinId
                    )
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                // A NullReferenceException while reading the view item id ends Init with the
                // button hidden; any other exception is tracked and the camera lookup below still
                // runs.
                if (ex is NullReferenceException)
                {
                    Tracker.Instance.TrackError("View Item Type Check Failed", ex);
                    return;
                }
                Tracker.Instance.TrackException(ex);
            }

            // Camera and configuration lookups run off the calling thread, so Init returns before
            // Visible is decided; the discarded task is passed to Track so its failures are still
            // reported.
            _ = Task.Run(() =>
            {
                try
                {
                    currentCameraItem = WindowHelper.GetAssociatedCamera(viewItemInstance, window);

                    // The button becomes visible only when InitCamDry found a command for this
                    // camera.
                    Visible = InitCamDry();
                }
                catch (HttpRequestException httpEx)
                {
                    Log.Error("Communication error reading camera info", httpEx);
                }
                catch (CommunicationException communicationException)
                {
                    Log.Error("Communication error reading camera info", communicationException);
                }
                catch (TimeoutException)
                {
                    Log.Error("Timeout reading camera info");
                }
                catch (Exception ex)
                {
                    // The server product name is looked up only to add to the messages below; it
                    // may be null when no server item or property is found.
                    var config = Configuration.Instance.GetItemsByKind(Kind.Server).FirstOrDefault();
                    var serverVersion = config?.Properties?.FirstOrDefault(p => p.Key == productNameProp);

                    if (ex is TypeLoadException)
                    {
                        Log.Error($"Could not get camera info (TypeLoadException). Too old version? ({serverVersion})");
                    }
                    else if (ex is NullReferenceException)
                    {
                        // A NullReferenceException is reported only while the application is
                        // logged on; otherwise it is dropped.
                        if (EnvironmentManager.Instance.ApplicationLoggedOn)
                        {
                            Tracker.Instance.TrackError("SpeedDry Init Exception", ex, $"ServerVersion: {serverVersion}");
                        }
                    }
                    else
                    {
                        // Any other exception is rethrown into the task, where Track observes it.
                        throw;
                    }
                }
            }).Track(tracker, "CamDry Read Camera Info");
        }

        /// <summary>
        /// Activation
        /// </summary>
        [Localizable(false)]
        public override void Activate()
        {
            tracker.TrackEvent("CamDry Button clicked");

            // Declared outside the try so the catch block can put its Url into the error message,
            // or an empty string if the service was never created.
            RecorderCommandService rcs = null;
            try
            {
                // Exceptions while building the URL, for example when currentCameraItem is null,
                // go to the catch block below and are shown to the user.
                rcs = new RecorderCommandService
                {
                    Url = string.Format(RecorderCommandServiceAddressFormat,
                        currentCameraItem.FQID.ServerId.ServerScheme,
                        currentCameraItem.FQID.ServerId.ServerHostname,
                        currentCameraItem.FQID.ServerId.Serverport.ToString())
                };

                // The command runs on a worker task, so the click returns at once; exceptions
                // inside the task do not reach the catch below and are reported by the
                // continuation.
                _ = Task.Factory.StartNew(() =>
                {
                    // Takes the login token for the camera's server from the cache; both sends use
                    // it.
                    LoginSettings loginSettings = LoginSettingsCache.GetLoginSettings(currentCameraItem.FQID);
                    rcs.SendDriverCommandAsync(loginSettings.Token, currentCameraItem.FQID.ObjectId, driverCommandString);
#pragma warning disable DE0006
                    // The asynchronous call does not always trigger, so the command is also sent synchronously
                    rcs.SendDriverCommand(loginSettings.Token, currentCameraItem.FQID.ObjectId, driverCommandString);
#pragma warning restore DE0006
                }).ContinueWith(a =>
                {
                    // The continuation runs whether the task finished or faulted, so the result is
                    // always tracked.
                    a.TrackTaskResult(Tracker.Instance, "Send CamDry Command");
                    // The service object is disposed only once the task has finished using it.
                    rcs.Dispose();
                });
            }
            catch (Exception ex)
            {
                tracker.TrackException(ex, $"Path: {driverCommandString}");
                _ = new InfoDisplay(string.Format(Properties.Resources.ActivateCamDryError, ex.Message, rcs?.Url ?? string.Empty));
            }
        }

        /// <summary>
        /// Close
        /// </summary>
        public override void Close()
        {
            try
            {
                // Without this, the theme handler would keep calling LoadIcon after the button is
                // closed.
                RemoveApplicationEventListeners();
            }
            catch (Exception ex)
            {
                tracker.TrackException(ex);
            }
        }

        [Localizable(false)]
        private bool InitCamDry()
        {
            if (currentCameraItem == null)
            {
                return false;
            }

            tracker.SetProperty("CameraModel", TrackerHelper.FindModel(currentCameraItem.Name));

            // A match on the item name skips the configuration API round trip below.
            if (TryFindCamDryCommandFromModelName(currentCameraItem.Name, out driverCommandString))
            {
                return true;
            }

            // The configuration API client connects to the host and port of the server that owns
            // the camera.
            ServerId serverId = new SiteFinder().GetServerIdFromFqid(currentCameraItem.FQID);
            ConfigApiClient apiClient = new ConfigApiClient
            {
                ServerAddress = serverId.Uri.Host,
                Serverport = serverId.Uri.Port
            };
            apiClient.Initialize();

            // This is checked after Initialize; if the application is not logged on, the button
            // stays hidden.
            if (!EnvironmentManager.Instance.ApplicationLoggedOn)
            {
                return false;
            }

            char[] splitChars = new[] { '[', ']' };
            // The hardware id is the text between the first brackets of the camera's ParentPath;
            // for "Hardware[abc]/CameraFolder", splitting on '[' and ']' gives "Hardware", "abc"
            // and "/CameraFolder", and index 1 is "abc".
            string hardwareId = apiClient.GetItem($"Camera[{currentCameraItem.FQID.ObjectId.ToString()}]").ParentPath.Split(splitChars)[1];
            ConfigurationItem hardwareItem = apiClient.GetItem($"HardwareDriverSettings[{hardwareId}]");
            apiClient.Close();

            // Reads the first property of the first child whose key contains "DetectedModelName";
            // the result is null if no key matches.
            string detectedModelName = hardwareItem.Children[0].Properties.FirstOrDefault(p => p.Key.Contains("DetectedModelName"))?.Value;

            // A second failed match writes string.Empty into driverCommandString, which replaces
            // the value left by the first attempt.
            return !String.IsNullOrEmpty(detectedModelName) && TryFindCamDryCommandFromModelName(detectedModelName, out driverCommandString);
        }

        [Localizable(false)]
        private bool TryFindCamDryCommandFromModelName(string name, out string command)
        {
            // The substring checks are case-sensitive and run in order, so a name matching both
            // groups gets the first command; for example "Q6155-E" contains "Q61" and gets the
            // second command.
            if (name.Contains("Q86") || name.Contains("Q87"))
            {
                command = "CGI:GET:/telvonex-cgi/com/ptz.cgi?auxiliary=tt:Wiper%7CTimed";
                return true;
            }

            // "Q6315" needs its own check because it does not contain "Q61".
            if (name.Contains("Q61") || name.Contains("Q6315"))
            {
                command = "CGI:GET:/telvonex-cgi/com/ptz.cgi?auxiliary=speeddry";
                return true;
            }

            // The out parameter must be assigned on every path, so a failed match clears it.
            command = string.Empty;
            return false;
        }

        /// <summary>
        /// Called for each theme-changed message and reloads the icon; it returns null because no
        /// reply is sent.
        /// </summary>
        private object ThemeChangedIndicationHandler(Message message, FQID destination, FQID sender)
        {
            try
            {
                LoadIcon();
            }
            catch (Exception ex)
            {
                tracker.TrackException(ex);
            }

            return null;
        }

        private void LoadIcon()
        {
            // The light icon is used on the dark theme and the dark icon on any other theme.
            Icon = ClientControl.Instance.Theme.ThemeType == ThemeType.Dark
                ? Properties.Resources.CamDryLight_16x16
                : Properties.Resources.CamDryDark_16x16;
        }

        private void SetUpApplicationEventListeners()
        {
            // The filter limits this receiver to theme-changed messages.
            themeChangedReceiver = EnvironmentManager.Instance.RegisterReceiver(
                ThemeChangedIndicationHandler,
                new MessageIdFilter(MessageId.SmartClient.ThemeChangedIndication));
        }

        private void RemoveApplicationEventListeners()
        {
            EnvironmentManager.Instance.UnRegisterReceiver(themeChangedReceiver);
            themeChangedReceiver = null;
        }
    }
}
