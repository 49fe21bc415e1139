/*
 * Decides whether the running XProtect client or the connected server is at least a given version,
 * and whether the server edition is one of five server types. Client checks compare the
 * environment's product string against a prefix plus the required Value. Server checks reuse the
 * client check when running as a service. Otherwise they read the server item's ProductName,
 * reduce it to a major.minor string with ParseServerVersion and compare that. All comparisons use
 * string CompareTo, so "13.2" is ranked against "10.0" by string ordering.
 */
using System.Linq;
using System.Text.RegularExpressions;

namespace Telvonex.OptimizerCommon.Administration
{
    internal class XProtectVersionService
    {
        internal static bool IsSameOrNewerClientVersion(XProtectVersion requiredVersion)
        {
            // Smart Client and other environments report differently prefixed product strings, so
            // the prefix is picked by environment type before the required Value is appended.
            if (IsSmartClient())
            {
                return VideoOS.Platform.EnvironmentManager.Instance.EnvironmentProduct.CompareTo(
                    "Milestone XProtect Smart Client" + requiredVersion.Value) >= 0;
            }
            else
            {
                return VideoOS.Platform.EnvironmentManager.Instance.EnvironmentProduct.CompareTo(
                    "VideoOS " + requiredVersion.Value) >= 0;
            }
        }

        internal static bool IsSameOrNewerServerVersion(XProtectVersion requiredVersion)
        {
            var applicationType = VideoOS.Platform.EnvironmentManager.Instance.EnvironmentType;
            // In the service environment the server check uses the same product-string comparison
            // as the client check.
            if (applicationType == VideoOS.Platform.EnvironmentType.Service)
            {
                return IsSameOrNewerClientVersion(requiredVersion);
            }
            else
            {
                // Takes the first configuration item of kind Server and its "ProductName"
                // property; that property's Value must be non-null, or the next line throws.
                var productName = VideoOS.Platform.Configuration.Instance.GetItemsByKind(VideoOS.Platform.Kind.Server).FirstOrDefault().Properties.FirstOrDefault(p => p.Key == "ProductName");
                return ParseServerVersion(productName.Value ?? throw new System.Exception("ProductName is null")).CompareTo(requiredVersion.Value) >= 0;
            }
        }

        internal static bool IsSmartClient()
        {
            return VideoOS.Platform.EnvironmentManager.Instance.EnvironmentType == VideoOS.Platform.EnvironmentType.SmartClient;
        }

        internal static bool IsCCode()
        {
            var serverType = SystemInfoHelper.GetServerType();
            return serverType == ServerType.Corporate ||
                serverType == ServerType.Expert ||
                serverType == ServerType.ProfessionalPlus ||
                serverType == ServerType.EssentialPlus ||
                serverType == ServerType.ExpressPlus;
        }

        /// <summary>
        /// Turns a product name into "major.minor". The first digit run starting with "20" is the
        /// year and gives major = year - 2006, and the next digit run gives the minor. For "...
        /// 2019 R2" the runs are "2019" and "2", giving "13.2". For majors below 11 the release
        /// number is lowered by one, so "2016 R3" gives "10.2", and "2016" with no later run gives
        /// "10.0". A name with no year run yields "0.0".
        /// </summary>
        internal static string ParseServerVersion(string productName)
        {
            int year = 0; int month = 0;

            foreach (var section in Regex.Split(productName, @"\D+"))
            {
                if (string.IsNullOrEmpty(section))
                    continue;

                if (section.StartsWith("20"))
                {
                    int intValue = int.Parse(section);
                    if (year == 0)
                    {
                        year = intValue - 2006;
                        continue;
                    }
                }

                if (year != 0)
                {
                    month = int.Parse(section);
                    if(year >= 11) // XProtect 12.1 = 1801, but in XProtect 11.3 and prior the server version = client version
                    {
                        break;
                    }
                    month--;
                    // A release number of 0 drops to -1 here and is clamped back to 0 before the
                    // loop exits.
                    if (month >= 0)
                    {
                        break;
                    }
                    month = 0;
                    break;
                }
            }

            return year.ToString() + "." + month.ToString();
        }
    }
}
