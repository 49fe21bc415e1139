/*
 * Builds the key/value set placed into a new browser's local storage: a theme key taken from the
 * theme's dark hint, four statistics flags, and the tracking context.
 */
using System.Collections.Generic;
using Telvonex.OptimizerCommon.UI;

namespace Telvonex.DeviceBrowser.CameraAssistant
{
    class LocalStorageCreator
    {
        public static IDictionary<string, string> CreateCameraAssistantSet(Theme theme, bool usageDataCollectionEnabled)
        {
            var dictionary = new Dictionary<string, string>
            {
                { "cssTheme", theme.ThemeHint == ThemeHint.Dark ? "darkTheme" : "lightTheme" }
            };
            // All four flags share this one string; Add throws on a repeated key, so the keys must
            // stay distinct.
            var value = usageDataCollectionEnabled ? "true" : "false";
            dictionary.Add("collectGAStatisticsvmd", value);
            dictionary.Add("collectGAStatisticsmotionguard", value);
            dictionary.Add("collectGAStatisticsfenceguard", value);
            dictionary.Add("collectGAStatisticsloiteringguard", value);
            dictionary.Add("VMS", TrackingSettings.Context);
            return dictionary;
        }
    }
}
