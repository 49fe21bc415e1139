/*
 * Defines named XProtect releases as dotted version strings and checks whether the running client
 * or the connected server meets a required release. The client version is cut from the environment
 * product string; the server version comes from the first server item's ProductName, turned into
 * the same year.release form by ParseServerVersion. In the Administrator environment the server
 * check uses the client version instead. Both checks compare versions as strings, so values must
 * keep a two-digit year. The file also reports whether the server type is one of five listed
 * types.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using Telvonex.LoggerRegistryConfig;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Administration
{
    /// <summary>
    /// Pairs the dotted string used in comparisons with a display name; the private setters leave
    /// both fixed after construction.
    /// </summary>
    public class XProtectVersion
    {
        public XProtectVersion(string value, string niceName)
        {
            Value = value;
            NiceName = niceName;
        }

        public string Value { get; private set; }
        public string NiceName { get; private set; }
    }

    [Localizable(false)]
    internal class XProtectVersions
    {
        /// <summary>
        /// Each Value uses the year.release form that ParseServerVersion produces, so a constant
        /// can be compared directly with a parsed server version: "2016" or "2016 R1" both parse to
        /// "10.0", matching this entry.
        /// </summary>
        public static readonly XProtectVersion Version2016 = new XProtectVersion("10.0", "2016");
        public static readonly XProtectVersion Version2016R2 = new XProtectVersion("10.1", "2016 R2");
        public static readonly XProtectVersion Version2016R3 = new XProtectVersion("10.2", "2016 R3");
        public static readonly XProtectVersion Version2017R1 = new XProtectVersion("11.1", "2017 R1");
        public static readonly XProtectVersion Version2017R2 = new XProtectVersion("11.2", "2017 R2");
        public static readonly XProtectVersion Version2017R3 = new XProtectVersion("11.3", "2017 R3");
        public static readonly XProtectVersion Version2018R1 = new XProtectVersion("12.1", "2018 R1");
        public static readonly XProtectVersion Version2018R2 = new XProtectVersion("12.2", "2018 R2");
        public static readonly XProtectVersion Version2018R3 = new XProtectVersion("12.3", "2018 R3");
        public static readonly XProtectVersion Version2019R1 = new XProtectVersion("13.1", "2019 R1");
        public static readonly XProtectVersion Version2019R2 = new XProtectVersion("13.2", "2019 R2");
        public static readonly XProtectVersion Version2019R3 = new XProtectVersion("13.3", "2019 R3");
        public static readonly XProtectVersion Version2020R1 = new XProtectVersion("20.1", "2020 R1");
        public static readonly XProtectVersion Version2020R2 = new XProtectVersion("20.2", "2020 R2");
        public static readonly XProtectVersion Version2022R2 = new XProtectVersion("22.2", "2022 R2");
        public static readonly XProtectVersion Version2022R3 = new XProtectVersion("22.3", "2022 R3");
    }

    [Localizable(false)]
    internal class XProtectVersionService
    {
        internal static bool IsSameOrNewerClientVersion(XProtectVersion requiredVersion)
        {
            // The lazy .+? needs at least one character before the capture, which then takes the
            // first run of digits and dots; for "X 13.2" the group is "13.2".
            var versionRegex = new Regex(@".+?([\d\.]+)");
            var match = versionRegex.Match(EnvironmentManager.Instance.EnvironmentProduct);

            // Thrown when no digit or dot follows the first character, so callers get an exception
            // rather than false.
            if (!match.Success)
                throw new Exception("Product version not found");

            var clientVersion = match.Groups[1].Value; // first matching group is the version

            // xp 2016 returns E9.3
            if (clientVersion.StartsWith("9."))
                clientVersion = "0" + clientVersion;

            if (IsSmartClient())
            {
                return
                    clientVersion.ToString()
                        .CompareTo(requiredVersion.Value) >= 0;
            }
            // The comparison is between strings, not numbers, which is why a "9." version is
            // padded: "09.3" sorts below "10.0", while "9.3" would sort above it.
            return clientVersion.ToString().CompareTo(requiredVersion.Value) >= 0;
        }

        internal static bool IsSameOrNewerServerVersion(XProtectVersion requiredVersion)
        {
            // The Administrator environment skips the server lookup and answers from the client
            // product string.
            if (EnvironmentManager.Instance.EnvironmentType == EnvironmentType.Administrator)
            {
                return IsSameOrNewerClientVersion(requiredVersion);
            }
            var productNameProperty =
                Configuration.Instance.GetItemsByKind(VideoOS.Platform.Kind.Server).FirstOrDefault()
                    .Properties.FirstOrDefault(p => p.Key == "ProductName");

            // A missing ProductName value is logged and treated as not meeting the requirement
            // rather than thrown.
            if (productNameProperty.Value == null)
            {
                Log.Error("ProductName is null");
                return false;
            }

            // For example, a ProductName containing "2019 R2" parses to "13.2", which compares at
            // or above "12.1" (2018 R1), giving true.
            return ParseServerVersion(productNameProperty.Value).CompareTo(requiredVersion.Value) >= 0;
        }

        internal static bool IsSmartClient()
        {
            return EnvironmentManager.Instance.EnvironmentType == EnvironmentType.SmartClient;
        }

        /// <summary>
        /// True only for the five listed server types; any other type gives false.
        /// </summary>
        internal static bool IsCCode()
        {
            var serverType = SystemInfoHelper.GetServerType();
            return serverType == ServerType.Corporate
                   || serverType == ServerType.Expert
                   || serverType == ServerType.ProfessionalPlus
                   || serverType == ServerType.EssentialPlus
                   || serverType == ServerType.ExpressPlus;
        }

        /// <summary>
        /// Turns a product name into "year-2006.release" ("year-2000.release" from 2020 on) to match
        /// XProtectVersions. "2019 R2" gives
        /// year 13; since 13 &gt;= 11, the release number is kept, giving "13.2". "2016 R3" gives
        /// year 10; below 11, the release is reduced by one, giving "10.2". A name with a year but
        /// no following number gives "year.0". A name with no digit group starting with "20" gives
        /// "0.0".
        /// </summary>
        internal static string ParseServerVersion(string productName)
        {
            var year = 0;
            var month = 0;

            // Splitting on runs of non-digits leaves only digit groups, with empty strings at the
            // ends when the name starts or ends with a non-digit, hence the empty check below.
            var list = Regex.Split(productName, @"\D+");
            foreach (var str in list)
                if (!string.IsNullOrEmpty(str))
                {
                    // Only the first group starting with "20" sets the year; a later one falls
                    // through and is read as the release number.
                    if (str.StartsWith("20"))
                    {
                        var y = int.Parse(str);
                        if (year == 0)
                        {
                            // Years from 2020 on subtract 2000, so "2022 R2" gives year 22 and,
                            // since 22 >= 11, "22.2".
                            year = y >= 2020 ? y - 2000 : y - 2006;
                            continue;
                        }
                    }

                    // Digit groups before the year are skipped; the first group after it is the
                    // only one read as the release.
                    if (year != 0)
                    {
                        month = int.Parse(str);
                        if (year >= 11)
                            break;
                        // A release of 0 before year 11 would drop to -1, so it is reset to 0;
                        // "2016 R0" gives "10.0".
                        month--;
                        if (month >= 0)
                            break;
                        month = 0;
                        break;
                    }
                }

            return year + "." + month;
        }
    }
}
