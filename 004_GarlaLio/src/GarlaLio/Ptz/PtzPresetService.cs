/*
 * Talks to a camera through a PTZ CGI path on the device driver: one query lists presets and
 * another moves to one of them. LoadPresetsAsync sends the list query for a camera and parses each
 * "presetposnoN=name" line of the reply into a preset tagged with that camera. GoToPresetAsync
 * sends a preset's camera and position back.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.OptimizerCommon.Network;


namespace GarlaLio.Ptz
{
    internal class PtzPresetService : IPtzPresetService
    {
        private readonly IDeviceDriver deviceDriver;

        /// <summary>
        /// Multiline lets ^ and $ match at each line. With "\r\n" line endings, the \r stays inside
        /// the name group and is removed later by Trim. For example, "presetposno3=Gate\r" gives
        /// position 3 named "Gate".
        /// </summary>
        private readonly Regex presetRegex = new Regex(
            @"^presetposno([0-9]+)=(.+)$",
            RegexOptions.Multiline | RegexOptions.Compiled);

        [Localizable(false)]
        private const string PtzUrl = @"telvonex-cgi/com/ptz.cgi";
        [Localizable(false)]
        private readonly string goToPresetQuery = @"camera={0}&gotoserverpresetno={1}";
        [Localizable(false)]
        private readonly string loadPresetsQuery = @"camera={0}&query=presetposcam";


        public PtzPresetService(IDeviceDriver deviceDriver)
        {
            this.deviceDriver = deviceDriver;
        }


        /// <summary>
        /// Go to the position specified in the preset.
        /// </summary>
        /// <param name="ptzPreset">Preset.</param>
        public async Task GoToPresetAsync(PtzPreset ptzPreset)
        {
            // For example, camera 2 and position 3 produce "camera=2&gotoserverpresetno=3". No
            // cancellation token is passed.
            await deviceDriver.SendGetCommandAsync(PtzUrl, string.Format(goToPresetQuery, ptzPreset.CameraNumber, ptzPreset.PositionNumber));
        }

        /// <summary>
        /// Gets list of PTZ presets, each with a name and position index.
        /// </summary>
        public async Task<IList<PtzPreset>> LoadPresetsAsync(int cameraNumber, CancellationToken ct)
        {
            string reply = await deviceDriver.SendGetCommandAsync(PtzUrl, string.Format(loadPresetsQuery, cameraNumber), ct);
            return ParsePresetResponse(reply, cameraNumber);
        }

        private IList<PtzPreset> ParsePresetResponse(string response, int cameraNumber)
        {
            var result = new List<PtzPreset>();
            var matches = presetRegex.Matches(response);
            foreach (Match match in matches)
            {
                // The regex admits only digits here, but a number too large for int makes
                // int.Parse throw an OverflowException out of LoadPresetsAsync. A reply with no
                // matching lines yields an empty list.
                int positionNumber = int.Parse(match.Groups[1].Value);
                string name = match.Groups[2].Value;
                result.Add(new PtzPreset(name.Trim(), positionNumber, cameraNumber));
            }

            return result;
        }
    }
}
