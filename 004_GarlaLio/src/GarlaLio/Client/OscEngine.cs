/*
 * Drives an OSC feature menu for one camera. It fetches a feature description from the device, or
 * from a JSON file beside the assembly, which takes precedence; it then reshapes the description
 * and hands it to a UI builder that produces a context menu. Clicking a menu item executes the
 * feature through the API service, which asks for user input: coordinate parameters are answered
 * by an image geometry picker window and all others by a parameter dialog. The picker, the pending
 * completion source and the last clicked feature are state shared between these handlers, and a
 * pick either completes the pending request or re-runs the last feature. Failures end up in
 * LastError and are announced through OnError, while a loaded description raises
 * OnDescriptionUpdated; until QueryFeaturesAsync has produced one, CreateContextMenu receives a
 * null description.
 */
using Telvonex.ApplicationTracking;
using Telvonex.LoggerRegistryConfig;
using Telvonex.Osc.Api;
using Telvonex.Osc.Data;
using Telvonex.Osc.UI;
using Telvonex.OptimizerCommon.DriverCommands;
using Telvonex.OptimizerCommon.Network;
using GarlaLio.Properties;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using VideoOS.Platform.Client;

namespace GarlaLio.Client
{
    internal class OscEngine : IDisposable
    {
        #region Private properties

        private readonly ITracker tracker;
        private readonly string deviceName;
        /// <summary>
        /// Wraps the supplied driver so the raw last reply stays readable. Both the API service
        /// calls and the picker use this one instance.
        /// </summary>
        private readonly OscDeviceDriver oscDeviceDriver;
        private readonly IApiService apiService;
        private readonly IUserInterfaceBuilder userInterfaceBuilder;
        /// <summary>
        /// Non-null only while a picker window is open, because FormClosed clears it. Whether it is
        /// set decides if a coordinate request is answered at once or opens a new window.
        /// </summary>
        private ImageGeometryPicker imageGeometryPicker;
        private FeatureGroup featureDescription;
        private FeatureGroup customFeatureGroup;
        private bool isInterconnectedDevice;
        /// <summary>
        /// Remembered on each menu click so that a coordinate pick with no pending request can run
        /// the same feature again.
        /// </summary>
        private Feature lastExcecutedFeature;
        /// <summary>
        /// Set when a coordinate request opens a picker. It is completed by the next pick or
        /// canceled when the picker closes, and cleared in both cases.
        /// </summary>
        private TaskCompletionSource<object> userInputTaskCompletionSource;
        private ImageViewerAddOn imageViewerAddOn;

        #endregion

        #region Private constants

        [Localizable(false)]
        private readonly string postinstalledGroupName = "postinst";

        [Localizable(false)]
        private readonly string customGroupName = "Optimizer";

        /// <summary>
        /// Searched for as a substring of the lowercased execute result. Any reply containing it,
        /// e.g. "Error: busy", counts as a failure.
        /// </summary>
        [Localizable(false)]
        private readonly string errorInResponse = "error";

        #endregion

        #region Public constructors

        /// <summary>
        /// Hooks the API service's input and change events and the builder's click event to this
        /// engine. The builder is set up to produce a compact menu that drops down to the left.
        /// </summary>
        public OscEngine(Telvonex.OptimizerCommon.Network.IDeviceDriver deviceDriver, ITracker tracker, string deviceName, bool isInterconnectedDevice = false)
        {
            this.tracker = tracker;
            this.deviceName = deviceName;
            this.isInterconnectedDevice = isInterconnectedDevice;
            this.oscDeviceDriver = new OscDeviceDriver(deviceDriver);
            this.apiService = new ApiService();
            this.apiService.OnUserInputNeeded += this.ApiService_OnUserInputNeeded;
            this.apiService.OnFeatureChanged += this.ApiService_OnFeatureChanged;
            this.userInterfaceBuilder = new UserInterfaceBuilder();
            this.userInterfaceBuilder.MenuSettings.CompactMenu = true;
            this.userInterfaceBuilder.MenuSettings.DropDownDirection = ToolStripDropDownDirection.Left;
            this.userInterfaceBuilder.ThemeProvider = new Forms.ThemeProvider();
            this.userInterfaceBuilder.OnFeatureClicked += this.UserInterfaceBuilder_OnFeatureClicked;
        }

        #endregion

        #region Public events

        public event EventHandler OnDescriptionUpdated;
        public event EventHandler OnError;

        #endregion

        #region Public properties

        public bool IsSupported { get; private set; }
        public string LastError { get; private set; }

        #endregion

        #region Public methods

        /// <summary>
        /// Releases only the picker window, if one is open.
        /// </summary>
        public void Dispose()
        {
            if (this.imageGeometryPicker != null)
            {
                this.imageGeometryPicker.Dispose();
                this.imageGeometryPicker = null;
            }
        }

