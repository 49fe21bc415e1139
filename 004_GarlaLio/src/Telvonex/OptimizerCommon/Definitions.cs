/*
 * Keeps fixed names, identifiers and folder paths as static members, so other code reads one
 * shared value instead of repeating literals. The path getters rebuild their strings on each read
 * from the current user's or the machine's special folders, and the publish folder is built on top
 * of the x86 program folder.
 */
using System;
using System.ComponentModel;

namespace Telvonex.OptimizerCommon
{
    internal class Definitions
    {
        [Localizable(false)]
        public const string TelvonexCompanyName = "Example Devices Ltd";

        [Localizable(false)]
        public static string ApplicationDataPath
        {
            // The path is rebuilt on each read and ends with a backslash, so callers can append a
            // file name with no separator.
            get { return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData).ToString() + @"\Telvonex Communications\TELVONEX Optimizer for Milestone XProtect" + @"\"; }
        }

        [Localizable(false)]
        public static Guid TelvonexSharedNodeId
        {
            // A new Guid is parsed on each access, but Guid compares by value, so checks against
            // it still match.
            get { return new Guid("AA440477-7402-480D-ABE6-F7E9F4D9A41A"); }
        }

        [Localizable(false)]
        public static Guid CameraAssistantPluginId
        {
            get { return new Guid("19870450-440c-4be7-8e19-53f4bd544693"); }
        }

        [Localizable(false)]
        public static Guid LpTabWorkSpacePluginId
        {
            get { return new Guid("67FA9F33-C336-404D-981C-3C8C058C9DEE"); }
        }

        [Localizable(false)]
        public static string CommonTelvonexNode
        {
            get { return "TELVONEX Optimizer"; }
        }

        [Localizable(false)]
        public static string TelvonexProductName
        {
            get { return "TELVONEX Optimizer"; }
        }

        [Localizable(false)]
        public static string OptimizerInstallerFile
        {
            get
            {
                return "TelvonexOptimizer.exe";
            }
        }

        [Localizable(false)]
        public static string OptimizerInstallerPage
        {
            get
            {
                return "index.htm";
            }
        }

        [Localizable(false)]
        public static string OptimizerProgramx86Folder
        {
            get
            {
                // The trailing backslash is needed because OptimizerPublishFolder appends its
                // subfolder with no separator.
                return Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) + @"\Telvonex Communications\TELVONEX Optimizer\";
            }
        }

        [Localizable(false)]
        public static string OptimizerPublishFolder
        {
            get
            {
                // The result is the x86 program folder path followed by PublishWebPage and a
                // trailing backslash.
                return OptimizerProgramx86Folder + @"PublishWebPage\";
            }
        }
    }
}
