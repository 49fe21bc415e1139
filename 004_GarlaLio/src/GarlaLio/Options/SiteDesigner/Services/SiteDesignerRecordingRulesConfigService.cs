/*
 * Turns the site design's continuous-recording schedules into VMS interval rules, one rule per
 * schedule. SetupRecordingRules finds the time profile named after each schedule.
 * SiteDesignerScheduleConfigService in this document creates those profiles, so it has to run
 * first. For each paired device whose VMS side is a hardware configuration item, GetCameraPaths
 * matches the design cameras on that schedule to the hardware's camera sub-items by channel
 * number. The collected paths become the device list of the rule's StartRecording action, paired
 * with a StopRecording end action.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GarlaLio.Options.SiteDesigner.Api;
using GarlaLio.Options.SiteDesigner.Services.Private;
using GarlaLio.Properties;
using VideoOS.ConfigurationAPI;

namespace GarlaLio.Options.SiteDesigner.Services
{
    [Localizable(false)]
    internal class SiteDesignerRecordingRulesConfigService : ISiteDesignerRecordingRulesConfigService
    {
        private readonly ConfigApiUtilityService configApiUtilityService;
        private readonly RulesConfigurationService rulesConfigService;

        /// <summary>
        /// Both helpers are built here, and the rules service is bound to the current server's id
        /// from the platform configuration.
        /// </summary>
        public SiteDesignerRecordingRulesConfigService()
        {
            var serverId = VideoOS.Platform.Configuration.Instance.ServerFQID.ServerId;
            configApiUtilityService = new ConfigApiUtilityService();
            rulesConfigService = new RulesConfigurationService(serverId);
        }

        public void SetupRecordingRules(List<PairedDevice> pairedDevices, List<SdSchedule> designSchedules)
        {
            // Get current paired cameras and selected schedules and create rules for each
            var ruleFolder = configApiUtilityService.GetServerSubFolderByItemType("RuleFolder");
            var timeProfiles = configApiUtilityService.GetAllTimeProfiles();
            var pairedCameras = GetPairedCameras(pairedDevices);
            foreach (var designSchedule in designSchedules)
            {
                // Get time profile by using name
                var timeProfile =
                    timeProfiles.FirstOrDefault(
                        c =>
                            configApiUtilityService.TryGetProperty(c, TimeProfileProperties.Name, out Property nameProp) &&
                            nameProp.Value == designSchedule.Name);

                // The name read here becomes the rule name. If it can't be read, the loop stops
                // with an exception, and rules already added for earlier schedules stay in place.
                if (!configApiUtilityService.TryGetProperty(timeProfile, TimeProfileProperties.Name,
                    out Property nameProperty))
                {
                    throw new Exception("Could not setup recording rule");
                }

                // Get camera paths
                var cameraPaths = new List<string>();
                foreach (var pairedDevice in pairedDevices)
                {
                    // A device whose VMS user data is not a configuration item adds no camera
                    // paths.
                    if (!(pairedDevice.Vms.UserData is ConfigurationItem hardwareItem)) continue;
                    var hardwareSubItems = configApiUtilityService.GetSubItemsForHardware(hardwareItem, false, "Camera");
                    var sdCameras = new List<SdCamera>();
                    // A single camera gives a one-element list. A multi-channel camera gives its
                    // cameras in their listed order, and GetCameraPaths treats that order as the
                    // channel number.
                    if (pairedDevice.Design is SdCamera sdCamera)
                    {
                        sdCameras.Add(sdCamera);
                    }
                    else if (pairedDevice.Design is SdMultiChannelCamera sdMultiChannelCamera)
                    {
                        sdCameras.AddRange(sdMultiChannelCamera.Cameras);
                    }

                    // Only continuous-recording assignments are turned into rules here, so motion
                    // schedules produce no paths.
                    cameraPaths.AddRange(
                        GetCameraPaths(designSchedule, sdCameras, hardwareSubItems, "continuous"));
                }

                // A schedule that no camera uses for continuous recording gets no rule.
                if (!cameraPaths.Any()) continue;
                var startAction = new RuleStartAction("StartRecording", null);
                // Paths are joined with ';'; for example, two cameras give "pathA;pathB", and one
                // action starts both.
                var startActionDeviceIds = $"{string.Join(";", cameraPaths)}";
                startAction.Parameters.Add("DeviceIds", startActionDeviceIds);
                var startActions = new List<RuleStartAction>
                {
                    startAction
                };

                var endAction = new RuleEndAction("StopRecording", null);
                var endActions = new List<RuleEndAction>
                {
                    endAction
                };

                // The rule is named after the time profile and bound to its path, so recording
                // starts and stops with the profile's periods; the other arguments are fixed
                // values.
                rulesConfigService.AddIntervalRule(ruleFolder, nameProperty.Value, Resources.SiteDesignerRuleDescription,
                    bool.FalseString,
                    bool.TrueString,
                    timeProfile.Path,
                    bool.FalseString,
                    null,
                    bool.FalseString,
                    null,
                    null,
                    bool.FalseString,
                    null,
                    startActions,
                    endActions);
            }
        }

        private List<SdCamera> GetPairedCameras(List<PairedDevice> pairedDevices)
        {
            var output = new List<SdCamera>();
            foreach (var device in pairedDevices)
            {
                if (device.Design is SdCamera sdCamera)
                {
                    output.Add(sdCamera);
                }

                if (device.Design is SdMultiChannelCamera sdMultiChannelCamera)
                {
                    output.AddRange(sdMultiChannelCamera.Cameras);
                }
            }

            return output;
        }

        /// <summary>
        /// Returns configuration paths for the cameras of one device whose recording setting of the
        /// given type points at the schedule, in the order the design lists them.
        /// </summary>
        private List<string> GetCameraPaths(SdSchedule sdSchedule, IEnumerable<SdCamera> sdCameras,
            List<ConfigurationItem> hardwareSubItems, string recordingType)
        {
            var sdFilteredCameras = new List<SdCamera>();
            // Any recordingType other than "motion" or "continuous" leaves the filter empty, and
            // the result is then an empty list.
            switch (recordingType)
            {
                case "motion":
                    sdFilteredCameras.AddRange(sdCameras.Where(c => c.Recording.Motion?.ScheduleId == sdSchedule.Id));
                    break;
                case "continuous":
                    sdFilteredCameras.AddRange(sdCameras.Where(c => c.Recording.Continuous?.ScheduleId == sdSchedule.Id));
                    break;
            }

            // Get actual cameras ordered by index of recording
            var pairedCameras = sdCameras.ToList();
            var filteredOrderedRecordedCameras = new List<ConfigurationItem>();
            foreach (var filteredSdCamera in sdFilteredCameras)
            {
                // A camera's position in the device's list must equal a sub-item's integer
                // "Channel" property. For example, with design cameras [A, B, C] and only B and C
                // on the schedule, the channel 1 and channel 2 sub-items are returned. A missing
                // or non-integer Channel, or no match, throws.
                var configItem = hardwareSubItems.FirstOrDefault(d => int.Parse(d.Properties.First(p => p.Key == "Channel").Value) == pairedCameras.IndexOf(filteredSdCamera));
                if (configItem == null) throw new Exception("Camera item not found.");
                filteredOrderedRecordedCameras.Add(configItem);
            }

            return filteredOrderedRecordedCameras.Select(c => c.Path).ToList();
        }
    }
}