        public void SetImageViewer(ImageViewerAddOn imageViewerAddOn)
        {
            if (imageViewerAddOn != this.imageViewerAddOn)
            {
                this.imageViewerAddOn = imageViewerAddOn;
            }
        }

        [Localizable(false)]
        public async Task QueryFeaturesAsync(CancellationToken ct)
        {
            // Cleared first so that a failed query leaves no stale description; after that, only a
            // local file can supply one.
            this.featureDescription = null;
            try
            {
                // Goes through the wrapper so that the raw reply is kept for the JSON error report
                // below.
                this.featureDescription = await this.apiService.RequestFeaturesAsync(this.oscDeviceDriver, "en-us", false, ct);
            }
            catch (DriverCommandException commandException)
            {
                // Invalid device and timeout return immediately, skipping the local file check and
                // leaving IsSupported unchanged. Request errors are tracked, unauthorized is
                // ignored, and other statuses are logged at debug level; these cases fall through
                // to the local file check.
                if (commandException.ResponseStatus == ResponseStatus.InvalidDevice ||
                    commandException.ResponseStatus == ResponseStatus.Timeout)
                {
                    return;
                }
                else if (commandException.ResponseStatus == ResponseStatus.RequestError)
                {
                    this.tracker.TrackEvent("Driver Command Error", "ErrorMessage", commandException.Message);
                }
                else if (commandException.ResponseStatus != ResponseStatus.Unauthorized)
                {
                    Log.Debug("Driver command error for " + this.deviceName + ": " + commandException.Message);
                }
            }
            catch (RequestFeaturesException requestFeaturesException)
            {
                // DeviceConfigurationFailed is not tracked; any other code is sent to the tracker
                // by name.
                if (requestFeaturesException.ErrorCode != ErrorCode.DeviceConfigurationFailed)
                {
                    this.tracker.TrackEvent("OSC Error Code", "ErrorCode", requestFeaturesException.ErrorCode.ToString());
                }
            }
            catch (JsonException jex)
            {
                // LastResponse holds the reply that failed to parse.
                this.tracker.TrackError("Malformed OSC description", jex, "Description: \"" + oscDeviceDriver?.LastResponse + "\"");
            }
            catch (DeviceDriverException ddex)
            {
                Log.Error("Failed query OSC features for " + this.deviceName + ": " + ddex.Message);
            }

            // Check for local description file.
            var localDescription = this.LoadDescriptionFromFile();
            // A local file replaces even a description fetched successfully from the device.
            if (localDescription != null)
            {
                this.featureDescription = localDescription;
            }

            // IsSupported is only ever set to true here, so a later failed query keeps an earlier
            // true value.
            if (this.featureDescription != null)
            {
                this.IsSupported = true;
                this.FlattenPostinstalledGroupStructure(this.featureDescription);
                this.customFeatureGroup = this.FindCustomFeatureGroup(this.featureDescription);
                this.OnDescriptionUpdated?.Invoke(this, EventArgs.Empty);
            }
        }

        public ContextMenuStrip CreateContextMenu(bool isAdmin)
        {
            return this.userInterfaceBuilder.CreateMenu(this.featureDescription, isAdmin);
        }

