namespace Telvonex.OptimizerCommon
{
    using System;

    /// <summary>
    /// Contains common definitions.
    /// </summary>
    class Definitions
    {
        /// <summary>
        /// The Telvonex company name.
        /// </summary>
        public const string TelvonexCompanyName = "Telvonex Communications AB";
        /// <summary>
        /// The path used for all non-config files produced by the plugin.
        /// </summary>
        public static string ApplicationDataPath
        {
            get
            {
                // Ends with a backslash, so callers append a file name straight after it. The
                // folder is per user and is not created here.
                return System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "\\Telvonex Communications\\TELVONEX Optimizer for Milestone XProtect\\";
            }
        }
        /// <summary>
        /// The Telvonex shared GUID. Used in XProtect as a "cluster" for system functions.
        /// </summary>
        public static Guid TelvonexSharedNodeId
        {
            get
            {
                // A new Guid is made on each read, but with the same fixed value, so the results
                // always compare equal.
                return new Guid("AA440477-7402-480D-ABE6-F7E9F4D9A41A");
            }
        }
        /// <summary>
        /// The name of the TELVONEX Optimizer Node in the tree.
        /// </summary>
        public static string CommonTelvonexNode
        {
            get
            {
                return "TELVONEX Optimizer";
            }
        }
    }
}
