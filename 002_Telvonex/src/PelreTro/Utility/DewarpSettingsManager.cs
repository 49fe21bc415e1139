/*
 * Loads and saves the dewarp plugin's global display, snapshot and operator-control settings
 * through the platform's options configuration. The values live in static properties that the rest
 * of the plugin reads. Load fills them from a user-specific block, and tries a legacy block only
 * when that user-specific block is absent. It then applies the operator-control flag from a
 * server-wide block and reports every value to the tracker. Save splits them the other way:
 * everything but operator control goes to the user-specific block, operator control alone goes to
 * the server-wide block, and the legacy block is never written. The initializer defaults stand
 * until Load runs, and also for any block that is missing or fails to parse.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Tracking;
using static PelreTro.VideoDewarpDefinition;
using PelreTro.Option;

namespace PelreTro.Utility
{
    static class DewarpSettingsManager
    {
        /// <summary>
        /// The default of 50 holds until Load finds a stored value; the same pattern applies to
        /// every property below.
        /// </summary>
        public static int GlobalJoystickSensitivity { get; set; } = 50;
        public static bool GlobalIsCompatibilityMode { get; set; } = false;
        public static bool GlobalShowFPS { get; set; } = true;
        public static bool GlobalShowOverlay { get; set; } = true;
        public static string GlobalSnapshotPath { get; set; } = @"C:\Snapshots";
        public static bool GlobalEnableSnapshot { get; set; } = true;
        /// <summary>
        /// Only the legacy and server-wide blocks supply this flag; the user-specific block never
        /// touches it.
        /// </summary>
        public static bool GlobalAllowOperatorControl {get;set;} = true;

        public static void Load()
        {
            // User-specific settings block. When it is missing, the older combined block is tried.
            // The server-wide block is read in every case.
            XmlNode setting = VideoOS.Platform.Configuration.Instance.GetOptionsConfiguration(PrivateProperties, true);
            // A node whose OuterXml is empty counts as missing, so the legacy block is tried
            // instead. If the node exists but deserialization throws, the error is logged, the
            // properties keep their prior values and the legacy block is not tried.
            if (setting != null && setting.OuterXml != "")
            {
                var serializer = new XmlSerializer(typeof(DewarpSettingsPrivate));
                var reader = new StringReader(setting.OuterXml);
                try
                {
                    var dewarpSettingsPrivate = (DewarpSettingsPrivate)serializer.Deserialize(reader);
                    GlobalJoystickSensitivity = dewarpSettingsPrivate.JoystickSensitivity;
                    GlobalIsCompatibilityMode = dewarpSettingsPrivate.IsCompatibilityMode;
                    GlobalShowFPS = dewarpSettingsPrivate.ShowFPS;
                    GlobalShowOverlay = dewarpSettingsPrivate.ShowOverlay;
                    GlobalSnapshotPath = dewarpSettingsPrivate.SnapshotPath ;
                    GlobalEnableSnapshot = dewarpSettingsPrivate.EnableSnapshots;


                }
                catch (Exception ex)
                {
                    Log.Error("Could not read DewarpSettingsPrivate", ex);
                }
            }
            else
            {
                //This is mostly here so that we can read the old settings if we can.
                setting = VideoOS.Platform.Configuration.Instance.GetOptionsConfiguration(VideoDewarpDefinition.MyPropertyId, false);
                // The legacy block carries no overlay flag, so GlobalShowOverlay keeps its current
                // value on this path.
                if (setting != null && setting.OuterXml != "")
                {
                    var serializer = new XmlSerializer(typeof(DewarpSettings));
                    var reader = new StringReader(setting.OuterXml);
                    try
                    {
                        DewarpSettings dewarpSettingsLegacy = (DewarpSettings)serializer.Deserialize(reader);
                        GlobalJoystickSensitivity = dewarpSettingsLegacy.JoystickSensitivity;
                        GlobalIsCompatibilityMode = dewarpSettingsLegacy.IsCompatibilityMode;
                        GlobalShowFPS = dewarpSettingsLegacy.ShowFPS;
                        GlobalSnapshotPath = dewarpSettingsLegacy.SnapshotPath;
                        GlobalEnableSnapshot = dewarpSettingsLegacy.EnableSnapshots;
                        GlobalAllowOperatorControl = dewarpSettingsLegacy.AllowOperatorControl;


                    }
                    catch (Exception ex)
                    {
                        Log.Error("Could not read legacy dewarpSettings", ex);
                    }
                }
            }

            // Read in every case, after any private or legacy values, so the server-wide value applies.
            // When no server-wide block exists, AllowOperatorControl keeps its current value.
            setting = VideoOS.Platform.Configuration.Instance.GetOptionsConfiguration(FollowServerProperties, false);
            // Example: a legacy block with AllowOperatorControl true and a server-wide block with
            // false leaves the flag false, since this read comes last.
            if (setting != null && setting.OuterXml != "")
            {
                var serializer = new XmlSerializer(typeof(DewarpSettingsFollowServer));
                var reader = new StringReader(setting.OuterXml);
                try
                {
                    var dewarpSettingsFollowServer = (DewarpSettingsFollowServer)serializer.Deserialize(reader);
                    GlobalAllowOperatorControl = dewarpSettingsFollowServer.AllowOperatorControl;

                }
                catch (Exception ex)
                {
                    Log.Error("Could not read DewarpSettingsFollowServer", ex);
                }
            }
            //Track current selected settings as they seem to change in the future
            Tracker.Instance.SetProperty("Compatibility Mode:", GlobalIsCompatibilityMode.ToString());
            Tracker.Instance.SetProperty("Show FPS:", GlobalShowFPS.ToString());
            Tracker.Instance.SetProperty("Show Overlay:", GlobalShowOverlay.ToString());
            Tracker.Instance.SetProperty("Snapshot Path:", GlobalSnapshotPath);
            Tracker.Instance.SetProperty("Enable Snapshots:", GlobalEnableSnapshot.ToString());
            Tracker.Instance.SetProperty("Allow Operator Control:", GlobalAllowOperatorControl.ToString());
        }

        /// <summary>
        /// Uses the same IDs and user-specific flags that Load reads first, so a saved
        /// user-specific block takes precedence over any legacy block on the next Load; exceptions
        /// from serializing or saving are not caught here.
        /// </summary>
        public static void Save()
        {
            DewarpSettingsPrivate dewarpSettings = new DewarpSettingsPrivate
            {
                JoystickSensitivity = GlobalJoystickSensitivity,
                IsCompatibilityMode = GlobalIsCompatibilityMode,
                ShowFPS = GlobalShowFPS,
                ShowOverlay = GlobalShowOverlay,
                SnapshotPath = GlobalSnapshotPath,
                EnableSnapshots = GlobalEnableSnapshot
            };

            StringWriter writerPrivate = new StringWriter();
            var privateSerializer = new XmlSerializer(typeof(DewarpSettingsPrivate));
            privateSerializer.Serialize(writerPrivate, dewarpSettings);
            XmlDocument xmlPrivate = new XmlDocument();
            // Round-trips through a string so the serialized settings can be passed to
            // SaveOptionsConfiguration as an XmlDocument.
            xmlPrivate.LoadXml(writerPrivate.ToString());
            VideoOS.Platform.Configuration.Instance.SaveOptionsConfiguration(PrivateProperties, true, xmlPrivate);

            var dewarpSettingsPublic = new DewarpSettingsFollowServer { AllowOperatorControl = GlobalAllowOperatorControl };
            var writerPublic = new StringWriter();
            var publicSerializer = new XmlSerializer(typeof(DewarpSettingsFollowServer));
            publicSerializer.Serialize(writerPublic, dewarpSettingsPublic);
            XmlDocument xmlPublic = new XmlDocument();
            xmlPublic.LoadXml(writerPublic.ToString());
            VideoOS.Platform.Configuration.Instance.SaveOptionsConfiguration(FollowServerProperties, false, xmlPublic);
        }

    }
}