        public void NotifyFeaturesShown()
        {
            if (this.featureDescription != null)
            {
                // Not awaited; the task is handed to Track with the tracker and a label. It is
                // only started once a description exists.
                this.apiService.UpdateFeatureStatesAsync(this.oscDeviceDriver, this.featureDescription).Track(this.tracker, "Update Feature States");
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Acts only when the postinst group has exactly one subgroup and that subgroup is named
        /// Optimizer. Example: postinst { Optimizer { A, B } } becomes postinst { A, B }, while
        /// with two subgroups nothing changes. Features already in postinst stay ahead of the moved
        /// ones.
        /// </summary>
        private void FlattenPostinstalledGroupStructure(FeatureGroup featureGroup)
        {
            // Find the group "postinst".
            var postInstalledGroup = this.FindCustomFeatureGroup(featureGroup, this.postinstalledGroupName);

            // Check if "postinst" contains a child named "Optimizer"
            FeatureGroup postInstalledSubGroup = postInstalledGroup?.FeatureGroups?.FirstOrDefault();

            if (postInstalledGroup?.FeatureGroups?.Count == 1 && postInstalledSubGroup.Name.Equals(this.customGroupName))
            {
                // Move the features of the "Optimizer" group up into the "postinst" group
                postInstalledGroup.Features.AddRange(postInstalledSubGroup.Features);
                postInstalledGroup.FeatureGroups.Clear();
            }
        }

        /// <summary>
        /// Depth-first search that returns the first group, the root included, whose Name equals
        /// the given name, or the plugin's custom group id when name is null. Null child lists
        /// count as empty, and the result is null when nothing matches. The unresolved name is
        /// passed down so each level applies the same default.
        /// </summary>
        private FeatureGroup FindCustomFeatureGroup(FeatureGroup featureGroup, string name = null)
        {
            FeatureGroup result = null;
            var findName = name ?? OSCToolbarPluginDefinition.CustomFeatureGroupId;
            if (featureGroup.Name == findName)
            {
                return featureGroup;
            }

            foreach (var fg in featureGroup.FeatureGroups ?? Enumerable.Empty<FeatureGroup>())
            {
                result = this.FindCustomFeatureGroup(fg, name);
                if (result != null)
                {
                    break;
                }
            }

            return result;
        }

        [Localizable(false)]
        private async Task ExecuteFeatureAsync(Feature feature)
        {
            // Reset at the start so that OnError reflects only this run.
            this.LastError = null;
            this.imageGeometryPicker?.ShowProgress();
            try
            {
                var result = await this.apiService.ExecuteFeatureAsync(this.oscDeviceDriver, feature);

                if (result.ToLowerInvariant().Contains(this.errorInResponse))
                {
                    // Newlines are replaced with spaces so the reply fits on one message line.
                    this.LastError = string.Format("{0}: {1}", Resources.CameraResponseError, result.Replace('\n', ' '));
                }
                else
                {
                    this.tracker.TrackEvent("Executed Feature", "Name", feature.NiceName);
                }
            }
            catch (OperationCanceledException)
            {
                // Leaves LastError null, so a cancellation raises no error event.
                Log.Info("User canceled");
            }
            catch (NotImplementedException nie)
            {
                this.tracker.TrackEvent("Feature not supported", "Reason", nie.Message);
                this.LastError = string.Format(Resources.NotSupportedFeature, feature.NiceName, Resources.ProductName);
            }
            catch (Exception ex)
            {
                this.LastError = Resources.SendCommandError + Environment.NewLine + ex.Message;
            }
            finally
            {
                if (this.imageGeometryPicker != null)
                {
                    // Slow the close down to not look terrible.
                    await Task.Delay(TimeSpan.FromSeconds(0.5));
                    // The field is read again after the delay because the window may have closed
                    // meanwhile, which sets it to null.
                    this.imageGeometryPicker?.HideProgress();
                }
            }

            if (!string.IsNullOrEmpty(this.LastError))
            {
                Log.Error("Command error for " + this.deviceName + ". " + this.LastError);

                // The camera is connected to an interconnect device (encoder) with outgoing
                // connections (speaker) which are not running The connections are temporary
                // disabled with error message "Error processing message. Device query did not
                // complete successfully on some connections.". We don't want to show an error
                // messagebox in this case, logging the error should be enough.
                if (!this.isInterconnectedDevice || !this.LastError.Contains("Error processing message"))
                {
                    this.OnError?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        [Localizable(false)]
        private FeatureGroup LoadDescriptionFromFile()
        {
            // Returns the first *.json file in the assembly folder that parses; a file that throws
            // is logged and skipped. Files are taken in Directory.GetFiles order, which is not
            // guaranteed to be sorted.
            foreach (var jsonFile in Directory.GetFiles(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "*.json"))
            {
                FeatureGroup featureGroup;
                try
                {
                    var fileContent = File.ReadAllText(jsonFile);
                    featureGroup = new FeatureGroup();
                    // A top-level array becomes the children of a new unnamed root, and a single
                    // object becomes its only child. An object that deserializes to null still
                    // returns the root, without children assigned.
                    if (fileContent.StartsWith("["))
                    {
                        featureGroup.FeatureGroups = JsonConvert.DeserializeObject<List<FeatureGroup>>(fileContent);
                    }
                    else
                    {
                        var singleFeatureGroup = JsonConvert.DeserializeObject<FeatureGroup>(fileContent);
                        if (singleFeatureGroup != null)
                        {
                            featureGroup.FeatureGroups = new List<FeatureGroup> { singleFeatureGroup };
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Error("Failed to load description from file", ex);
                    continue;
                }

                return featureGroup;
            }

            return null;
        }

        [Localizable(false)]
        private void OpenImageGeometryPicker(string parameterName = null)
        {
            var message = Resources.ClickCoordinateMessage;
            if (!string.IsNullOrEmpty(parameterName))
            {
                // Example: a parameter named Center gives the prompt followed by " (Center)".
                message += " (" + parameterName + ")";
            }

            // Overwrites the picker field; the only caller reaches this when the field is null.
            this.imageGeometryPicker = new ImageGeometryPicker(message, this.imageViewerAddOn, this.tracker, this.oscDeviceDriver);
            this.imageGeometryPicker.FormClosed += this.ImageGeometryPicker_FormClosed;
            this.imageGeometryPicker.OnNewCoordinatePicked += this.ImageGeometryPicker_OnNewCoordinatePicked;
            this.imageGeometryPicker.Show();
        }

        /// <summary>
        /// Compares the input with the first named argument of the first custom attribute on each
        /// enum field, returning that field's value on a match. Otherwise it falls back to
        /// case-sensitive enum-name parsing, and if that also fails it returns the default value.
        /// </summary>
        private ParameterType ParseParameterType(string value)
        {
            foreach (var pt in typeof(ParameterType).GetFields())
            {
                var attributes = pt.CustomAttributes;
                if (attributes != null && attributes.Count() > 0)
                {
                    var binaryName = attributes.First().NamedArguments.First().TypedValue.Value as string;
                    if (binaryName == value)
                    {
                        return (ParameterType)Enum.Parse(typeof(ParameterType), pt.Name);
                    }
                }
            }

            Enum.TryParse(value, out ParameterType resultType);
            return resultType;
        }

        #endregion

        #region Event handlers

        private void UserInterfaceBuilder_OnFeatureClicked(object sender, EventArgs e)
        {
            // Only menu items tagged with a Feature trigger execution.
            if ((sender as ToolStripMenuItem)?.Tag is Feature feature)
            {
                if (this.imageGeometryPicker != null)
                {
                    // Closing raises FormClosed, which cancels any pending coordinate request and
                    // clears the picker field before the new run starts.
                    this.imageGeometryPicker.Close();
                }

                this.lastExcecutedFeature = feature;
                // Not awaited; failures are handed to Track.
                this.ExecuteFeatureAsync(feature).Track(this.tracker, "Execute Feature");
            }
        }

        private void ApiService_OnUserInputNeeded(object sender, UserInputNeededEventArgs e)
        {
            // Coordinates are answered from the open picker's current point as [X, Y]. With no
            // picker open, the completion source is stored and a picker opened, so the next pick
            // completes it.
            if (this.ParseParameterType(e.UserInputInfo.Parameter.Type) == ParameterType.Coordinate)
            {
                if (this.imageGeometryPicker != null)
                {
                    e.TaskCompletionSource.SetResult(new double[] { this.imageGeometryPicker.PickedCoordinate.X, this.imageGeometryPicker.PickedCoordinate.Y });
                }
                else
                {
                    this.userInputTaskCompletionSource = e.TaskCompletionSource;
                    this.OpenImageGeometryPicker(e.UserInputInfo.Parameter.NiceName);
                }

                return;
            }

            // Confirming the dialog completes the request with the entered value; dismissing it
            // cancels the request.
            if (this.userInterfaceBuilder.ShowParameterDialog(e.UserInputInfo, out var result))
            {
                e.TaskCompletionSource.SetResult(result);
            }
            else
            {
                e.TaskCompletionSource.SetCanceled();
            }
        }

        private void ImageGeometryPicker_OnNewCoordinatePicked(object sender, EventArgs e)
        {
            this.imageGeometryPicker?.ShowProgress();
            // A pending request is completed once and then cleared. With none pending, the last
            // clicked feature runs again, and its coordinate request is answered from this
            // picker's new point.
            if (this.userInputTaskCompletionSource != null)
            {
                this.userInputTaskCompletionSource?.TrySetResult(new double[] { this.imageGeometryPicker.PickedCoordinate.X, this.imageGeometryPicker.PickedCoordinate.Y });
                this.userInputTaskCompletionSource = null;
            }
            else
            {
                this.ExecuteFeatureAsync(this.lastExcecutedFeature).Track(this.tracker, "Execute Feature");
            }
        }

        private void ImageGeometryPicker_FormClosed(object sender, FormClosedEventArgs e)
        {
            try
            {
                // Cancels any request still waiting, so its awaiter sees a canceled task. Clearing
                // the picker makes the next coordinate request open a fresh window.
                this.userInputTaskCompletionSource?.TrySetCanceled();
                this.userInputTaskCompletionSource = null;
                this.imageGeometryPicker = null;
            }
            catch (Exception ex)
            {
                this.tracker.TrackException(ex);
            }
        }

        private void ApiService_OnFeatureChanged(object sender, FeatureChangedEventArgs e)
        {
            // The menu is updated first. Then each parameter whose current state finished loading
            // with an error is logged; parameters without a state are skipped.
            this.userInterfaceBuilder.UpdateFeature(e.Feature);

            var errorStates = e.Feature.Parameters
                .Where(p => p.CurrentState != null)
                .Select(p => p.CurrentState)
                .Where(s => s.LoadingStatus == LoadingStatus.Error);

            foreach (var errorState in errorStates)
            {
                Log.Error("Error getting state for feature '" + e.Feature.Name + "': " + errorState.ErrorInfo);
            }
        }
        #endregion
    }
}
