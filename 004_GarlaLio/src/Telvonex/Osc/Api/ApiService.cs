/*
 * Builds JSON commands for the device's control endpoint, sends them through the IDeviceDriver
 * passed to each call, and turns the replies into feature data or exceptions. GetCapabilitiesAsync
 * maps the highest supported API version to OscCapability flags, and RequestFeaturesAsync uses
 * those flags to choose both the request it sends and the shape it parses back.
 * ExecuteFeatureAsync turns a Feature into a GET or POST request, asking the UI for values through
 * OnUserInputNeeded and awaiting the answer. UpdateFeatureStatesAsync queries the toggle state of
 * every feature in a group tree at once and reports each step through OnFeatureChanged. Error
 * objects in replies become RequestFeaturesException; replies that can't be read become
 * ApiException.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Osc.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Telvonex.Osc.Api
{
    [Localizable(false)]
    public class ApiService : IApiService
    {
        /// <summary>
        /// Relative path that every management command in this class posts to; feature execution
        /// and state queries use URLs taken from the feature data instead.
        /// </summary>
        private readonly string oscEndPoint = "local/telvonex-onscreencontrols/onscreencontrols.cgi";

        /// <summary>
        /// Must have a handler before executing any feature with a Range, MultiOptions, String or
        /// Coordinate parameter; the handler answers by completing the event's
        /// TaskCompletionSource.
        /// </summary>
        public event EventHandler<UserInputNeededEventArgs> OnUserInputNeeded;
        /// <summary>
        /// Raised without a null check in UpdateFeatureStateAsync, which is why
        /// UpdateFeatureStatesAsync refuses to start without a handler.
        /// </summary>
        public event EventHandler<FeatureChangedEventArgs> OnFeatureChanged;

        #region Public
        public async Task<FeatureGroup> RequestFeaturesAsync(IDeviceDriver deviceDriver, string locale, bool includeDisabledFeatures = false, CancellationToken ct = default(CancellationToken))
        {
            if (deviceDriver == null)
            {
                throw new Exception("No device driver");
            }
            // Capabilities are fetched on every call, so each request costs two round trips to the
            // device.
            OscCapability capabilities = await GetCapabilitiesAsync(deviceDriver, ct);
            string jsonRequestData = GetFeaturesJsonRequestData(capabilities, includeDisabledFeatures, locale);
            string response = await deviceDriver.SendPostCommandAsync(oscEndPoint, jsonRequestData, ct);
            // The same capability flags that shaped the request decide how the reply is parsed;
            // mixing them would parse the wrong JSON shape.
            return GetFeatureGroupFromResponse(capabilities, locale, response);
        }

        public async Task UpdateFeatureStatesAsync(IDeviceDriver deviceDriver, FeatureGroup featureGroup)
        {
            if (OnFeatureChanged == null)
            {
                throw new Exception("OnFeatureChanged not assigned");
            }
            if (featureGroup == null)
            {
                throw new ArgumentNullException(nameof(featureGroup));
            }
            // One task per feature found anywhere in the tree, all running at once;
            // UpdateFeatureStateAsync catches the errors from its device call and parsing, so one
            // failing feature doesn't stop the others.
            List<Task> taskList = new List<Task>();
            foreach (Feature feature in GetAllFeatures(featureGroup))
            {
                taskList.Add(UpdateFeatureStateAsync(deviceDriver, feature));
            }
            await Task.WhenAll(taskList);
        }

        /// <summary>
        /// Highest listed version decides the flags: for example versions 1.0 and 1.2 give 1.2,
        /// which is at least 1.1 but below 1.3, so only ListDisabledFeatureGroups is returned.
        /// </summary>
        public async Task<OscCapability> GetCapabilitiesAsync(IDeviceDriver deviceDriver, CancellationToken ct = default(CancellationToken))
        {
            string data = "{" +
                          "\"apiVersion\": \"1.0\"," +
                          $"\"context\": \"OSC SDK\"," +
                          "\"method\": \"getSupportedVersions\"," +
                          "\"params\": {}" +
                          "}";
            string response = await deviceDriver.SendPostCommandAsync(oscEndPoint, data, ct);

            // A null or empty reply is read as a device without this API and yields None instead
            // of an exception.
            if (string.IsNullOrEmpty(response))
            {
                return OscCapability.None;
            }

            RequestApiVersionsResponse parsedResponse = JsonConvert.DeserializeObject<RequestApiVersionsResponse>(response);
            // An error object in the reply is reported before the version list is checked, so the
            // device's own message reaches the caller.
            if (parsedResponse?.Error != null)
            {
                throw new RequestFeaturesException(parsedResponse.Error);
            }
            if (parsedResponse?.Data?.ApiVersions == null)
            {
                throw new ApiException("Could not find Api version.");
            }

            Version latestVersion = parsedResponse.Data.ApiVersions.Max(v => v);
            if (latestVersion >= new Version(1, 3))
            {
                return OscCapability.ListDisabledFeatureGroups | OscCapability.DisableFeatureGroup;
            }
            if (latestVersion >= new Version(1, 1))
            {
                return OscCapability.ListDisabledFeatureGroups;
            }
            return OscCapability.Basic;
        }

        /// <summary>
        /// Enable and disable send an apiVersion 1.3 request but do not check the
        /// DisableFeatureGroup capability themselves.
        /// </summary>
        public async Task EnableFeatureGroupAsync(IDeviceDriver deviceDriver, FeatureGroup featureGroup, CancellationToken ct = default(CancellationToken))
        {
            string apiCommand = "enableFeature";
            string data = GetToggleJsonRequestData(apiCommand, featureGroup.Name);
            await SendPostCommandAndThrowOnErrorAsync(deviceDriver, data, apiCommand, ct);
        }

        public async Task DisableFeatureGroupAsync(IDeviceDriver deviceDriver, FeatureGroup featureGroup, CancellationToken ct = default(CancellationToken))
        {
            string apiCommand = "disableFeature";
            string data = GetToggleJsonRequestData(apiCommand, featureGroup.Name);
            await SendPostCommandAndThrowOnErrorAsync(deviceDriver, data, apiCommand, ct);
        }

        public async Task AddFeatureGroupAsync(IDeviceDriver deviceDriver, FeatureGroup featureGroup, CancellationToken ct = default(CancellationToken))
        {
            // The whole group, including nested features and groups, is serialized with its
            // JsonProperty names into the featureDescription parameter.
            string featureGroupJson = JsonConvert.SerializeObject(featureGroup);
            string apiCommand = "addFeatures";

            string data = "{" +
                          "\"apiVersion\": \"1.0\"," +
                          $"\"context\": \"OSC SDK\"," +
                          $"\"method\": \"{apiCommand}\"," +
                          "\"params\": {" +
                          "\"locale\": \"en-us\"," +
                          $"\"language\": \"English\"," +
                          $"\"featureDescription\": {featureGroupJson}" +
                          "}" +
                          "}";

            await SendPostCommandAndThrowOnErrorAsync(deviceDriver, data, apiCommand, ct);
        }

        /// <summary>
        /// Only the group's name is sent; JsonConvert.ToString quotes and escapes it, and a null
        /// name is sent as an empty string.
        /// </summary>
        public async Task RemoveFeatureGroupAsync(IDeviceDriver deviceDriver, FeatureGroup featureGroup, CancellationToken ct = default(CancellationToken))
        {
            string apiCommand = "removeFeatures";
            string data = "{" +
                          "\"apiVersion\": \"1.0\"," +
                          $"\"context\": \"OSC SDK\"," +
                          $"\"method\": \"{apiCommand}\"," +
                          "\"params\": {" +
                          "\"locale\": \"en-us\"," +
                          "\"name\": " + JsonConvert.ToString(featureGroup.Name ?? string.Empty) +
                          "}" +
                          "}";

            await SendPostCommandAndThrowOnErrorAsync(deviceDriver, data, apiCommand, ct);
        }

        /// <summary>
        /// Returns the device's raw reply text; nothing here parses it.
        /// </summary>
        public async Task<string> ExecuteFeatureAsync(IDeviceDriver deviceDriver, Feature feature, CancellationToken ct = default(CancellationToken))
        {
            if (deviceDriver == null)
            {
                throw new Exception("No device driver");
            }
            string command;

            // GET requests carry their values in the path and query, POST requests in a JSON body
            // built from the feature's template.
            if (feature.RequestType == RequestType.GET)
            {
                CommandData commandData = await CreateGetCommandAsync(feature);
                command = await deviceDriver.SendGetCommandAsync(commandData.Path, commandData.Query, ct);
            }
            else if (feature.RequestType == RequestType.POST)
            {
                CommandData commandData = await CreatePostCommandAsync(feature);
                command = await deviceDriver.SendPostCommandAsync(commandData.Path, commandData.PostData, ct);
            }
            else
            {
                throw new ArgumentException(string.Format("Request type not supported: {0}", feature.RequestType));
            }

            return command;
        }
        #endregion

        private FeatureGroup GetFeatureGroupFromResponse(OscCapability capabilities, string locale, string json)
        {
            // Only an exact empty string returns null here.
            if (json == string.Empty)
            {
                return null;
            }
            RequestAllFeaturesResponse parsedResponse;
            // With ListDisabledFeatureGroups the reply's data is a map keyed by locale, so the
            // requested locale is picked out here; a locale missing from that map is reported as
            // ErrorCode.InvalidLocale.
            if (capabilities.HasFlag(OscCapability.ListDisabledFeatureGroups))
            {
                parsedResponse = JsonConvert.DeserializeObject<RequestAllFeaturesResponse>(json);
                if (parsedResponse?.Error != null)
                {
                    throw new RequestFeaturesException(parsedResponse.Error);
                }
                if (parsedResponse?.Data == null)
                {
                    throw new ApiException(json);
                }
                if (parsedResponse.Data.ContainsKey(locale))
                {
                    return parsedResponse.Data[locale];
                }
                throw new RequestFeaturesException(new Error { Code = ErrorCode.InvalidLocale, Message = "The given locale is not supported." });
            }
            // Older devices reply with a single feature description already in the locale that the
            // request named.
            RequestFeaturesResponse allFeaturesResponse = JsonConvert.DeserializeObject<RequestFeaturesResponse>(json);
            if (allFeaturesResponse?.Error != null)
            {
                throw new RequestFeaturesException(allFeaturesResponse.Error);
            }
            if (allFeaturesResponse?.Data == null)
            {
                throw new ApiException(json);
            }
            return allFeaturesResponse.Data.FeatureDescription;
        }

        /// <summary>
        /// Send post command and throw exception on error and incorrect response
        /// </summary>
        /// <param name="deviceDriver"></param>
        /// <param name="jsonRequestData"></param>
        /// <param name="method"></param>
        /// <param name="ct"></param>
        /// <returns></returns>
        private async Task SendPostCommandAndThrowOnErrorAsync(IDeviceDriver deviceDriver, string jsonRequestData, string method, CancellationToken ct = default(CancellationToken))
        {
            // The echoed method name is checked before the error object, so a reply lacking the
            // method throws ApiException even when it carries an error.
            string response = await deviceDriver.SendPostCommandAsync(oscEndPoint, jsonRequestData, ct);
            BaseResponse parsedResponse = JsonConvert.DeserializeObject<BaseResponse>(response);
            if (parsedResponse?.Method == null || parsedResponse.Method != method)
            {
                throw new ApiException(response);
            }
            if (parsedResponse?.Error != null)
            {
                throw new RequestFeaturesException(parsedResponse.Error);
            }
        }

        private string GetFeaturesJsonRequestData(OscCapability capabilities, bool includeDisabledFeatures, string locale = "")
        {
            if (capabilities.HasFlag(OscCapability.ListDisabledFeatureGroups))
            {
                string includeDisabled = includeDisabledFeatures ? "true" : "false";
                // The newer form sends no locale because the reply holds every locale; the locale
                // is chosen later in GetFeatureGroupFromResponse.
                string jsonParams = "{\"showDisabled\":" + includeDisabled + ",\"featureDescriptionVersion\":3}";
                return "{" +
                   "\"apiVersion\": \"1.1\"," +
                   $"\"context\": \"OSC SDK\"," +
                   "\"method\": \"getAllFeatures\"," +
                   $"\"params\": {jsonParams}" +
                   "}";
            }
            else
            {
                // JsonConvert.ToString yields a quoted, escaped literal, for example en-us becomes
                // "en-us" with the quotes included.
                string jsonParams = "{\"locale\":" + JsonConvert.ToString(locale ?? string.Empty) + ",\"acceptLocaleMismatch\":false}";
                return "{" +
                   "\"apiVersion\": \"1.0\"," +
                   $"\"context\": \"OSC SDK\"," +
                   "\"method\": \"features\"," +
                   $"\"params\": {jsonParams}" +
                   "}";
            }
        }

        /// <summary>
        /// Shared body for enableFeature and disableFeature; only the method name differs.
        /// </summary>
        private string GetToggleJsonRequestData(string method, string featureName)
        {
            return "{" +
                   "\"apiVersion\": \"1.3\"," +
                   $"\"context\": \"OSC SDK\"," +
                   $"\"method\": \"{method}\"," +
                   "\"params\": {" +
                   "\"name\": " + JsonConvert.ToString(featureName ?? string.Empty) +
                   "}" +
                   "}";
        }

        private async Task<CommandData> CreateGetCommandAsync(Feature feature)
        {
            ThrowIfUnsupported(feature);
            string request = feature.RequestURL;
            FindPathAndQuery(request, out string path, out string query);

            // Each parameter is replaced in order. A value that contains a later "{Name}" in the
            // path would be replaced again.
            foreach (Parameter parameter in feature.Parameters)
            {
                string value;

                // Type is stored as description text, so it is parsed back to the enum;
                // user-facing types ask the UI, while a toggle sends the state after the last
                // known one.
                switch (EnumHelper.ParseFromDescription<ParameterType>(parameter.Type))
                {
                    case ParameterType.Range:
                    case ParameterType.MultiOptions:
                    case ParameterType.String:
                    case ParameterType.Coordinate:
                        value = await GetParameterValueFromUserAsync(feature, parameter);
                        break;
                    case ParameterType.ToggleState:
                        value = parameter.CurrentState.NextState.Value;
                        break;
                    default:
                        throw new Exception("Unsupported parameter type: " + parameter.Type);
                }

                // Every occurrence of the placeholder is replaced. Values in the query are escaped
                // as data so reserved characters stay part of the value.
                path = path.Replace("{" + parameter.Name + "}", value);
                // FindPathAndQuery escaped the whole query, turning "{Name}" into "%7BName%7D", so
                // the placeholder is searched for in that escaped form; for example "a={Level}" is
                // held as "a=%7BLevel%7D" before the value goes in.
                query = query.Replace(Uri.EscapeUriString("{" + parameter.Name + "}"), Uri.EscapeDataString(value ?? string.Empty));
            }
            return new CommandData(path, query, string.Empty);
        }

        private void FindPathAndQuery(string url, out string path, out string query)
        {
            // A leading slash is dropped and the string is split at the first "?". For example,
            // "/telvonex-cgi/x.cgi?a=1" gives path "telvonex-cgi/x.cgi" and query "a=1".
            Match match = Regex.Match(url,
                        @"/?([^\?]+)\??([^\?]*)?");
            if (!match.Success)
            {
                throw new ArgumentException("Invalid Request URL");
            }
            path = match.Groups[1].Value;
            // Escaping here is what makes the placeholders in the query appear in escaped form to
            // CreateGetCommandAsync.
            query = Uri.EscapeUriString(match.Groups[2].Value);
        }

        /// <summary>
        /// Builds a list parallel to feature.Parameters so each position still matches the digit
        /// that names it in the JSON template.
        /// </summary>
        private async Task<CommandData> CreatePostCommandAsync(Feature feature)
        {
            ThrowIfUnsupported(feature);

            List<Parameter> updatedParameterList = new List<Parameter>();
            foreach (Parameter parameter in feature.Parameters)
            {
                ParameterType type = EnumHelper.ParseFromDescription<ParameterType>(parameter.Type);
                switch (type)
                {
                    case ParameterType.Range:
                    case ParameterType.MultiOptions:
                    case ParameterType.String:
                    case ParameterType.Coordinate:
                        // User-supplied values become Fixed parameters that keep the original key
                        // and JSON format, so BuildJsonParam can write them.
                        updatedParameterList.Add(new Parameter(ParameterType.Fixed)
                        {
                            Key = parameter.Key,
                            Value = await GetParameterValueFromUserAsync(feature, parameter),
                            JsonVariableFormat = parameter.JsonVariableFormat,
                        });
                        break;
                    case ParameterType.ToggleState:
                        // No JsonVariableFormat is copied, so the toggle value is always written
                        // as a quoted JSON string.
                        updatedParameterList.Add(new Parameter(ParameterType.Fixed)
                        {
                            Key = parameter.Key,
                            Value = parameter.CurrentState.NextState.Value,
                        });
                        break;
                    default:
                        // Other types, such as Context, Fixed or KeyOnly, pass through unchanged
                        // and are handled by BuildJsonParam.
                        updatedParameterList.Add(parameter);
                        break;
                }
            }

            Parameter[] updatedParameters = updatedParameterList.ToArray();

            // Every digit 1 to 9 anywhere in the template is replaced by the parameter at that
            // position minus one; for example "{1,2}" with parameters keyed a and b gives {"a":
            // …,"b": …}. Digit 0 is left alone, and a digit above the parameter count throws.
            string replacedString = Regex.Replace(feature.JsonTemplate, @"([1-9])", m =>
            {
                return BuildJsonParam(updatedParameters[int.Parse(m.Value) - 1]);
            });
            return new CommandData(feature.RequestURL, string.Empty, replacedString);

        }

        /// <summary>
        /// The UI gets the feature's name and info with their first letters capitalized, and a full
        /// stop is added after the info.
        /// </summary>
        private async Task<string> GetParameterValueFromUserAsync(Feature feature, Parameter parameter)
        {
            UserInputInfo userInputInfo = new UserInputInfo(char.ToUpper(feature.NiceName[0]) + feature.NiceName.Substring(1),
                                                            char.ToUpper(feature.Info[0]) + feature.Info.Substring(1) + ".",
                                                            parameter);
            if (OnUserInputNeeded == null)
            {
                throw new Exception("User parameter callback not set");
            }
            UserInputNeededEventArgs eventArgs = new UserInputNeededEventArgs(userInputInfo);
            // The handler runs synchronously here; the method then waits until the handler, or
            // code it hands off to, sets a result on the task, and waits for as long as no result
            // is set.
            OnUserInputNeeded(this, eventArgs);
            object parameterValue = await eventArgs.TaskCompletionSource.Task;
            //Certain data types require additional implicit conversions before passing back.
            switch (parameterValue)
            {
                // A coordinate pair is written with three decimals in invariant culture, for
                // example 1.5 and 2 become "[1.500,2.000]".
                case double[] coordinitates:
                    return string.Format(CultureInfo.InvariantCulture, "[{0:0.000},{1:0.000}]", coordinitates[0], coordinitates[1]);
            }
            // Any other answer is sent as its ToString text, and a null answer stays null.
            return parameterValue?.ToString();

        }

        /// <summary>
        /// Only the first ToggleState parameter of a feature is tracked; features without one, or
        /// whose toggle has no current state info, are left untouched.
        /// </summary>
        private async Task UpdateFeatureStateAsync(IDeviceDriver deviceDriver, Feature feature)
        {
            Parameter parameter = feature.Parameters.FirstOrDefault(p => EnumHelper.IsEqual(p.Type, ParameterType.ToggleState));
            if (parameter?.CurrentState == null)
            {
                return;
            }
            CurrentStateInfo currentState = parameter?.CurrentState;
            try
            {
                // The status shows Updating when a good state is being refreshed and Loading
                // otherwise.
                currentState.ErrorInfo = string.Empty;
                // After a good state it shows Updating, and otherwise Loading. The UI is
                // told before the slow device call.
                currentState.LoadingStatus = currentState.LoadingStatus == LoadingStatus.Ok ? LoadingStatus.Updating : LoadingStatus.Loading;
                OnFeatureChanged(this, new FeatureChangedEventArgs(feature));

                // Next state is derived only after a successful read, so it always follows the
                // state actually seen on the device.
                currentState.LastKnownState = await GetCurrentStateAsync(deviceDriver, currentState);
                currentState.LoadingStatus = LoadingStatus.Ok;
                currentState.NextState = GetNextParameterState(currentState);
                OnFeatureChanged(this, new FeatureChangedEventArgs(feature));
            }
            catch (Exception e)
            {
                // On any failure the next state falls back to the first listed state, and the
                // message is kept for display.
                currentState.NextState = currentState.States.FirstOrDefault();
                currentState.ErrorInfo = e.Message;
                currentState.LoadingStatus = LoadingStatus.Error;
                OnFeatureChanged(this, new FeatureChangedEventArgs(feature));
            }
        }

        /// <summary>
        /// Get current state from device.
        /// </summary>
        /// <param name="deviceDriver"></param>
        /// <param name="currentStateInfo"></param>
        /// <returns>Matched state compared to those provided</returns>
        private async Task<ParameterState> GetCurrentStateAsync(IDeviceDriver deviceDriver, CurrentStateInfo currentStateInfo)
        {
            // Request type and payload are compared as exact, case-sensitive strings; a POST with
            // any payload other than "JSON" falls through to the unsupported-type exception.
            if (currentStateInfo.RequestType == "POST" && currentStateInfo.RequestPayload == "JSON")
            {
                string response = await deviceDriver.SendPostCommandAsync(currentStateInfo.Url, currentStateInfo.Body);
                if (response != null)
                {
                    JObject resultObject = JObject.Parse(response);
                    foreach (ParameterState state in currentStateInfo.States)
                    {
                        // States are tried in list order, and the first one whose Path selects a
                        // JSON value equal to its Match wins.
                        if (resultObject.SelectToken(state.Path) is JValue valueToken)
                        {
                            if (valueToken.Value.Equals(state.Match))
                            {
                                return state;
                            }
                        }
                    }
                }
            }
            else if (currentStateInfo.RequestType == "GET")
            {
                // The state URL is split the same way as a feature URL, so the query is escaped
                // the same way too.
                FindPathAndQuery(currentStateInfo.Url, out string path, out string query);
                string response = await deviceDriver.SendGetCommandAsync(path, query);
                if (response != null)
                {
                    foreach (ParameterState state in currentStateInfo.States)
                    {
                        // This is a plain substring test on the whole reply, so list order
                        // matters: with Match values "1" and "10", a reply containing "10" matches
                        // whichever of them is listed first.
                        if (response.Contains(state.Match.ToString()))
                        {
                            return state;
                        }
                    }
                }
            }

            else
            {
                throw new Exception("Unsupported request type to get current state: " + currentStateInfo.RequestType);
            }
            // Reached when the reply is null or no state matches.
            throw new Exception("Failed to match current state from response");
        }

        /// <summary>
        /// Get next expected state in enum.
        /// </summary>
        /// <param name="currentStateInfo"></param>
        /// <returns>Next state</returns>
        private ParameterState GetNextParameterState(CurrentStateInfo currentStateInfo)
        {
            //Return next item in enum or 0 if last
            int index = currentStateInfo.States.FindIndex(s => s == currentStateInfo.LastKnownState);
            // Moves cyclically: with three states and the last one current, (2+1)%3 gives 0. A
            // state not in the list gives index -1 and so the first state, and an empty list makes
            // the modulo throw.
            return currentStateInfo.States[(index + 1) % currentStateInfo.States.Count];
        }

        /// <summary>
        /// Recursively find all features
        /// </summary>
        /// <param name="featureGroup"></param>

        private List<Feature> GetAllFeatures(FeatureGroup featureGroup)
        {
            // Order is depth-first: a group's own features come before those of its subgroups.
            List<Feature> retVal = new List<Feature>();
            if (featureGroup?.Features != null)
            {
                retVal.AddRange(featureGroup.Features);
            }
            if (featureGroup.FeatureGroups != null)
            {
                foreach (FeatureGroup group in featureGroup.FeatureGroups)
                {
                    retVal.AddRange(GetAllFeatures(group));
                }
            }
            return retVal;
        }

        /// <summary>
        /// Features that expect a response are rejected, and POST features must use a JSON payload;
        /// GET features pass whatever their payload.
        /// </summary>
        private void ThrowIfUnsupported(Feature feature)
        {
            if (feature.Response)
            {
                throw new NotImplementedException("Response is not supported");
            }

            if (feature.RequestType == RequestType.POST && feature.RequestPayload != RequestPayload.JSON)
            {
                throw new NotImplementedException("Only JSON payload is supported for POST requests");
            }
        }

        /// <summary>
        /// Produces one "key": value fragment for the template; KeyOnly writes just the quoted key.
        /// </summary>
        private string BuildJsonParam(Parameter parameter)
        {
            string jsonParam = $"\"{parameter.Key}\"";
            switch (EnumHelper.ParseFromDescription<ParameterType>(parameter.Type))
            {
                case ParameterType.Context:
                    jsonParam += ": \"GarlaLioClient\"";
                    break;
                case ParameterType.Fixed:
                    jsonParam += BuildValueFromString(parameter.JsonVariableFormat, parameter.Value);
                    break;
                case ParameterType.KeyOnly:
                    break;
                default:
                    throw new NotImplementedException($"Parameter type: '{parameter.Type}' is not supported (POST JSON).");
            }
            return jsonParam;
        }
        

        private string BuildValueFromString(JsonVariableFormat? format, string value)
        {
            // Formats other than String and ObjectString are inserted as raw text, so "5" gives :
            // 5.
            if (format.HasValue && format != JsonVariableFormat.String && format != JsonVariableFormat.ObjectString)
            {
                return $": {value}";
            }
            // With no format, or a string format, the value is quoted and escaped, for example a"b
            // gives : "a\"b".
            return ": " + JsonConvert.ToString(value ?? string.Empty);
        }
    }
}
