/*
 * Reads a device's audio alarm level over its driver command channel and parses the number from
 * the reply text.
 */
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Telvonex.OptimizerCommon.DriverCommands;
using Telvonex.OptimizerCommon.Network;
using VideoOS.Platform;

namespace GarlaLio.MicrophoneView.AudioLevel
{
    internal class AudioLevelService : IAudioLevelService
    {
        public async Task<double> GetThresholdValueAsync(FQID deviceFqid)
        {
            IDeviceDriver driverCommandSender = new DriverCommandSender(deviceFqid);
            var thresholdText = await driverCommandSender.SendGetCommandAsync("telvonex-cgi/param.cgi", "action=list&group=AudioSource.A0.AlarmLevel");
            
            // The capture takes the rest of the line after the equals sign, so a reply containing
            // AlarmLevel=50 yields 50; no match or an unparsable value yields NaN.
            var match = Regex.Match(thresholdText, "AudioSource.A0.AlarmLevel=(.+)");
            if (match.Success && double.TryParse(match.Groups[1].Value, out var threshold))
            {
                return threshold;
            }

            return double.NaN;
        }
    }
}
