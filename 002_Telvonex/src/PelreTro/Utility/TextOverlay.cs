/*
 * Reads a camera's text-overlay parameters through a driver GET command. It records whether the
 * text is enabled, its pixel height, whether it sits at the bottom and the length of its string.
 * The reply is parsed line by line as name=value pairs, and only parameters whose names contain
 * one of four known fragments change a property. Any property without a matching line keeps its
 * previous value. Driver command failures are logged and leave the properties as they were.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.DriverCommands;
using Telvonex.OptimizerCommon.Network;
using VideoOS.Platform;

namespace PelreTro.Utility
{
    class TextOverlay
    {
        public bool IsBottom { get; set; }
        public bool IsTextOverlayEnabled { get; set; }
        public int TextOverlayLength { get; set; }
        public int PixelHeight { get; set; } //Text height in pixels, small = 20, medium = 28, large = 36

        internal async Task SetupTextOverlayExcludeAsync(FQID selectedCamera)
        {
            try
            {
                IDeviceDriver driverCommandSender = new DriverCommandSender(selectedCamera);
                var result = await driverCommandSender.SendGetCommandAsync("telvonex-cgi/param.cgi", "action=list&group=Image.I0.Overlay,Image.I0.Text");

                // Each line splits at its first '=': for "Image.I0.Text.TextSize=medium", group 1
                // is the parameter name and group 2 is "medium", which sets PixelHeight to 28.
                // Names are matched by substring, so any name containing a tested fragment is
                // treated as that parameter.
                foreach (Match tempMatch in Regex.Matches(result, @"^([^=]+)=(.*)$", RegexOptions.Multiline))
                {
                    if (tempMatch.Groups[1].Value.Contains("Text.TextEnabled"))
                    {
                        IsTextOverlayEnabled = tempMatch.Groups[2].Value == "yes";
                    }
                    else if (tempMatch.Groups[1].Value.Contains("Text.TextSize"))
                    {
                        switch (tempMatch.Groups[2].Value)
                        {
                            case "small":
                                PixelHeight = 20;
                                break;
                            case "medium":
                                PixelHeight = 28;
                                break;
                            case "large":
                                PixelHeight = 36;
                                break;
                            default:
                                // If unknown text size value, do nothing
                                break;
                        }
                    }
                    else if (tempMatch.Groups[1].Value.Contains("Text.Position"))
                    {
                        IsBottom = tempMatch.Groups[2].Value == "bottom";
                    }
                    else if (tempMatch.Groups[1].Value.Contains("Text.String"))
                    {
                        TextOverlayLength = tempMatch.Groups[2].Value.Length;
                    }
                }
            }
            catch (DriverCommandException ex)
            {
                Log.Error("Error in SetupTextOverlayExclude: " + ex.Message);
            }
            // for unsupported platforms
            catch (TypeLoadException ex)
            {
                Log.Info("Driver Commands not supported: " + ex.Message);
            }

        }
    }
}
