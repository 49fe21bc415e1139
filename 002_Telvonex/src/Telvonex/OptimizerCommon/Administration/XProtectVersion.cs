/*
 * Pairs an XProtect version string of the form major.minor with its year-and-release label, and
 * holds a fixed table of such pairs from 2016 through 2019 R3. The Value strings are what the
 * version checks compare against the running client and the connected server.
 */
using VideoOS.Platform;
using VideoOS.Platform.Admin;

namespace Telvonex.OptimizerCommon.Administration
{
    public class XProtectVersion
    {
        public XProtectVersion(string value, string niceName)
        {
            this.Value = value;
            this.NiceName = niceName;
        }

        public string Value { get; private set; }
        public string NiceName { get; private set; }
    }

    /// <summary>
    /// The major number is the release year minus 2006, from 10 for 2016 to 13 for 2019, and the
    /// minor is the release number; plain 2016 is "10.0". ParseServerVersion produces strings of
    /// this same shape, so they can be compared with these Value strings.
    /// </summary>
    internal class XProtectVersions
    {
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
    }
}
