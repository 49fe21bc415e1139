/*
 * Reads a camera's model name, frame rate, date and time overlay flags, Zipstream FPS mode and
 * resolution from the master site's configuration API. The constructor creates one ConfigApiClient
 * that every lookup shares; when that client is null, or the server type is "XPE", the lookups
 * return early and leave the defaults. PopulateCameraProperties is the entry point. It tries the
 * hardware driver's model name, then falls back to a regex on the camera's display name, then
 * fills the device properties and Resolution. Callers read the results from the public properties
 * after that call.
 */
using Telvonex.OptimizerCommon.Administration.MipSdk;
using Telvonex.LoggerRegistryConfig;
using System;
using System.Drawing;
using VideoOS.ConfigurationAPI;
using VideoOS.Platform;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Linq;

namespace PelreTro.Utility
{
    class CameraService : ICameraService
    {
        /// <summary>
        /// Null when the constructor hit a UriFormatException; each config lookup below checks for
        /// null and skips the server.
        /// </summary>
        ConfigApiClient configurationClient;

        Point aPoint = new Point(0, 0);

        public string ModelName { get; set; } = "";

        public Size Resolution { get; set; } = Size.Empty;

        public double Framerate { get; set; }

        public bool IncludeDate { get; set; }

        public bool IncludeTime { get; set; }

        public bool ZipstreamDynamicFPS { get; private set; }


        public CameraService()
        {
            try
            {
                // Built from the master site's host and port, so every lookup goes to that site's
                // management server.
                configurationClient = new ConfigApiClient()
                {
                    ServerAddress = EnvironmentManager.Instance.MasterSite.ServerId.ServerHostname,
                    Serverport = EnvironmentManager.Instance.MasterSite.ServerId.Serverport
                };
                configurationClient.Initialize();
            }
            catch (UriFormatException e)
            {
                configurationClient = null;

                Log.Error("Admin checked fail, exported client?", e);
            }
        }

        public bool PopulateCameraProperties(Item selectedCamera)
        {
            bool ok = false;
            // A null camera returns false without touching ModelName or any other property.
            if (selectedCamera != null)
            {
                try
                {
                    // GetCameraModel clears ModelName first, so the nice-name fallback starts from
                    // an empty value and succeeds only on a real match.
                    if (!GetCameraModel(selectedCamera))
                    {
                        ok = PopulateCameraNameFromNiceName(selectedCamera);
                    }
                    Log.Debug("MODEL NAME " + ModelName);
                    // Properties and resolution are read even when the model came from the nice
                    // name; both methods catch their own errors.
                    ReadProperties(selectedCamera);
                    Resolution = GetResolution(selectedCamera);
                }
                catch (Exception e)
                {
                    // Reached when GetCameraModel throws, for example on a missing config item;
                    // ReadProperties and GetResolution are then skipped for this call.
                    Log.Error("Could not get camera model! Too old client (<2014) or management server could not be reached or no access for current user, trying to get model from nice name instead. "+ e.Message);
                    ok = PopulateCameraNameFromNiceName(selectedCamera);
                }
            }
            return ok;
        }

        /// <summary>
        /// Takes the first "TELVONEX" plus M or P plus four digits in the camera name, ignoring case.
        /// For example, "Lobby TELVONEX M3058 cam" gives "TELVONEX M3058". With no match, ModelName keeps
        /// its old value.
        /// </summary>
        private bool PopulateCameraNameFromNiceName(Item selectedCamera)
        {
            Regex regex = new Regex(@"TELVONEX [MP]\d{4}", RegexOptions.Compiled | RegexOptions.IgnoreCase);

            if (regex.Matches(selectedCamera.Name).Count > 0)
            {
                ModelName = regex.Matches(selectedCamera.Name)[0].Value;
            }
            else
            {
                Log.Error("Could not get camera model from nice name! "+ selectedCamera.Name);
            }

            // Returns true for any non-empty ModelName, including one kept from an earlier call.
            return ModelName.Length > 0;
        }

