using Telvonex.OptimizerCommon.Util;
using System;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Administration
{
    [Localizable(false)]
    internal class DeviceHelper
    {

        /// <summary>
        /// Group 2 holds the letter prefix, group 4 the "p" in "axisp8221", group 6 the letter
        /// after a doubled "telvonex", and group 7 a digits-only model. The pattern is lower case, so
        /// callers must lower the input.
        /// </summary>
        static Regex modelRegex = new Regex(@"(telvonex ([a-z]{1,2})\d)|(telvonex(p)8221)|(telvonex telvonex ([a-z])\d)|(telvonex \d+)", RegexOptions.Compiled);
        static Regex addressRegex = new Regex(@"(?:(https*://))*([^:^/]+)(?::([0-9]+))*/*$", RegexOptions.Compiled);

        public static string GetDeviceTypeKindName(Guid kind)
        {
            if (kind == Kind.Hardware)
                return "Hardware";

            if (kind == Kind.Camera)
                return "Camera";


            if (kind == Kind.Speaker)
                return "Speaker";

            if (kind == Kind.Output)
                return "Output";

            // Any kind other than the four listed throws.
            throw new NotImplementedException();
        }

        public static string GetHostFromAddress(string address, ref int port)
        {
            Match m = addressRegex.Match(address);
            // Without a port in the address, the caller's port value is kept. A port too large for
            // Int32 makes TryParse set it to 0.
            if (!string.IsNullOrEmpty(m.Groups[3].Value))
            {
                Int32.TryParse(m.Groups[3].Value, out port);
            }
            return m.Groups[2].Value;
        }

        public static bool IsTelvonexDevice(string modelName, out Util.DeviceType deviceType, out bool isInterconnected)
        {
            // Check if device is an Telvonex device
            deviceType = DeviceType.Generic;
            isInterconnected = false;

            if (string.IsNullOrEmpty(modelName))
                return false;

            // Both sides are lowered, so the match ignores case.
            isInterconnected = modelName.ToLower().Contains("ICPDriverXPCO".ToLower());

            Match m = modelRegex.Match(modelName.ToLower());

            if (m.Success)
            {

                // A model given only as digits, such as "telvonex 211", is treated as a camera.
                if (m.Groups[7].Success)
                {
                    deviceType = DeviceType.Camera;
                }
                else
                {
                    // Only one alternative can match, so at most one of these groups is non-empty.
                    // For example, "telvonex p1448" gives "p" and "telvonex fa54" gives "fa".
                    string model = m.Groups[2].Value + m.Groups[4].Value + m.Groups[6].Value;
                    switch (model)
                    {
                        case "q":
                        case "p":
                        case "m":
                        case "f":
                        case "v":
                        case "fa":
                            deviceType = DeviceType.Camera;
                            break;
                        case "c":
                            deviceType = DeviceType.Speaker;
                            break;
                        case "d":
                            deviceType = DeviceType.Radar;
                            break;
                        default:
                            deviceType = DeviceType.Generic;
                            break;
                    }
                }

            }

            // Returns true for any match, even when the type stays Generic.
            return m.Success;
        }
    }
}
