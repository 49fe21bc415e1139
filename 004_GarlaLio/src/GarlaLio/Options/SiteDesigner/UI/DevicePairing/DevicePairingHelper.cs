/*
 * Extracts a short model code from model names and compares devices by it, for the candidate
 * filter.
 */
namespace GarlaLio.Options.SiteDesigner.UI.DevicePairing
{
    #region Using Directives

    using System.Text.RegularExpressions;
    using GarlaLio.Options.SiteDesigner.Api;

    #endregion Using Directives

    internal class DevicePairingHelper
    {
        /// <summary>
        /// Matches the first lowercase letter followed by one to four digits. For example,
        /// "abc-q1615" gives "q1615", because no letter before the q is followed by a digit.
        /// </summary>
        private static readonly Regex ModelRegex = new Regex("([a-z][0-9]{1,4})");

        public static string GetShortModel(string modelName)
        {
            var model = string.Empty;
            // Lowercasing is needed because the pattern only knows lowercase letters. A name with
            // no match yields an empty string.
            var match = ModelRegex.Match(modelName.ToLower());

            if (match.Success)
            {
                model = match.Value;
            }

            return model;
        }

        public static bool IsSameModel(DeviceToPairViewModel deviceToPair, SdItem designDevice)
        {
            // Two names that both lack a code reduce to empty strings and therefore count as the
            // same model.
            return GetShortModel(deviceToPair.Model) == GetShortModel(designDevice.ShortName);
        }
    }
}