        private bool GetCameraModel(Item selectedCamera)
        {
            ModelName = "";

            // For ServerType "XPE" no config lookup is made, and the cleared ModelName makes the
            // method return false.
            if (EnvironmentManager.Instance.MasterSite.ServerId.ServerType == "XPE")
            {
                Log.Error("Enterprise version (XPE) has no managment server.");
                return false;
            }

            if (selectedCamera != null && configurationClient != null)
            {
                ConfigurationItem hardware = configurationClient.GetItem(string.Format("Camera[{0}]", selectedCamera.FQID.ObjectId.ToString()));
                // ParentPath has the form Type[id], so splitting on the brackets puts the id at
                // index 1. For example, "Hardware[1a2b]" gives "Hardware", "1a2b" and "".
                string[] subsr = hardware.ParentPath.Split(new char[] { '[', ']' });

                ConfigurationItem hw = configurationClient.GetItem(string.Format("Hardware[{0}]", subsr[1]));
                ConfigurationItem driverSettings = configurationClient.GetItem(string.Format("HardwareDriverSettings[{0}]", subsr[1]));
                // The model name is looked up by display name in the first child of the hardware
                // driver settings; only the first match is used.
                foreach (Property drivProp in driverSettings.Children[0].Properties)
                {
                    if (drivProp.DisplayName == "Model name")
                    {
                        // The driver value can repeat the vendor prefix; collapsing "TELVONEX TELVONEX" to
                        // "TELVONEX" keeps it in the same form as names taken from the nice name.
                        ModelName = drivProp.Value.Replace("TELVONEX TELVONEX", "TELVONEX");
                        break;
                    }
                }
            }
            // True only when the driver returned a non-empty model name.
            return ModelName.Length > 0;
        }

        public bool IsFasettCamera()
        {
            // A plain substring test, so any model name containing 3807, such as "TELVONEX M3807",
            // counts.
            return ModelName.Contains("3807");
        }

        private void ReadProperties(Item selectedCamera)
        {
            if (EnvironmentManager.Instance.MasterSite.ServerId.ServerType == "XPE")
            {
                Log.Error("Enterprise version (XPE) has no managment server.");
                return;
            }

            if (configurationClient == null)
            {
                return;
            }
            try
            {
                // Device settings are keyed by the camera's own ObjectId, and the values read
                // below come from the third child's property list.
                ConfigurationItem driverSettings = configurationClient.GetItem(string.Format("DeviceDriverSettings[{0}]", selectedCamera.FQID.ObjectId.ToString()));
                foreach (Property devProp in driverSettings.Children[2].Properties)
                {
                    if (devProp.DisplayName == "Frames per second")
                    {
                        // Uses invariant culture with only a decimal point allowed, so "12.5"
                        // gives 12.5 on any locale. A sign or a thousands separator throws and
                        // lands in the catch.
                        Framerate = double.Parse(devProp.Value, NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);
                    }
                    else if (devProp.DisplayName == "Include Date")
                    {
                        // An exact, case-sensitive comparison, so "Yes" gives false.
                        IncludeDate = devProp.Value.Equals("yes");
                    }
                    else if (devProp.DisplayName == "Include Time")
                    {
                        IncludeTime = devProp.Value.Equals("yes");
                    }
                    else if(devProp.DisplayName == "Zipstream FPS mode")
                    {
                        // Any mode value other than "dynamic" counts as not dynamic.
                        ZipstreamDynamicFPS = devProp.Value.Equals("dynamic");
                    }
                }
            }
            catch
            {
                // Properties set before the failure keep their new values; the rest keep earlier
                // or default values.
                Log.Error("Could not read camera properties! Too old client (<2014) or management server could not be reached or no access for current user. Framerate is instead calculated from timestamps.");
            }
        }

        private Size GetResolution(Item selectedCamera)
        {
            // Both start at 0, so early returns and failures yield 0x0 unless width was already
            // parsed.
            double width = 0;
            double height = 0;

            if (EnvironmentManager.Instance.MasterSite.ServerId.ServerType == "XPE")
            {
                Log.Error("Enterprise version (XPE) has no management server.");
                return new Size((int)width, (int)height);
            }

            if (configurationClient == null)
            {
                return new Size((int)width, (int)height);
            }
            try
            {
                ConfigurationItem driverSettings = configurationClient.GetItem(string.Format("DeviceDriverSettings[{0}]", selectedCamera.FQID.ObjectId.ToString()));
                foreach (Property devProp in driverSettings.Children[2].Properties)
                {
                    if (devProp.DisplayName == "Resolution")
                    {
                        Log.Info("Resolution=" + devProp.Value);
                        // Only a non-empty value containing x or X is parsed; other values are
                        // skipped and the loop goes on to any later Resolution entry.
                        if (devProp.Value.Length > 0 && devProp.Value.ToLower().Contains("x"))
                        {
                            // For example, "1920x1080" gives 1920 and 1080, and "1280X720" works
                            // too. If the height fails to parse, width keeps its value and the
                            // result is width x 0.
                            string[] resArray = devProp.Value.Split(new char[] { 'x', 'X' });
                            width = double.Parse(resArray[0], NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);
                            height = double.Parse(resArray[1], NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);
                            break;
                        }
                    }
                }
            }
            catch
            {
                Log.Error("Resolution could not be retrieved.");
            }
            // The int cast truncates, so 640.9 becomes 640.
            return new Size((int)width, (int)height);
        }
    }
}
